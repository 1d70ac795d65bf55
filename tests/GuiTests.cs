using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GuiTests
{
	/// <summary>
	/// Static, so the nested screen's methods can write to it; the constructor clears it before
	/// each test.
	/// </summary>
	static List<string> calls = new List<string>();

	class Screen : ObjectFSMState
	{
		[Signal] void OnButtonPressed_Back() { calls.Add("back"); }
		// An overload that is no signal, as TrackEditorMenuDialog has beside its Save signal.
		void OnButtonPressed_Back(int times) { calls.Add("overload"); }
		[Signal] void OnButtonPressed_Join(GUIItem item) { calls.Add("join " + item.name); }
		void OnButtonPressed_Hidden() { calls.Add("hidden"); }
	}

	public GuiTests()
	{
		EngineStandIn.Reset();
		calls.Clear();
	}

	[Fact]
	public void PressedItemCallsItsScreensSignalMethodWithTheItemWhereItTakesOne()
	{
		GameObject screen = new GameObject("Screen", typeof(Screen));

		SceneBuilder.Item(screen, "Join_Snake", screen, "OnButtonPressed_Join").Press();
		// Back has an overload with an int; the press must reach the signal without arguments.
		SceneBuilder.Item(screen, "Back", screen, "OnButtonPressed_Back").Press();
		// Hidden has no Signal attribute, so its press adds nothing.
		SceneBuilder.Item(screen, "Hidden", screen, "OnButtonPressed_Hidden").Press();

		Assert.Equal(new[] { "join Join_Snake", "back" }, calls);
	}
}
