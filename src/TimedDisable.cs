/*
 * Returns a pooled object to its pool, reparented and deactivated, once DisableTime seconds pass
 * after enabling.
 */
using UnityEngine;

[AddComponentMenu("EZ Object Pools/Pooled Objects/Timed Disable")]
public class TimedDisable : EZObjectPools.PooledObject
{
	private float timer;

	public float DisableTime;
	
	void OnEnable()
	{
		timer = 0;
	}

	void Update()
	{
		timer += Time.deltaTime;
		if( timer > DisableTime )
		{
			transform.parent = ParentPool.transform;
			gameObject.SetActive(false);
		}
	}
}
