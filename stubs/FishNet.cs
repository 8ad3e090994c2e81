// Stand-in for FishNet networking: the host sets whether this machine is the server.
namespace FishNet
{
	public static class InstanceFinder
	{
		public static bool IsServer { get; set; }
	}
}

namespace FishNet.Object
{
	public class NetworkBehaviour : UnityEngine.MonoBehaviour
	{
	}
}
