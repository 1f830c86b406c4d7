using UnityEngine;
using DG;
using DG.Tweening;

public class O_MainCamera : MonoBehaviour {
    private Camera mainCamera; // 메인 카메라
    private Vector3 firstPos; // 초기 카메라 포지션
    private float firstCameraSize; // 초기 카메라 크기

    /// <summary>
    /// Each case casts param directly, so posters must send a Vector2, a float or a Vector3 to
    /// match.
    /// </summary>
    public void OnEvent(NorvelixLibrary.EnumList.EVENT_TYPE eventType, Component sender, object param = null) {
        switch (eventType) {
            case NorvelixLibrary.EnumList.EVENT_TYPE.CHANGE_CAMERA_TRANSFORM:
                OnChangeCameraTransform((Vector2)param);
                break;
            case NorvelixLibrary.EnumList.EVENT_TYPE.CAMERA_SHAKE:
                OnCameraShake((float)param);
                break;
            case NorvelixLibrary.EnumList.EVENT_TYPE.CAMERA_SHAKE_PLAYER_BALL:
                OnCameraShakePlayerBall((Vector3)param);
                break;
        }
    }

    private void OnCameraShakePlayerBall(Vector3 param) {
    }

    // 카메라 부들부들
    private void OnCameraShake(float param) {
        // Shakes for 0.1s with the strength in param, 3 vibrations and 90 randomness. The trailing
        // true fades the shake out.
        transform.DOShakePosition(0.1f, param, 3, 90, false, true);
    }

    // 이벤트 리스너 초기화
    private void InitEventListener() {
        M_EventManager.Instance.AddListener(NorvelixLibrary.EnumList.EVENT_TYPE.CHANGE_CAMERA_TRANSFORM, OnEvent); // 카메라 메인 위치 바꾸기
        M_EventManager.Instance.AddListener(NorvelixLibrary.EnumList.EVENT_TYPE.CAMERA_SHAKE, OnEvent); // 카메라 부들부들
        M_EventManager.Instance.AddListener(NorvelixLibrary.EnumList.EVENT_TYPE.CAMERA_SHAKE_PLAYER_BALL, OnEvent); // 플레이어 공 발사 시 카메라 부들
    }

    // 카메라 트랜스폼 바꾸는 함수
    private void OnChangeCameraTransform(Vector2 targetPos) {
        // Pauses any shake or earlier move still running, so it does not fight the new move.
        transform.DOPause();
        transform.DOMove(targetPos, 0.5f).SetEase(Ease.OutCubic);        
        // Zooms in to 0.1 and then snaps back to the saved position and size in InitCamera, ending
        // the transition with a hard cut.
        mainCamera.DOOrthoSize(0.1f, 0.5f).SetEase(Ease.OutCubic).OnComplete(() => InitCamera());
    }

    private void InitCamera() {
        transform.position = firstPos; // 초기위치로 다시 정렬
        mainCamera.orthographicSize = firstCameraSize; // 초기 카메라 크기로 다시 정렬
        // Sent after the camera is restored, so the game restarts from the original view.
        M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.BALL_COLLIDER_CONTROL, this, false); // 플레이어 공 충돌체 on
        M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.INIT_GAME, this); // 게임 모드(남아있는 공 파트너 공, 게임 모드에 처음 시간)로 다시 초기화
        M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.INIT_UI_IN_GAME, this); // 인 게임 UI 초기화
    }

    /// <summary>
    /// Saves the starting position and size that InitCamera restores; later changes to the scene
    /// camera in Start are not captured.
    /// </summary>
    private void Start() {
        InitEventListener();

        mainCamera = GetComponent<Camera>(); // 메인 카메라

        firstPos = transform.position; // 초기 위치 
        
        firstCameraSize = mainCamera.orthographicSize; // 초기 카메라 크기
    }
}
