// Stand-in for fwd.p2p (the peer-to-peer network library): where its log messages go.
namespace fwd.p2p.Diagnostics
{
	public abstract class NetworkLogHandler
	{
		public abstract void HandleLidgrenMessage(string message);
		public abstract void HandleMessage(string message);
	}
}
