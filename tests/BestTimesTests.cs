/*
 * Checks that a best time survives a restart by pointing the data folder at a new temporary
 * directory and clearing the private static cache, so the next read must come from the saved file.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BestTimesTests
{
	[Fact]
	public void SavedBestTimeIsReadBackFromItsFileAfterARestart()
	{
		string userFolder = EngineStandIn.persistentDataPath;
		EngineStandIn.persistentDataPath = Path.Combine(Path.GetTempPath(), "besttimes-test-" + System.Guid.NewGuid());
		FieldInfo cache = typeof(BestTimes).GetField("data", BindingFlags.NonPublic | BindingFlags.Static);
		cache.SetValue(null, null);

		BestTimes.SaveBestTime("practice_1", new float[] { 4.5f, 12.25f });
		cache.SetValue(null, null);

		// The best time expected is the last checkpoint value, 12.25, while the whole array comes
		// back as the checkpoint splits.
		Assert.Equal(12.25f, BestTimes.GetBestTime("practice_1"));
		Assert.Equal(new float[] { 4.5f, 12.25f }, BestTimes.GetBestTimeCheckpoints("practice_1"));

		BestTimes.RemoveAll();
		Assert.False(BestTimes.HasBestTime("practice_1"));
		Directory.Delete(EngineStandIn.persistentDataPath, true);
		EngineStandIn.persistentDataPath = userFolder;
	}
}
