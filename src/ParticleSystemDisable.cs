using UnityEngine;

[AddComponentMenu("EZ Object Pool/Pooled Objects/Particle System Disable")]
public class ParticleSystemDisable : EZObjectPools.PooledObject
{
	public ParticleSystem Particles;
	
	
	private void Awake()
	{
		// Falls back to the first ParticleSystem in children when none is assigned in the
		// Inspector.
		if( Particles == null)
			Particles = GetComponentInChildren<ParticleSystem>();
	}

	void OnEnable()
	{
		// Can't find Particle System
		if( Particles == null )
		{
			Debug.LogError("ParticleSystemDisable " + gameObject.name + " could not find any particle systems!");
		}
	}
	
	
	void Update()
	{
		// When the particle has died, resturn this pooled objet back to the pool
		if( !Particles.IsAlive() )
		{
			// Moves the object back under its pool and deactivates it once all particles have
			// died, so it can be reused.
			transform.parent = ParentPool.transform;
			gameObject.SetActive(false);
			
		}
	}
}
