using UnityEngine;

/// <summary>
/// The game's scene, as the program builds it, for the track tests: the menu is up and the builder
/// is off, so only the tests' requests are built.
/// </summary>
static class TrackScene
{
	public static void Build()
	{
		EngineStandIn.Reset();
		SceneBuilder.Build();
		EngineStandIn.Frame(0.1f);
		EngineStandIn.Frame(0.1f);
	}

	/// <summary>
	/// Runs frames until the queue and the builder are done.
	/// </summary>
	public static void BuildQueued()
	{
		for (int i = 0; i < 500 && (Track.queue.requestQueue.Count > 0 || Track.builder.isBuilding); i++)
			EngineStandIn.Frame(0.1f);
	}
}
