/*
 * For each physics step another collider stays in this trigger, asks that collider's synchronized
 * audio source to play.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody), typeof(Collider))]
public class MusicTester : uLink.MonoBehaviour
{
	void Start()
	{
	}
	
	void OnTriggerStay(Collider collider)
	{
		MusicSynchronizedAudioSource source = collider.GetComponent<MusicSynchronizedAudioSource>();
		
		if (source)
		{
			source.Play();
		}
	}
}
