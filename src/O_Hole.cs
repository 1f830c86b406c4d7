using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG;
using DG.Tweening;

/// <summary>
/// Reacts to any trigger entering the hole. Every ball tag is handled only while the game state is
/// PLAYING, so the first ball in flips the state and later entries skip the tag branches.
/// </summary>
public class O_Hole : MonoBehaviour {
    private Collider2D col; // hole 콜라이더

    /// <summary>
    /// The collider is fetched after the listener is added. A HOLE_COLLIDER_CONTROL event posted in
    /// between would reach OnHoleColliderControl with col still null.
    /// </summary>
    private void Start() {
        InitEventListener();
        
        col = GetComponent<Collider2D>();
    }

    /// <summary>
    /// param must be a boxed bool for HOLE_COLLIDER_CONTROL, or the cast throws.
    /// </summary>
    public void OnEvent(NorvelixLibrary.EnumList.EVENT_TYPE eventType, Component sender, object param = null) {
        switch (eventType) {
            case NorvelixLibrary.EnumList.EVENT_TYPE.HOLE_COLLIDER_CONTROL:
                OnHoleColliderControl((bool)param);
                break;
        }
    }

    private void InitEventListener() {
        M_EventManager.Instance.AddListener(NorvelixLibrary.EnumList.EVENT_TYPE.HOLE_COLLIDER_CONTROL, OnEvent);
    }

    // hole 콜라이더 컨트롤
    private void OnHoleColliderControl(bool param) {
        col.enabled = param;     
    }

    // 홀에 공이 들어갔을 때
    private void OnTriggerEnter2D(Collider2D trigger) {
        
        // Disables the hole on any entry, whatever the tag, so a second ball rolling in can't
        // trigger it again until HOLE_COLLIDER_CONTROL turns it back on.
        OnHoleColliderControl(false); // 홀 충돌체 컨트롤

        // Posted before the tag check, so it goes out even for tags no branch handles or when the
        // state is not PLAYING.
        M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.HIT_BALL_TURN, this, false); // 다시 리트라이 가능하게 설정

        // 플레이어가 공을 치고 홀에 들어갔을 경우
        if (trigger.tag.Equals("PlayerBall") && M_GameManager.Instance.gameState == GameState.PLAYING) {
            
            M_SoundManager.Instance.into.Play(); // 들어가는 사운드

            // Stops the physics push so it doesn't fight the DOMove tween toward the hole centre.
            trigger.GetComponent<Rigidbody2D>().velocity = Vector2.zero; // 움직임 끄기

            // Setting OVER before the tweens and posts means any ball entering during the 0.5s
            // fade falls through every branch.
            M_GameManager.Instance.gameState = GameState.OVER; // 게임 오버 상태 설정

            // GAME_OVER is posted only after the 0.5s fade finishes, not at the moment of entry.
            trigger.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f).OnComplete( () => { // 플레이어 공 페이드 아웃
                M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.GAME_OVER, this); // 게임 오버
            });
            trigger.transform.DOScale(0.5f, 0.5f); // 플레이어 공 크기 다운
            // Child index 1 is taken as the direction marker sprite; the ball prefab must keep
            // that child order.
            trigger.transform.GetChild(1).GetComponent<SpriteRenderer>().DOFade(0f, 0.5f); // 플레이어 방향 표시 페이드 아웃

            // 0.1s is much shorter than the 0.5s fade and scale, so the ball is centred before it
            // visibly shrinks.
            trigger.transform.DOMove(transform.position, 0.1f); // 플레이어 공 홀 중앙으로 위치 이동    

            // false here, true in the partner branches; per the existing comment, true would grant
            // extra balls.
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_HAVE_DATA, this, false); // 데이터 저장 시작 true로 할 시 공을 더 획득

            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_NOW_BALL_COUNT, this, 0); // UI_InGame 공 1개 초기화

            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_NOW_SCORE, this, 0); // UI_InGame 현재 점수 초기화

            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.INIT_BALL_COLLECTION, this); // UI_inGame 플레이어 공 리스트 초기화

            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_SEEN_ADS, this, false); // 기록 갱신했을 시 광고 보이게

            // Passes false, while the partner branches post INIT_BALLS_POS with no parameter.
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.INIT_BALLS_POS, this, false); // 볼들 처음 위치로 초기화
        }
        else if (trigger.tag.Equals("Ball0") && M_GameManager.Instance.gameState == GameState.PLAYING) {
            trigger.GetComponent<Rigidbody2D>().velocity = Vector2.zero; // 움직임 끄기

            // NEXT, not OVER. This also blocks further hole entries until PLAYING is set again.
            M_GameManager.Instance.gameState = GameState.NEXT; // 다음 스테이지로 넘어가는 상태 설정

            trigger.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f); // 파트너 공 페이드 아웃
            trigger.transform.GetChild(1).GetComponent<SpriteRenderer>().DOFade(0f, 0.5f); // 파트너 방향 표시 페이드 아웃

            // Passes the hole centre as a Vector2, so the z value is dropped.
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.CHANGE_CAMERA_TRANSFORM_SAVE_DATA, this, (Vector2)transform.position); // 카메라 공 들어간 곳으로 위치 변경
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.ADD_SCORE, this, 1); // 점수 한 점 플러스
            // The parameter is the ball's index, not a count. Each sunk partner adds one ball.
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.GAIN_BALL, this, 0); // 공 한 개 추가

            trigger.transform.DOScale(0.5f, 0.5f); // 파트너 공 크기 다운
            trigger.transform.DOMove(transform.position, 0.1f); // 파트너 공 홀 중앙으로 위치 이동
            // Posted right after the 0.1s move starts, so the tweens are still running when the
            // balls reset.
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.INIT_BALLS_POS, this); // 남아있는 공들 초기화

            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_HAVE_DATA, this, true); // 데이터 다시 가져오기

            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.GAIN_BALL_EFFECT, this, transform.position); // 공 먹은 이펙트
        }
        else if (trigger.tag.Equals("Ball1") && M_GameManager.Instance.gameState == GameState.PLAYING) {
            trigger.GetComponent<Rigidbody2D>().velocity = Vector2.zero; // 움직임 끄기

            M_GameManager.Instance.gameState = GameState.NEXT; // 다음 스테이지로 넘어가는 상태 설정

            trigger.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f); // 파트너 공 페이드 아웃
            trigger.transform.GetChild(1).GetComponent<SpriteRenderer>().DOFade(0f, 0.5f); // 파트너 방향 표시 페이드 아웃

            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.CHANGE_CAMERA_TRANSFORM_SAVE_DATA, this, (Vector2)transform.position); // 카메라 공 들어간 곳으로 위치 변경
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.ADD_SCORE, this, 1); // 점수 한 점 플러스
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.GAIN_BALL, this, 1); // 공 한 개 추가

            trigger.transform.DOScale(0.5f, 0.5f); // 파트너 공 크기 다운
            trigger.transform.DOMove(transform.position, 0.1f); // 파트너 공 홀 중앙으로 위치 이동
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.INIT_BALLS_POS, this); // 남아있는 공들 초기화

            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_HAVE_DATA, this, true); // 데이터 다시 가져오기

            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.GAIN_BALL_EFFECT, this, transform.position); // 공 먹은 이펙트
        }
        else if (trigger.tag.Equals("Ball2") && M_GameManager.Instance.gameState == GameState.PLAYING) {
            trigger.GetComponent<Rigidbody2D>().velocity = Vector2.zero; // 움직임 끄기

            M_GameManager.Instance.gameState = GameState.NEXT; // 다음 스테이지로 넘어가는 상태 설정

            trigger.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f); // 파트너 공 페이드 아웃
            trigger.transform.GetChild(1).GetComponent<SpriteRenderer>().DOFade(0f, 0.5f); // 파트너 방향 표시 페이드 아웃

            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.CHANGE_CAMERA_TRANSFORM_SAVE_DATA, this, (Vector2)transform.position); // 카메라 공 들어간 곳으로 위치 변경
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.ADD_SCORE, this, 1); // 점수 한 점 플러스
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.GAIN_BALL, this, 2); // 공 한 개 추가

            trigger.transform.DOScale(0.5f, 0.5f); // 파트너 공 크기 다운
            trigger.transform.DOMove(transform.position, 0.1f); // 파트너 공 홀 중앙으로 위치 이동
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.INIT_BALLS_POS, this); // 남아있는 공들 초기화

            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_HAVE_DATA, this, true); // 데이터 다시 가져오기

            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.GAIN_BALL_EFFECT, this, transform.position); // 공 먹은 이펙트
        }
        else if (trigger.tag.Equals("Ball3") && M_GameManager.Instance.gameState == GameState.PLAYING) {
            trigger.GetComponent<Rigidbody2D>().velocity = Vector2.zero; // 움직임 끄기

            M_GameManager.Instance.gameState = GameState.NEXT; // 다음 스테이지로 넘어가는 상태 설정

            trigger.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f); // 파트너 공 페이드 아웃
            trigger.transform.GetChild(1).GetComponent<SpriteRenderer>().DOFade(0f, 0.5f); // 파트너 방향 표시 페이드 아웃

            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.CHANGE_CAMERA_TRANSFORM_SAVE_DATA, this, (Vector2)transform.position); // 카메라 공 들어간 곳으로 위치 변경
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.ADD_SCORE, this, 1); // 점수 한 점 플러스
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.GAIN_BALL, this, 3); // 공 한 개 추가

            trigger.transform.DOScale(0.5f, 0.5f); // 파트너 공 크기 다운
            trigger.transform.DOMove(transform.position, 0.1f); // 파트너 공 홀 중앙으로 위치 이동
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.INIT_BALLS_POS, this); // 남아있는 공들 초기화

            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_HAVE_DATA, this, true); // 데이터 다시 가져오기

            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.GAIN_BALL_EFFECT, this, transform.position); // 공 먹은 이펙트
        }
        else if (trigger.tag.Equals("Ball4") && M_GameManager.Instance.gameState == GameState.PLAYING) {
            trigger.GetComponent<Rigidbody2D>().velocity = Vector2.zero; // 움직임 끄기

            M_GameManager.Instance.gameState = GameState.NEXT; // 다음 스테이지로 넘어가는 상태 설정

            trigger.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f); // 파트너 공 페이드 아웃
            trigger.transform.GetChild(1).GetComponent<SpriteRenderer>().DOFade(0f, 0.5f); // 파트너 방향 표시 페이드 아웃

            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.CHANGE_CAMERA_TRANSFORM_SAVE_DATA, this, (Vector2)transform.position); // 카메라 공 들어간 곳으로 위치 변경
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.ADD_SCORE, this, 1); // 점수 한 점 플러스
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.GAIN_BALL, this, 4); // 공 한 개 추가

            trigger.transform.DOScale(0.5f, 0.5f); // 파트너 공 크기 다운
            trigger.transform.DOMove(transform.position, 0.1f); // 파트너 공 홀 중앙으로 위치 이동
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.INIT_BALLS_POS, this); // 남아있는 공들 초기화

            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_HAVE_DATA, this, true); // 데이터 다시 가져오기

            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.GAIN_BALL_EFFECT, this, transform.position); // 공 먹은 이펙트
        }
        else if (trigger.tag.Equals("Ball5") && M_GameManager.Instance.gameState == GameState.PLAYING) {
            trigger.GetComponent<Rigidbody2D>().velocity = Vector2.zero; // 움직임 끄기

            M_GameManager.Instance.gameState = GameState.NEXT; // 다음 스테이지로 넘어가는 상태 설정

            trigger.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f); // 파트너 공 페이드 아웃
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.CHANGE_CAMERA_TRANSFORM_SAVE_DATA, this, (Vector2)transform.position); // 카메라 공 들어간 곳으로 위치 변경
            trigger.transform.GetChild(1).GetComponent<SpriteRenderer>().DOFade(0f, 0.5f); // 파트너 방향 표시 페이드 아웃

            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.ADD_SCORE, this, 1); // 점수 한 점 플러스
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.GAIN_BALL, this, 5); // 공 한 개 추가

            trigger.transform.DOScale(0.5f, 0.5f); // 파트너 공 크기 다운
            trigger.transform.DOMove(transform.position, 0.1f); // 파트너 공 홀 중앙으로 위치 이동
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.INIT_BALLS_POS, this); // 남아있는 공들 초기화

            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_HAVE_DATA, this, true); // 데이터 다시 가져오기

            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.GAIN_BALL_EFFECT, this, transform.position); // 공 먹은 이펙트
        }
        else if (trigger.tag.Equals("Ball6") && M_GameManager.Instance.gameState == GameState.PLAYING) {
            trigger.GetComponent<Rigidbody2D>().velocity = Vector2.zero; // 움직임 끄기

            M_GameManager.Instance.gameState = GameState.NEXT; // 다음 스테이지로 넘어가는 상태 설정

            trigger.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f); // 파트너 공 페이드 아웃
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.CHANGE_CAMERA_TRANSFORM_SAVE_DATA, this, (Vector2)transform.position); // 카메라 공 들어간 곳으로 위치 변경
            trigger.transform.GetChild(1).GetComponent<SpriteRenderer>().DOFade(0f, 0.5f); // 파트너 방향 표시 페이드 아웃

            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.ADD_SCORE, this, 1); // 점수 한 점 플러스
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.GAIN_BALL, this, 6); // 공 한 개 추가

            trigger.transform.DOScale(0.5f, 0.5f); // 파트너 공 크기 다운
            trigger.transform.DOMove(transform.position, 0.1f); // 파트너 공 홀 중앙으로 위치 이동
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.INIT_BALLS_POS, this); // 남아있는 공들 초기화

            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_HAVE_DATA, this, true); // 데이터 다시 가져오기

            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.GAIN_BALL_EFFECT, this, transform.position); // 공 먹은 이펙트
        }

        // Runs on every entry, including unmatched tags and non-PLAYING states.
        M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.SAVE_DATA, this);
    }

    /// <summary>
    /// Waits 2s before moving the camera. This is a coroutine, so it does nothing unless a caller
    /// starts it with StartCoroutine.
    /// </summary>
    public IEnumerator Next() {
        yield return new WaitForSeconds(2f);
        NextStage();
    }

    // 다음 스테이지로
    private void NextStage() {
        // O_MainCamera needs a Vector2 here; it casts param straight to Vector2.
        M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.CHANGE_CAMERA_TRANSFORM, this, (Vector2)transform.position);
    }
}
