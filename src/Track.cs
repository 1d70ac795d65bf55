/*
 * Collects the track's child components into static fields in Awake so other code can reach them
 * as Track.manager, Track.builder and so on, and sets instance to this object.
 */
using UnityEngine;

/// <summary>
/// Keeps references to all of the track's classes.
/// </summary>
public class Track : uLink.MonoBehaviour {

    public static TrackQueue queue;
    public static TrackEnd end;
    public static TrackCapStart startCap;
    public static TrackChecker check;
    public static TrackGate gate;
    public static TrackManager manager;
    public static TrackGenerator randomTrackGenerator;
    public static TrackBuilder builder;
    public static SceneEditor editor;
    public static TrackDefinitions definitions;
    public static TrackEnvironment environment;

    public static Track instance;

    void Awake () 
    {
        // Save references to the child components
        end = GetComponentInChildren<TrackEnd>();
        // GetComponentInChildren searches this object and its active children; a component not
        // found leaves its field null, and a second Track that awakes later overwrites every
        // field.
        queue = GetComponentInChildren<TrackQueue>();
        check = GetComponentInChildren<TrackChecker>();
        gate = GetComponentInChildren<TrackGate>();
        manager = GetComponentInChildren<TrackManager>();
        builder = GetComponentInChildren<TrackBuilder>();
        editor = GetComponentInChildren<SceneEditor>();
        definitions = GetComponentInChildren<TrackDefinitions>();
        randomTrackGenerator = GetComponentInChildren<TrackGenerator>();
        environment = GetComponentInChildren<TrackEnvironment>();
        startCap = GetComponentInChildren<TrackCapStart>();
        instance = this;
    }

}
