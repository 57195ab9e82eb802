using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

// What the tests that wait on the stand-in servers share: a free port, and the Player's frames run until a condition holds.
static class Frames
{
	public static int FreePort()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	// Runs frames until the condition holds; fails the test when ten seconds pass first.
	public static void RunUntil(Func<bool> done)
	{
		DateTime end = DateTime.Now.AddSeconds(10);
		while (!done() && DateTime.Now < end)
		{
			PlayerLoop.Step(0.02f);
			Thread.Sleep(2);
		}
		Assert.True(done(), "timed out");
	}
}
