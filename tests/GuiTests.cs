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

	[Fact]
	public void PressedItemCallsItsScreensSignalMethodWithTheItemWhereItTakesOne()
	{
		GameObject screen = new GameObject("Screen", typeof(Screen));

		SceneBuilder.Item(screen, "Join_Snake", screen, "OnButtonPressed_Join").Press();
		SceneBuilder.Item(screen, "Back", screen, "OnButtonPressed_Back").Press();
		SceneBuilder.Item(screen, "Hidden", screen, "OnButtonPressed_Hidden").Press();

		Assert.Equal(new[] { "join Join_Snake", "back" }, calls);
	}

	// Items a hair apart on the other axis, in the same column or row, are passed over for the
	// nearest one in the next column or row.
	[Fact]
	public void ClosestLinksSkipItemsInTheSameColumnOrRow()
	{
		GameObject screen = new GameObject("Screen", typeof(Screen));
		GUIItem[] items = new GUIItem[3];
		for (int i = 0; i < 3; i++)
			items[i] = SceneBuilder.Item(screen, "Item" + i, screen, "OnButtonPressed_Back");
		items[1].transform.position = new Vector3(0.05f, 0.05f, 0);
		items[2].transform.position = new Vector3(1, 1, 0);

		GUIHelpers.ConnectClosestHorizontal(items);
		GUIHelpers.ConnectClosestVertical(items);
		Assert.Same(items[2], items[0].nextItemRight);
		Assert.Same(items[2], items[0].nextItemUp);
	}
}
