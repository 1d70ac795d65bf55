/*
 * Keeps a timer running from startTime toward endTime in step across the network. Every change
 * goes through SyncState: the server sends it by RPC to all instances, including itself, while
 * other instances apply it directly. Receivers add the message travel time so running timers line
 * up. Update advances the time each frame and, except on clients, ends the timer at the end point,
 * after which SetState sends OnTimerFinished. Newly connected players get the full state, and
 * saved times are synced the same way.
 */
using UnityEngine;
using uLink;
using System.Collections.Generic;

/// <summary>
/// Synchronized countdown timer.
/// </summary>
public class Timer : uLink.MonoBehaviour
{
    private float _endTime = 0f;
    /// <summary>
    /// With the end at 0, these defaults make a countdown from 60.
    /// </summary>
    private float _startTime = 60f;

    private List<float> savedTimes = new List<float>();

    #region Public properties
    public float startTime
    {
        get { return _startTime; }
        // Goes through SyncState, so on the server the new value only takes effect when the RPC is
        // applied.
        set { SyncState(value, endTime, currentTime, isRunning); }
    }
    
    public float endTime
    {
        get { return _endTime; }
        set { SyncState(startTime, value, currentTime, isRunning); }
    }

    public float currentTime { get; private set; }
    public bool isRunning { get; private set; }

    public int direction
    {
        // 1 counts up and -1 counts down; a start of 60 and an end of 0 gives -1.
        get { return endTime >= startTime ? 1 : -1; }
    }

    public float seconds
    {
        get { return currentTime % 60f; }
    }

    public int secondsInt
    {
        get { return Mathf.FloorToInt(currentTime % 60f); }
    }
    #endregion

    #region Starting timer and updating
    void Start()
    {
    }

    public override string ToString()
    {
        // Example: 125.7 seconds gives 2:05.
        return string.Format("{0:0}:{1:00}", Mathf.FloorToInt(currentTime / 60f), Mathf.FloorToInt(currentTime) % 60);
    }

    void Update()
    {
        if(isRunning)
        {
            currentTime += Time.deltaTime * direction;

            // InverseLerp clamps to 0..1, so any overshoot past endTime still reads as 1.
            if(Mathf.InverseLerp(startTime, endTime, currentTime) == 1f && !uLink.Network.isClient)
                End();
        }
    }
    #endregion

    #region Connecting and other network events
    void uLink_OnPlayerConnected(uLink.NetworkPlayer player)
    {
        GetComponent<uLink.NetworkView>().RPC("SetState_RPC", player, startTime, endTime, currentTime, isRunning);
    }
    #endregion

    #region Public methods
    /// <summary>Stops the timer and moves it to the start.</summary>
    public void RewindAndStop()
    {
        SyncState(startTime, endTime, startTime, false);
    }

    /// <summary>Starts the timer from the start.</summary>
    public void RewindAndStart()
    {
        SyncState(startTime, endTime, startTime, true);
    }

    /// <summary>Pauses the timer.</summary>
    public void Pause()
    {
        SyncState(startTime, endTime, currentTime, false);
    }

    /// <summary>Starts the timer.</summary>
    public void Resume()
    {
        SyncState(startTime, endTime, currentTime, true);
    }

    /// <summary>Ends the timer.</summary>
    public void End()
    {
        SyncState(startTime, endTime, endTime, false);
    }
    #endregion

    #region Synchronization
    void SyncState(float startTime, float endTime, float currentTime, bool isRunning)
    {
        // If call from server, send RPC to all clients
        if(uLink.Network.isServer)
            networkView.RPC("SetState_RPC", uLink.RPCMode.All, startTime, endTime, currentTime, isRunning);
        else
            SetState(startTime, endTime, currentTime, isRunning);
    }

    [UnityEngine.RPC]
    void SetState_RPC(float startTime, float endTime, float currentTime, bool isRunning, uLink.NetworkMessageInfo info)
    {
        float travelTime = 0f;

        if(isRunning)
            travelTime = (float)(uLink.Network.time - info.timestamp);

        // The direction of the new start and end, not of this instance's old ones.
        currentTime += (endTime >= startTime ? 1 : -1) * travelTime;

        SetState(startTime, endTime, currentTime, isRunning);
    }

    void SetState(float startTime, float endTime, float currentTime, bool isRunning)
    {
        // Fires only on a change from running to stopped at the end time, as End produces.
        if(this.isRunning && !isRunning && Mathf.Approximately(currentTime, endTime))
            SendMessage("OnTimerFinished", this, SendMessageOptions.DontRequireReceiver);

        this.isRunning = isRunning;
        this.currentTime = currentTime;

        _startTime = startTime;
        _endTime = endTime;
    }
    #endregion
    
    public List<float> GetSavedTimes() {
        return savedTimes;
    }
    
    public void SaveTime() {
        if(uLink.Network.isServer)
            GetComponent<uLink.NetworkView>().RPC ("SaveTime_RPC", uLink.RPCMode.All, currentTime);
        else
            SaveTime_RPC(currentTime);
    }
    
    [UnityEngine.RPC]
    void SaveTime_RPC(float time) {
        savedTimes.Add(time);
    }
    
    public void ClearSavedTimes() {
        if(uLink.Network.isServer)
            GetComponent<uLink.NetworkView>().RPC ("ClearSavedTimes_RPC", uLink.RPCMode.All);
        else
            ClearSavedTimes_RPC();
    }
    
    [UnityEngine.RPC]
    void ClearSavedTimes_RPC() {
        savedTimes.Clear();
    }
    
}
