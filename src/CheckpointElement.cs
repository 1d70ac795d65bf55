using UnityEngine;
using System;
using System.Collections.Generic;

public class CheckpointTriggerEvent
{
    public Vehicle vehicle;
    public CheckpointElement checkpoint;

    public CheckpointTriggerEvent(Vehicle vehicle, CheckpointElement checkpoint)
    {
        this.vehicle = vehicle;
        this.checkpoint = checkpoint;
    }
}

/// <summary>
/// A section with a checkpoint trigger.
/// Reports each vehicle passing the trigger to the current game mode.
/// </summary>
public class CheckpointElement : uLink.MonoBehaviour {

    public VehicleTrigger trigger;

    /// <summary>
    /// Static list shared by all checkpoints. Each one adds itself in Start and removes itself in
    /// OnDestroy.
    /// </summary>
    public static List<CheckpointElement> checkpoints = new List<CheckpointElement>();
    List<Vehicle> passedVehicles = new List<Vehicle>();

    void Start()
    {
        // we clear the passed vehicles list once a new race has been started
        if (Game.stateManager)
        {
            Game.stateManager.OnServerEvent += OnServerEvent;
        }
        trigger.TriggerEnter += TriggerEnter;

        // special case for our game mode manager (so players respawn at our last spawned target)
        GameMode.lastSpawnedTarget = transform;

        checkpoints.Add(this);
    }

    void OnDestroy()
    {
        if (Game.stateManager)
        {
            Game.stateManager.OnServerEvent -= OnServerEvent;
        }

        trigger.TriggerEnter -= TriggerEnter;

        if (checkpoints.Contains(this))
        {
            checkpoints.Remove(this);
        }
    }

    void OnServerEvent(StateEvent evt)
    {
        // server ready for race to start
        if (evt.type == StateEventType.StateChange && evt.content.Equals(typeof(GameStateServerRace).ToString()))
        {
            // Clearing when the race class is created lets each vehicle count every checkpoint
            // once per race.
            passedVehicles.Clear();
        }
    }

    public void ResetForVehicle(Vehicle v)
    {
        if (passedVehicles.Contains(v))
        {
            passedVehicles.Remove(v);
        }
    }

    void TriggerEnter(Collider other)
    {
        // Any collider on a vehicle's child parts resolves to the Vehicle on the hierarchy root.
        Vehicle v = other.transform.root.GetComponent<Vehicle>();

        // we want car vehicle trigger events only
        if (v && other.CompareTag("VehicleChassis"))
        {
            bool vehiclePassed = false;
            foreach (Vehicle pv in passedVehicles)
            {
                if (pv == v)
                {
                    vehiclePassed = true;
                }
            }

            // A vehicle already in the list only reports again in Snake mode.
            if (!vehiclePassed || Game.gameModeManager.currentMode.type == GameModeType.Snake)
            {
                Game.gameModeManager.currentMode.SendMessage("Event_OnCheckPointTriggerEnter", new CheckpointTriggerEvent(v, this), SendMessageOptions.DontRequireReceiver);
                // In Snake mode a vehicle is added again on each pass, so the list can hold it
                // several times. ResetForVehicle removes only one entry.
                passedVehicles.Add(v);
            }
        }
    }
}
