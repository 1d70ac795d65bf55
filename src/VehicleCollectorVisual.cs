/*
 * Drives a vehicle's collecting effects from the root VehicleCollector's start, update and end
 * cycle events. Start plays audio, turns on particles and shows the cube sized by life. Update
 * eases that size, and end hides it with a particle burst. FixedUpdate makes physicalObj trail
 * this transform like a damped spring.
 */
using UnityEngine;

public class VehicleCollectorVisual : uLink.MonoBehaviour {
	public Transform cubePivot;
	public GameObject physicalObj;
	
	Vector3 physicalVelObjVel;
	Vector3 lastPosition;
	

	
	float force = 400;
	float damping = 10;
	


	#region Particles
	public ParticleSystem[] decoParticles;
	public ParticleSystem blackParticles;
	#endregion
	
	#region Audio
	public AudioClip collectClip;
	public AudioClip loseClip;
	public AudioSource collectedLoopSound;
	#endregion

	VehicleCollector collector;
	
	void Awake()
	{
		// If the root has no VehicleCollector, the subscriptions below throw a
		// NullReferenceException.
		collector = transform.root.GetComponent<VehicleCollector>();
		collector.OnStartCycle += OnStartCycle;
		collector.OnUpdateCycle += OnUpdateCycle;
		collector.OnEndCycle += OnEndCycle;
		cubePivot.gameObject.SetActive(false);
	}
	
	void OnDestroy()
	{
		collector.OnStartCycle -= OnStartCycle;
		collector.OnUpdateCycle -= OnUpdateCycle;
		collector.OnEndCycle -= OnEndCycle;
	}
	
	float minScale = 0.1f;
	float maxScale = 1.0f;
	public void OnStartCycle(float life)
	{		
		gameObject.PlayClip(collectClip);
		collectedLoopSound.Play();

		lastPosition = this.transform.position;
		physicalObj.transform.position = lastPosition;
		
		foreach (ParticleSystem p in decoParticles)
		{
			if(!p.isPlaying)
				p.Play();
			p.enableEmission = true;
		}
		
		cubePivot.gameObject.SetActive(true);
		// Life 0 to 1 maps to scale 0.1 to 1, so life 0.5 gives 0.55; Mathf.Lerp clamps values
		// outside that range.
		cubePivot.transform.localScale = Vector3.one * Mathf.Lerp(minScale, maxScale, life);
	}
	
	public void OnEndCycle()
	{				
		gameObject.PlayClip(loseClip);
		collectedLoopSound.Stop();
		blackParticles.Emit(50);
		
		foreach (ParticleSystem p in decoParticles)
		{
			p.enableEmission = false;
		}
		
		
		cubePivot.gameObject.SetActive(false);
		cubePivot.transform.localScale = Vector3.one;
	}
	
	void OnUpdateCycle(float life)
	{
		// Each call closes deltaTime*3 of the remaining gap, so the size eases instead of
		// snapping.
		cubePivot.transform.localScale = Vector3.Lerp(cubePivot.transform.localScale, Vector3.one * Mathf.Lerp(minScale, maxScale, life), Time.deltaTime * 3f);
	}
	
	void FixedUpdate()
	{
		Vector3 vel = (this.transform.position - lastPosition) * force; // Add velocity of the parent object
		physicalVelObjVel += vel * Time.deltaTime;
		// At a 0.02 step, Exp(-0.2) keeps about 82% of the velocity.
		physicalVelObjVel *= Mathf.Exp(-Time.deltaTime * damping); // Damping
		physicalObj.transform.position = lastPosition + physicalVelObjVel * Time.deltaTime;
		lastPosition = physicalObj.transform.position ;
	}	
}
