/*
 * Drives a vehicle's audio from its physics and events: skid, boost, wind, sustained scraping,
 * impact and takeoff sounds. Start caches the sibling Vehicle, VehicleWheelController and
 * VehiclePhysics components, subscribes to their collision and state events and records each
 * wheel's visuals, all of which Update reads every frame. The event handlers either play one-shot
 * clips at the contact point or set targets and accumulators. Update eases each looping
 * AudioSource toward those targets and decays the accumulators, and OnDestroy removes the same
 * subscriptions.
 */
using UnityEngine;
using System.Collections.Generic;

public class VehicleSound : uLink.MonoBehaviour
{
    float smoothRPM;
    float smoothLoad;

    Vehicle vehicle;
    VehicleWheelController wheels;
    VehiclePhysics physics;

    List<VehicleWheelVisuals> wheelVisuals = new List<VehicleWheelVisuals>();

    public AudioSource boostSound;

    public List<AudioClip> wheelCollisionSounds;
    public AudioClip[] collisionSounds;
    AudioClip lastUsedCollisionClip;
    AudioClip lastUsedWheelCollisionClip;
    public AudioSource takeoffSound;
    public AudioSource skidSound;
    public AudioSource trackSound;
    public AudioSource windSound;
    public AudioSource collisionStaySound;
    float collisionStayTargetVol;
    float collisionStayTargetPitch;

    float windStartVol;

    float impactSkidAdd;

    void Start()
    {
        vehicle = GetComponent<Vehicle>();
        wheels = GetComponent<VehicleWheelController>();
        physics = GetComponent<VehiclePhysics>();

        vehicle.CollisionEnter += CollisionEnter;
        vehicle.CollisionStay += CollisionStay;

        wheels.OnWheelCollisionEnter += WheelCollisionEnter;

        vehicle.OnStateChange += OnStateChange;

        foreach (VehicleWheel w in wheels.wheels)
        {
            wheelVisuals.Add(w.GetComponentInChildren<VehicleWheelVisuals>());
        }

        // The inspector-set wind volume is kept as the ceiling for wind in Update, and the source
        // starts silent.
        windStartVol = windSound.volume;
        windSound.volume = 0;
    }

    void OnDestroy()
    {
        if (vehicle)
        {
            vehicle.CollisionEnter -= CollisionEnter;
            vehicle.CollisionStay -= CollisionStay;

            vehicle.OnStateChange -= OnStateChange;
        }

        if (wheels)
        {
            wheels.OnWheelCollisionEnter -= WheelCollisionEnter;
        }
    }

    void Update()
    {
        float tRPM = Mathf.Abs(wheels.engineRPM);
        smoothRPM = Mathf.Lerp(smoothRPM, tRPM, Time.deltaTime * 5);
        
        float tLoad = wheels.engineLoad / 1500f;
        smoothLoad = Mathf.Lerp(smoothLoad, tLoad, Time.deltaTime);
        smoothLoad = Mathf.Clamp(smoothLoad, -1, 1);

        // Skid.
        float smokeVal = 0;
        foreach(VehicleWheelVisuals wv in wheelVisuals)
        {
            // Skid loudness follows the single smokiest wheel rather than a sum over wheels.
            smokeVal = Mathf.Max(wv.smokeValue, smokeVal);
        }
        // Recent wheel impacts add to the skid, so a hard landing briefly sounds like a skid even
        // without smoke.
        smokeVal += impactSkidAdd * 1.5f;
        // Example: smokeVal 0.6 gives a volume target of 0.24, and a pitch target of 0.5, because
        // pitch only rises from 0 to 1 as smokeVal goes from 0.5 to 0.7.
        skidSound.volume = Mathf.Lerp(skidSound.volume, Mathf.Clamp01(smokeVal * 0.4f), Time.deltaTime * 10);
        skidSound.pitch = Mathf.Lerp(skidSound.pitch, Mathf.Lerp(0, 1, Mathf.InverseLerp(0.5f, 0.7f, smokeVal)), Time.deltaTime * 3);

        // Boost
        boostSound.volume = Mathf.Lerp(boostSound.volume, physics.boost, Time.deltaTime * 3);
        // Pitch is set directly instead of eased, running from 4 at zero boost down to 1 at full
        // boost.
        boostSound.pitch = Mathf.Lerp(4, 1, physics.boost);

        // Wind
        float windVol = 0;
        // Wind plays only for the local player's vehicle while it is off the ground in the Bird
        // state; otherwise its target is 0 and it fades slowly.
        if (vehicle.player && vehicle.player.isLocal && vehicle.GetComponent<VehicleWheelController>() && !vehicle.GetComponent<VehicleWheelController>().grounded && vehicle.currentState == VehicleState.Bird)
        {
            // The full starting volume is reached at speed 50, since 50 × 0.02 = 1.
            windVol = Mathf.Lerp(0, windStartVol, Mathf.Clamp01(physics.speed * 0.02f));
        }
        windSound.volume = Mathf.Lerp(windSound.volume, windVol, Time.deltaTime * 0.6f);

        // Collision Stay
        collisionStaySound.volume = Mathf.Lerp(collisionStaySound.volume, collisionStayTargetVol, Time.deltaTime * 10);
        collisionStaySound.pitch = Mathf.Lerp(collisionStaySound.pitch, collisionStayTargetPitch, Time.deltaTime * 10);
        // The target shrinks by a factor of e^-5 per second, so the scrape fades out once
        // CollisionStay stops refreshing it.
        collisionStayTargetVol *= Mathf.Exp(-Time.deltaTime * 5f);

        // Skid from impact.
        impactSkidAdd *= Mathf.Exp(-Time.deltaTime * 5f);
    }

    void CollisionEnter(Collision collision)
    {
        // Impacts with a relative speed below 7 make no sound.
        if (collision.relativeVelocity.magnitude < 7)
            return;

        // Example: a relative speed of 10 gives volume 0.04.
        float vol = collision.relativeVelocity.magnitude * 0.004f;
        List<AudioClip> possibleClips = new List<AudioClip>(collisionSounds);
        if (lastUsedCollisionClip != null && possibleClips.Count > 1)
        {
            possibleClips.Remove(lastUsedCollisionClip);
        }
        AudioClip clip = possibleClips[Random.Range(0, possibleClips.Count)];
        
        Vector3 pos = collision.contacts[0].point;
        // The returned component is moved to the first contact point so the sound comes from the
        // impact.
        Component src = gameObject.PlayClip(clip, vol, Random.Range(0.8f, 1.2f));
        src.transform.position = pos;

        lastUsedCollisionClip = clip;
    }

    void CollisionStay(Collision collision)
    {
        // Rebuilt from scratch on each call, so only contacts from the current step count.
        collisionStayTargetVol = 0;

        for (int i = 0; i < collision.contacts.Length; i++)
        {
            // Contacts that involve a WheelCollider on either side are skipped, so only body
            // contact drives the scrape.
            if (collision.contacts[i].thisCollider.GetComponent<WheelCollider>() || collision.contacts[i].otherCollider.GetComponent<WheelCollider>())
                continue;

            Vector3 velA = Vector3.zero;
            if (collision.contacts[i].thisCollider.attachedRigidbody)
            {
                velA = collision.contacts[i].thisCollider.attachedRigidbody.GetPointVelocity(collision.contacts[i].point);
            }
            Vector3 velB = Vector3.zero;
            if (collision.contacts[i].otherCollider.attachedRigidbody)
            {
                velB = collision.contacts[i].otherCollider.attachedRigidbody.GetPointVelocity(collision.contacts[i].point);
            }
            // Speed of the two surfaces relative to each other at the contact, with a missing
            // rigidbody counting as still.
            float vel = (velA - velB).magnitude;
            collisionStayTargetVol = Mathf.Max(collisionStayTargetVol, vel * 0.007f);
            // Pitch comes from the last counted contact, not the fastest; e.g. a relative speed of
            // 20 gives volume 0.14 and pitch 0.88.
            collisionStayTargetPitch = Mathf.Lerp(0.4f, 2, vel * 0.015f);
        }

        collisionStayTargetVol = Mathf.Clamp01(collisionStayTargetVol);
    }

    void WheelCollisionEnter(VehicleWheel wheel, Collision collision)
    {
        List<AudioClip> possibleClips = new List<AudioClip>(wheelCollisionSounds);
        if (lastUsedWheelCollisionClip != null && possibleClips.Count > 1)
        {
            possibleClips.Remove(lastUsedWheelCollisionClip);
        }
        // This throws when the list is empty. A single clip is kept in the pool and plays again.
        AudioClip clip = possibleClips[Random.Range(0, possibleClips.Count)];

        Vector3 pos = collision.contacts[0].point;
        // Unlike body impacts there is no speed threshold; a relative speed of 10 gives volume
        // 0.2.
        float vol = collision.relativeVelocity.magnitude * 0.02f;
        Component src = gameObject.PlayClip(clip, vol, Random.Range(0.5f, 0.6f));
        src.transform.position = pos;

        lastUsedWheelCollisionClip = clip;

        // Example: a relative speed of 10 adds 0.5 to the skid boost, which is capped at 1 and
        // decays in Update.
        impactSkidAdd += collision.relativeVelocity.magnitude * 0.05f;
        impactSkidAdd = Mathf.Clamp01(impactSkidAdd);
    }

    void OnStateChange(VehicleState newState)
    {
        if (newState == VehicleState.Bird)
        {
            // Stopping first makes re-entering Bird restart the takeoff sound from the beginning.
            if (takeoffSound.isPlaying)
                takeoffSound.Stop();
            takeoffSound.Play();
        }
    }
}
