using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GuiTests
{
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

	GUIItem MakeItem(GameObject screen, string name, string method)
	{
		GameObject item = new GameObject(name);
		item.transform.parent = screen.transform;
		GUIItem guiItem = item.AddComponent<GUIItem>();
		guiItem.pressedSignal.target = screen;
		guiItem.pressedSignal.method = method;
		return guiItem;
	}

	[Fact]
	public void PressedItemCallsItsScreensSignalMethodWithTheItemWhereItTakesOne()
	{
		GameObject screen = new GameObject("Screen", typeof(Screen));

		MakeItem(screen, "Join_Snake", "OnButtonPressed_Join").Press();
		MakeItem(screen, "Back", "OnButtonPressed_Back").Press();
		MakeItem(screen, "Hidden", "OnButtonPressed_Hidden").Press();

		Assert.Equal(new[] { "join Join_Snake", "back" }, calls);
	}
}
