using UnityEngine;

/// <summary>
/// The start: builds the scene, then runs frames until Application.Quit.
/// </summary>
public static class Program
{
	public static void Main()
	{
		SceneBuilder.Build();
		EngineStandIn.Run();
	}
}
