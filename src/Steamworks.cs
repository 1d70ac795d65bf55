using UnityEngine;
using ManagedSteam;
using ManagedSteam.SteamTypes;
using System;

public class Steamworks : MonoBehaviour
{
    const uint appIdPlaceholder = 0;

    public static Steam SteamInterface { get; private set; }
    public static SteamStats stats;
    public static SteamFriends friends;

    static Steamworks activeInstance;

    UserHasLicenseForAppResult hasLicense;
    string status;

    public static bool Initialized
    {
        get { return SteamInterface != null; }
    }

    void Awake()
    {
        if (uZone.Instance.wasStartedByuZone) { return; }

#if !UNITY_WEBPLAYER && !UNITY_WII
        Steam.RestartAppIfNecessary(appIdPlaceholder);
#endif
        //don't create new Steam instance, if we already have one (can happen after load level on OS X)

        if (SteamInterface == null)
        {
            bool thrownException = false;
            
            try
            {
                SteamInterface = Steam.Initialize();
            }
            catch (ManagedSteam.Exceptions.AlreadyLoadedException e)
            {
                status = "The native dll is already loaded, this should not happen if ReleaseManagedResources is used and Steam.Initialize() is only called once.";
                Debug.LogWarning(status, this);
                Debug.LogWarning(e.Message, this);
                thrownException = true;
            }
            catch (ManagedSteam.Exceptions.SteamInitializeFailedException e2)
            {
                status = "Could not initialize the native Steamworks API. This is usually caused by a missing steam_appid.txt file or if the Steam client is not running.";
                Debug.LogWarning(status, this);
                Debug.LogWarning(e2.Message, this);
                thrownException = true;
            }
            catch (ManagedSteam.Exceptions.SteamInterfaceInitializeFailedException e3)
            {
                status = "Could not initialize the wanted versions of the Steamworks API. Make sure that you have the correct Steamworks SDK version. See the documentation for more info.";
                Debug.LogWarning(status, this);
                Debug.LogWarning(e3.Message, this);
                thrownException = true;
            }
            catch (DllNotFoundException e4)
            {
                status = "Could not load a dll file. Make sure that the steam_api.dll/libsteam_api.dylib file is placed at the correct location. See the documentation for more info.";
                Debug.LogWarning(status, this);
                Debug.LogWarning(e4.Message, this);
                thrownException = true;
            }

            if (thrownException)
            {
                SteamInterface = null;
            }
            else
            {
                status = "Steamworks initialized and ready to use.";

                DontDestroyOnLoad(this);
                activeInstance = this;

#if !UNITY_WEBPLAYER && !UNITY_WII
                SteamInterface.ExceptionThrown += new Steam.ExceptionDelegate(ExceptionThrown);
                SteamInterface.Friends.GameOverlayActivated += OverlayToggle;
                hasLicense = SteamInterface.User.UserHasLicenseForApp(SteamInterface.User.GetSteamID(), SteamInterface.AppID);
#endif
            }
        }
        else
        {
            Destroy(this);
        }

#if !UNITY_WEBPLAYER && !UNITY_WII
        if (hasLicense == UserHasLicenseForAppResult.DoesNotHaveLicense)
        {
            Application.Quit();
        }
#endif

        // A duplicate that destroys itself leaves the persisting instance's stats and friends.
        if (activeInstance == null || activeInstance == this)
        {
            stats = GetComponentInChildren<SteamStats>();
            friends = GetComponentInChildren<SteamFriends>();
        }
    }

    void OverlayToggle(CallbackStructures.GameOverlayActivated value)
    {
        if (value.Active)
        {
            Debug.Log("Overlay shown");
        }
        else
        {
            Debug.Log("Overlay closed");
        }
    }

    void ExceptionThrown(Exception e)
    {
        Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
    }

    void Update()
    {
        if (SteamInterface != null) { SteamInterface.Update(); }

        //force shutdown in editor
        if (Application.isEditor && SteamInterface != null && Input.GetKey(KeyCode.S) && Input.GetKey(KeyCode.P))
        {
#if !UNITY_WEBPLAYER && !UNITY_WII
            SteamInterface.Shutdown();
            SteamInterface = null;
#endif
        }
    }

    void OnDestroy()
    {
        if (activeInstance == this)
        {
            activeInstance = null;
            Cleanup();
        }
    }

    void OnApplicationQuit()
    {
        Cleanup();
    }

    void Cleanup()
    {
        if (SteamInterface != null)
        {
            if (Application.isEditor)
            {
                SteamInterface.ReleaseManagedResources(); //release resources to prevent a crash when unity recompiles scripts
            }
            else
            {
                SteamInterface.Shutdown();
            }

            SteamInterface = null;
        }
    }
}
