using System;
using UnityEngine;
using Xunit;

// A server runs its match on its own: its RPCs to All run on itself too.
public class NetworkTests : IDisposable
{
	public NetworkTests() { EngineStandIn.Reset(); }

	public void Dispose()
	{
		uLink.Network.DisconnectImmediate();
		EngineStandIn.Reset();
	}

	class FinishListener : MonoBehaviour
	{
		public int finished;

		void OnTimerFinished(Timer timer) { finished++; }
	}

	[Fact]
	public void ServerTimerRunsThroughItsRPCsAndFinishes()
	{
		GameObject go = new GameObject("Timer", typeof(uLink.NetworkView), typeof(Timer), typeof(FinishListener));
		uLink.Network.InitializeServer(4, 7100);
		Timer timer = go.GetComponent<Timer>();

		timer.startTime = 1f;
		timer.endTime = 0f;
		timer.RewindAndStart();

		Assert.True(timer.isRunning);
		Assert.InRange(timer.currentTime, 0.99f, 1f);
		for (int i = 0; i < 30 && go.GetComponent<FinishListener>().finished == 0; i++) EngineStandIn.Frame(0.1f);
		Assert.Equal(1, go.GetComponent<FinishListener>().finished);
		Assert.False(timer.isRunning);
		Assert.Equal(0f, timer.currentTime);
	}
}
