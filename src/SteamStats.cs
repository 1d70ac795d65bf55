/*
 * Logs the outcome of Steam stats and achievement operations and lets callers unlock achievements.
 * When Steamworks is initialized, Start hooks three callbacks and requests the current stats, and
 * OnDestroy unhooks them. Each handler ignores callbacks whose GameID differs from this app's ID,
 * compared as strings.
 */
using UnityEngine;
using ManagedSteam;
using ManagedSteam.CallbackStructures;

public class SteamStats : MonoBehaviour
{
    void Start()
    {
        if (Steamworks.Initialized == false)
        {
            return;
        }

        var steamStats = Steamworks.SteamInterface.Stats;
        steamStats.UserAchievementStored += OnAchievementStored;
        steamStats.UserStatsReceived += UserStatsReceived;
        steamStats.UserStatsStored += UserStatsStored;
        // The result arrives later through UserStatsReceived.
        steamStats.RequestCurrentStats();
    }

    void OnDestroy()
    {
        if (Steamworks.Initialized == false)
        {
            return;
        }

        var steamStats = Steamworks.SteamInterface.Stats;
        steamStats.UserAchievementStored -= OnAchievementStored;
        steamStats.UserStatsReceived -= UserStatsReceived;
        steamStats.UserStatsStored -= UserStatsStored;
    }

    private void UserStatsReceived(UserStatsReceived value)
    {
        if (value.GameID.ToString() == Steamworks.SteamInterface.AppID.ToString())
        {
            // A failed download is logged as an error and ends the handler before the success
            // message.
            if (value.Result != ManagedSteam.SteamTypes.Result.OK)
            {
                Debug.LogError(Console.Format(ConsoleMessageType.Steam, "Failed to download stats."));
                return;
            }
            Debug.Log(Console.Format(ConsoleMessageType.Steam, "User stats received."));
        }
    }

    private void UserStatsStored(UserStatsStored value)
    {
        if (value.GameID.ToString() == Steamworks.SteamInterface.AppID.ToString())
        {
            if (value.Result == ManagedSteam.SteamTypes.Result.OK)
            {
                Debug.Log(Console.Format(ConsoleMessageType.Steam, "Stats saved to the server successfully."));
            }
            else
            {
                Debug.LogWarning(Console.Format(ConsoleMessageType.Steam, "Failed to save stats to the server."));
            }
        }
    }

    public bool SetAchievement(string achievementId)
    {
        // Returns false without touching Steam when Steamworks is not initialized.
        if (Steamworks.Initialized == false) return false;

        var result = Steamworks.SteamInterface.Stats.SetAchievement(achievementId);
        Debug.Log(Console.Format(ConsoleMessageType.Steam, "Set Achievement: name={0} success={1}", achievementId, result));
        // Storing right after setting sends the change to the server; the outcome arrives later
        // through UserStatsStored, and the unlock through UserAchievementStored.
        Steamworks.SteamInterface.Stats.StoreStats();
        // The return value reports only whether the local set succeeded, not the store.
        return result;
    }

    private void OnAchievementStored(UserAchievementStored value)
    {
        if (value.GameID.ToString() == Steamworks.SteamInterface.AppID.ToString())
        {
            Debug.Log(Console.Format(ConsoleMessageType.Steam, "Achievement stored: name={0} progress={1} maxProgress={2}", value.Name, value.CurrentProgress, value.MaxProgress));
        }
    }
}
