using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class InputTests
{
	public InputTests()
	{
		EngineStandIn.Reset();
		new GameObject("Display").AddComponent<InputManager>();
	}

	[Fact]
	public void KeyLinePressesMenuOkAndMovesTheSelectionForOneFrameOnly()
	{
		// Each line is taken on its own frame: Return on the first, DownArrow on the second,
		// nothing on the third, so each press lasts one frame.
		EngineStandIn.FeedInput("Return\nDownArrow");

		EngineStandIn.Frame(0.1f);
		Assert.True(InputManager.GetButtonDown(ButtonType.MenuOk));
		Assert.False(InputManager.GetButtonDown(ButtonType.MenuBack));

		EngineStandIn.Frame(0.1f);
		Assert.False(InputManager.GetButtonDown(ButtonType.MenuOk));
		Assert.Equal(SelectDirection.Down, InputManager.selectDirection);

		EngineStandIn.Frame(0.1f);
		Assert.Equal(SelectDirection.None, InputManager.selectDirection);
	}

	[Fact]
	public void PluggedGamepadJoinsTheDevicesAndBecomesActiveWhenUsed()
	{
		List<string> events = new List<string>();
		System.Action<InputDevice> added = d => events.Add("added " + d.displayName);
		System.Action<InputDevice> removed = d => events.Add("removed " + d.displayName);
		InputManager.OnDeviceAdded += added;
		InputManager.OnDeviceRemoved += removed;
		// The device events are static, so the finally block unsubscribes even when an assertion
		// fails, keeping the handlers out of later tests.
		try
		{
			EngineStandIn.FeedInput("pad 2 plug Xbox Pad\npad 2 Button0\npad 2 unplug");
			EngineStandIn.Frame(0.1f);
			InputDevice pad = InputManager.inputDevices[InputManager.inputDevices.Count - 1];
			Assert.Equal(InputType.Joystick, pad.config.type);

			EngineStandIn.Frame(0.1f);
			Assert.True(pad.GetButtonDown(ButtonType.MenuOk));
			Assert.False(InputManager.inputDevices[0].GetButtonDown(ButtonType.MenuOk));
			Assert.Same(pad, InputManager.activeDevice);

			EngineStandIn.Frame(0.1f);
			Assert.DoesNotContain(pad, InputManager.inputDevices);
			Assert.Same(InputManager.inputDevices[0], InputManager.activeDevice);
			Assert.Equal(new[] { "added Xbox Pad", "removed Xbox Pad" }, events);
		}
		finally
		{
			InputManager.OnDeviceAdded -= added;
			InputManager.OnDeviceRemoved -= removed;
		}
	}
}
