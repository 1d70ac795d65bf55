/*
 * Waiting game mode that registers its server class and reports progress as the time since Start
 * divided by 300 seconds, unclamped, so 150 seconds gives 0.5.
 */
using UnityEngine;

public class WaitingForPlayersMode : GameMode
{
    // State
    private float startTime;

    void Awake()
    {
        serverClass = typeof(WaitingForPlayersModeServer);
    }

    void Start()
    {
        startTime = Time.time;
    }

    public override float GetProgress()
    {
        return ((Time.time - startTime) / 300);
    }
}
