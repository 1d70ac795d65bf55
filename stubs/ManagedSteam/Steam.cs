// Stand-in for ManagedSteam (Steam client: sign-in, licence, stats). No Steam client runs here:
// Steam.Initialize() fails as it does then, and the licence query answers DoesNotHaveLicense.
using System;
using ManagedSteam.CallbackStructures;
using ManagedSteam.SteamTypes;

namespace ManagedSteam
{
	public class Steam
	{
		public delegate void ExceptionDelegate(Exception e);

		public event ExceptionDelegate ExceptionThrown;

		Steam() { }

		/// <summary>
		/// This always gives false here, so a caller never exits to be relaunched; Steamworks' own
		/// call gives true when the game was not started through Steam and should quit so Steam can
		/// start it.
		/// </summary>
		public static bool RestartAppIfNecessary(uint appId) { return false; }

		public static Steam Initialize()
		{
			throw new Exceptions.SteamInitializeFailedException("SteamAPI_Init() failed: no Steam client is running.");
		}

		public uint AppID { get { return 0; } }
		public IUser User { get { return new SteamUser(); } }
		public IFriends Friends { get { return null; } }
		public IStats Stats { get { return null; } }

		public void Update() { }
		public void Shutdown() { }
		public void ReleaseManagedResources() { }
	}

	public struct GetUserDataFolderResult
	{
		public string Path;
	}

	public interface IUser
	{
		ulong GetSteamID();
		UserHasLicenseForAppResult UserHasLicenseForApp(ulong steamID, uint appID);
		GetUserDataFolderResult GetUserDataFolder();
	}

	// Nobody is signed in, so no one owns the game.
	class SteamUser : IUser
	{
		public ulong GetSteamID() { return 0; }
		public UserHasLicenseForAppResult UserHasLicenseForApp(ulong steamID, uint appID) { return UserHasLicenseForAppResult.DoesNotHaveLicense; }
		public GetUserDataFolderResult GetUserDataFolder() { return new GetUserDataFolderResult(); }
	}

	public interface IFriends
	{
		event Action<global::CallbackStructures.GameOverlayActivated> GameOverlayActivated;
		string GetPersonaName();
	}

	public interface IStats
	{
		event Action<UserAchievementStored> UserAchievementStored;
		event Action<UserStatsReceived> UserStatsReceived;
		event Action<UserStatsStored> UserStatsStored;
		bool RequestCurrentStats();
		bool SetAchievement(string name);
		bool StoreStats();
		bool ResetAllStats(bool achievementsToo);
	}
}

namespace ManagedSteam.SteamTypes
{
	public enum UserHasLicenseForAppResult { HasLicense = 0, DoesNotHaveLicense = 1, NoAuth = 2 }

	public enum Result { OK = 1 }
}

namespace ManagedSteam.CallbackStructures
{
	public struct UserStatsReceived
	{
		public ulong GameID;
		public Result Result;
	}

	public struct UserStatsStored
	{
		public ulong GameID;
		public Result Result;
	}

	public struct UserAchievementStored
	{
		public ulong GameID;
		public string Name;
		public uint CurrentProgress;
		public uint MaxProgress;
	}
}

// Steamworks.cs names this struct as CallbackStructures.GameOverlayActivated with only the
// namespace ManagedSteam imported, so it lives in a top-level namespace of that name.
namespace CallbackStructures
{
	public struct GameOverlayActivated
	{
		public bool Active;
	}
}

namespace ManagedSteam.Exceptions
{
	public class AlreadyLoadedException : Exception { }

	public class SteamInitializeFailedException : Exception
	{
		public SteamInitializeFailedException(string message) : base(message) { }
	}

	public class SteamInterfaceInitializeFailedException : Exception { }
}
