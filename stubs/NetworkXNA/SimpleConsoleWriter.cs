// Stand-in for NetworkXNA (the game's network layer): writes network log messages to the console.
using System;
using fwd.p2p.Diagnostics;

namespace NetworkXNA
{
	public class SimpleConsoleWriter : NetworkLogHandler
	{
		public override void HandleLidgrenMessage(string message)
		{
			Console.WriteLine(message);
		}

		public override void HandleMessage(string message)
		{
			Console.WriteLine(message);
		}
	}
}
