using UnityEngine;
using ManagedSteam;
using System.IO;

/// <summary>
/// Reads the Steam user's data folder once Steam is running.
/// </summary>
public class User : MonoBehaviour
{
    IUser user;

    public static string Path { get; private set; }

    void Start()
    {
        if (Steamworks.SteamInterface == null)
        {
            Debug.LogError("SteamInterface startup failed!");
            return;
        }

        user = Steamworks.SteamInterface.User;

        // Path stays null when Steam failed to start, because Start returns before this line.
        Path = user.GetUserDataFolder().Path;
    }

    void Update()
    {

    }
}
