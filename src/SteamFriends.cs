/*
 * Returns the Steam persona name, or null before Steamworks is initialized.
 */
using UnityEngine;

public class SteamFriends : MonoBehaviour
{
    public string GetName()
    {
        if (!Steamworks.Initialized) return null;

        return Steamworks.SteamInterface.Friends.GetPersonaName();
    }
}
