/*
 * Keeps one UI manager instance: the first Awake claims Instance, and any later duplicate removes
 * its own component. Start subscribes to INIT_EVENT_LISTENER_IN_MANAGER, which reruns
 * InitEventListener, and ClickRestart requests the title scene through CHANGE_SCENE.
 */
using UnityEngine;
using NorvelixLibrary;


/// <summary>
/// UI메니저 역할
/// UI관련 이벤트 관리 및  정보 전달
/// </summary>
public class M_UIManager : MonoBehaviour, IEventListener
{
	private static M_UIManager instance = null;

	public static M_UIManager Instance
	{
		get
		{
			return instance;
		}

		// Assignments are discarded, so only Awake sets the instance.
		set
		{

		}
	}

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			AfterAwake();
		}
		else
		{
			// Destroys this component only, leaving its GameObject in place.
			DestroyImmediate(this);
		}

	}
	void AfterAwake()
	{

	}

	void InitEventListener()
	{
	} 

	// Use this for initialization
	void Start ()
	{ 
		M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, OnEvent);
		InitEventListener();
	}

	public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null)
	{
		switch (eventType)
		{
			case EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER :
				OnInitEventListenerInManager();
				break;
		} 
	}

	void OnInitGame()
	{

	}

	void OnInitEventListenerInManager()
	{
		InitEventListener();
	}

	public void ClickRestart()
	{
		M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CHANGE_SCENE, this, (int)EnumList.SCENE_NUMBER.TITLE);
	}
}
