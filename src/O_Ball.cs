/*
 * Sizes an aiming guide line by the player's ball count and plays collision feedback. Start and
 * the GAIN_BALL and INIT_BALL_COUNT events set nowGuideLine to firstGuideLine minus ballCount
 * times reduceGuideLine. ShowGuideLine draws a two-point line from the ball, and collisions play a
 * sound and, during fast play, request shake and particles.
 */
using UnityEngine;
using NorvelixLibrary;
public class O_Ball : MonoBehaviour
{
	private Rigidbody2D rigid;
	private LineRenderer guideLine;
	private Vector3[] linePos;
	private float firstGuideLine;
	private float reduceGuideLine;
	private float nowGuideLine;
	private int ballCount;
	private M_SoundManager soundManager;
	
	public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null)
	{
		switch (eventType)
		{
			case EnumList.EVENT_TYPE.GAIN_BALL :
				OnGainBall();
				break;
			case EnumList.EVENT_TYPE.INIT_BALL_COUNT:
				OnInitBallCount((int)param);
				break;
		} 
	}

	private void InitEventListener()
	{
		M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.GAIN_BALL, OnEvent);
		M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_BALL_COUNT, OnEvent);
	}

	private void OnInitBallCount(int param)
	{
		ballCount = param;
		// There is no clamp here, but ShowGuideLine treats zero and negative lengths alike.
		nowGuideLine = firstGuideLine - (ballCount * reduceGuideLine);
	}

	private void OnGainBall()
	{
		ballCount += 1;

		// For example, with firstGuideLine 5 and reduceGuideLine 0.5, three balls give 3.5 and ten
		// give 0, which is then set to -1.
		nowGuideLine = firstGuideLine - (ballCount * reduceGuideLine);

		if (nowGuideLine <= 0)
		{
			nowGuideLine = -1;
		}

	}

	/// <summary>
	/// dir points from param toward the ball, so the line extends away from param. The ray starts
	/// 0.7 units out along dir, runs at most 10 units and skips layer 8.
	/// </summary>
	public void ShowGuideLine(Vector3 param)
	{
		if (nowGuideLine > 0)
		{
			
			guideLine.enabled = true;
			
			Vector3 dir = (this.transform.position - param);
			dir = dir.normalized;
			
			RaycastHit2D hit = Physics2D.Raycast(new Vector2(this.transform.position.x,this.transform.position.y) + new Vector2(dir.x * 0.7f, dir.y * 0.7f), dir,10, ~(1 << 8));

			Vector2 checkVec = hit.point - (new Vector2(this.transform.position.x,this.transform.position.y) + new Vector2((dir.x * 0.7f),(dir.y * 0.7f)));
			float checkDis = checkVec.magnitude;

			// The line stops at the hit point when an obstacle lies closer than the allowed
			// length; otherwise, or when the ray hits nothing, it runs the full length past the
			// 0.7 offset.
			if (hit.collider != null && checkDis < nowGuideLine)
			{
				linePos[0] = this.transform.position;
				linePos[1] = hit.point;
			}
			else
			{
				linePos[0] = this.transform.position;
				linePos[1] = this.transform.position + new Vector3 (dir.x * 0.7f, dir.y*0.7f, 0) + dir * nowGuideLine;	
			}
			
			guideLine.SetPositions(linePos);
			
		}
		
	}
	
	public void HideGuideLine()
	{

		guideLine.enabled = false;
		
	}
	// Use this for initialization
	void Start ()
	{
		soundManager = M_SoundManager.Instance;

		InitEventListener();
		linePos = new Vector3[2];
		rigid = this.GetComponent<Rigidbody2D>();
		
		// Only objects not tagged PlayerBall take a line from their first child; on a PlayerBall,
		// guideLine stays null.
		if (!this.gameObject.tag.Equals("PlayerBall"))
		{
			guideLine = this.transform.GetChild(0).GetComponent<LineRenderer>();
			guideLine.enabled = false;
		}
		
		firstGuideLine = SettingVar.firstGuideLine;
		reduceGuideLine = SettingVar.reduceGuideLine;
		ballCount = M_DataManager.Instance.dbUser.nowBallCount;
		nowGuideLine = firstGuideLine - (ballCount * reduceGuideLine);

	}


	public void OnCollisionEnter2D(Collision2D col)
	{
		soundManager.block.Play();

		if (M_GameManager.Instance.gameState == GameState.PLAYING)
		{
			// Shake and particles need the PLAYING state and a speed above 20, while the block
			// sound plays on every collision.
			if (rigid.velocity.magnitude > 20)
			{
				M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CAMERA_SHAKE, this, 0.1f);
				M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.BALL_PARTICLE, this, this.gameObject);
			}
		}


	}


}
