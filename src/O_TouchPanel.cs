using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG;
using DG.Tweening;

public class O_TouchPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler {
    #region 퍼블릭 멤버들

    public GameObject aimImage;

    #endregion 퍼블릭 멤버들

    #region 변수

    public bool isClick;    // 입력을 한번만 받기 위한 bool
    public bool isDrag;     // 드래그 시작

    private Vector2 downPos;    // 입력 시작 시 position.xy값
    private Vector2 upPos;  // 입력이 끝날 경우 position.xy값
    private Vector2 renewPos;   // 갱신된 position값

    private GameObject O_PlayerBall;    // 플레이어 공
    private GameObject nowGuideBall; // 지금 가이드 표시가 되어 있는 공

    private LineRenderer playerBallLine;    // 라인 렌더러
    private Rigidbody2D O_PlayerBall_Rigidbody; // 플레이어 공 강체

    private Transform playerBallTrans;  // 플레이어 공 트랜스폼
    private Vector3[] linePos;  // 라인 렌더러 벡터 배열

    private Vector2 touchDir;   // 플레이어 공 센터 좌표에서 터치한 곳까지 방향벡터
    private Vector2 hitAndBallDir;  // 레이캐스트로 막힌 곳 충돌지점에서 공의 센터까지의 방향벡터

    private bool isPossibleShot;    // 슛이 가능한지 확인하는 변수

    #endregion 변수

    #region Unity

    // Use this for initialization
    void Start() {
        O_PlayerBall = GameObject.Find("O_PlayerBall");    // 플레이어 공

        playerBallLine = O_PlayerBall.transform.GetChild(0).GetComponent<LineRenderer>(); // 라인 렌더러
        playerBallLine.enabled = false; // 라인 비활성화

        O_PlayerBall_Rigidbody = O_PlayerBall.GetComponent<Rigidbody2D>(); // 플레이어 공 강체

        linePos = new Vector3[2];   // 라인 렌더러 벡터배열(라인의 위치 저장)

        playerBallTrans = O_PlayerBall.transform;   // 플레이어 공 트랜스폼

        // A duration of 0 makes the aim image start at zero scale, so it grows from nothing on the
        // first press.
        aimImage.transform.DOScale(0, 0);
        aimImage.SetActive(false);
    }

    // 터치패널 입력 시
    public void OnPointerDown(PointerEventData eventData) {
        // isClick stays true until OnPointerUp, so a second finger pressed during a drag is
        // ignored.
        if(!isClick) {
            
            aimImage.transform.DOPause();
            aimImage.transform.DOScale(1, 0.1f);
            aimImage.transform.position = eventData.position;
            aimImage.SetActive(true);

            downPos = eventData.position;   // 눌렀을 시 position
            renewPos = eventData.position;  // 갱신된 position도 초기화

            isClick = true; // 클릭 가능하도록

            isPossibleShot = false;
        }
    }

    // 드래그 했을 시
    public void OnDrag(PointerEventData eventData) {
        if(isClick) {   // 터치패널에서 입력을 받았다면
            isDrag = true;  // 드래그 중이면 true;

            // Points from the current touch back to the press point, so the aim runs opposite the
            // drag, slingshot style.
            touchDir = downPos - eventData.position; // 터치된 곳까지의 방향벡터
            float touchDirLength = touchDir.magnitude * SettingVar.touchLengthFix; // 벡터로의 길이             
            
            // The mask is every layer except layer 8, and the ray length is 100 units.
            RaycastHit2D hit = Physics2D.Raycast(O_PlayerBall.transform.position, touchDir.normalized, 100, ~(1 << 8));
                        
            playerBallLine.enabled = true; // 라인 보이게
            hitAndBallDir = hit.point - (Vector2)playerBallTrans.position;
            Vector2 hitAndBallDirNormal = hitAndBallDir.normalized;
            float hitAndBallDirLength = hitAndBallDir.magnitude;

            linePos[0] = playerBallTrans.position;            
            linePos[1] = playerBallTrans.position; // 라인의 기본 위치, 도착 지점을 공의 센터로  

            // isPossibleShot is still from the previous drag event here. The first frame after a
            // press always draws a zero-length line.
            if(hitAndBallDirLength < touchDirLength && isPossibleShot) {
                linePos[1] = hit.point;
                // Layer 9 objects are expected to have an O_Ball on their parent, or GetComponent
                // returns null.
                if(hit.collider.gameObject.layer == 9) {
                    if(nowGuideBall != hit.collider.gameObject && nowGuideBall != null)
                        nowGuideBall.transform.parent.GetComponent<O_Ball>().HideGuideLine();
                    nowGuideBall = hit.collider.gameObject;
                    hit.collider.transform.parent.GetComponent<O_Ball>().ShowGuideLine(hit.point);
                }
                else {
                    if(nowGuideBall != null)
                        nowGuideBall.transform.parent.GetComponent<O_Ball>().HideGuideLine();
                    nowGuideBall = null;
                }
                
            } else if(hitAndBallDirLength >= touchDirLength && isPossibleShot) {
                linePos[1] = playerBallTrans.position + (Vector3)hitAndBallDirNormal * touchDirLength;

                if(nowGuideBall != null)
                    nowGuideBall.transform.parent.GetComponent<O_Ball>().HideGuideLine();
                nowGuideBall = null;                
            }
                                            

            // Drags scaled below SettingVar.touchRange collapse the line to a point and cancel the
            // shot.
            if(touchDirLength > SettingVar.touchRange) {
                playerBallLine.SetPositions(linePos); // 라인이 보이게            
                isPossibleShot = true;
            }
            else {
                linePos[0] = playerBallTrans.position;
                linePos[1] = playerBallTrans.position;
                playerBallLine.SetPositions(linePos); // 라인을 0으로 만듦            
                isPossibleShot = false;
            }

            renewPos = eventData.position; // 드래그 중엔 계속해서 갱신되기 때문에 renew에 저장
        }
    }

    // 손가락을 뗏을 때
    public void OnPointerUp(PointerEventData eventData) {
        // A press with no drag keeps isClick true unless isPossibleShot is false. A drag that ends
        // while a shot is possible always fires.
        if(isClick && isDrag && isPossibleShot) {

            isDrag = false; // 드래그 종료
            playerBallLine.enabled = false; // 라인 숨기기            
            upPos = eventData.position; // 손을 뗀 곳 position

            isClick = false;    // 클릭 종료

            // Only the direction is used; a shot always gets the same force, strokePower *
            // powerHelp, however long the drag.
            Vector2 dir = (upPos - downPos).normalized; // 방향벡터 정규화
            float power = SettingVar.strokePower;

            O_PlayerBall_Rigidbody.AddForce(-new Vector2(dir.x * power * SettingVar.powerHelp, dir.y * power * SettingVar.powerHelp));

            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.GAME_CONTROL_PANEL_CONTROL, this, true);
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.GUIDE_TRIGGER_CONTROL, this, false);
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.HIT_BALL_TURN, this, true);

            // Sets PLAYING on each shot, which lets O_Hole handle a sunk ball again.
            M_GameManager.Instance.gameState = GameState.PLAYING;
            if(nowGuideBall != null)
                nowGuideBall.transform.parent.GetComponent<O_Ball>().HideGuideLine();
            isPossibleShot = false;

            aimImage.transform.DOPause();
            aimImage.transform.DOScale(0, 0.1f).OnComplete(() => {
                aimImage.SetActive(false);
            });
        }
        else if (isClick && !isPossibleShot) {
            isDrag = false; // 드래그 종료
            playerBallLine.enabled = false; // 라인 숨기기            
            upPos = eventData.position; // 손을 뗸 곳 position            

            isClick = false;    // 클릭 종료

            if(nowGuideBall != null)
                nowGuideBall.transform.parent.GetComponent<O_Ball>().HideGuideLine();
            isPossibleShot = false;

            aimImage.transform.DOPause();
            aimImage.transform.DOScale(0, 0.1f).OnComplete(() => {
                aimImage.SetActive(false);
            });
        }
    }

    #endregion Unity
}
