// Stand-in for Unity.Netcode (NetworkBehaviour and NetworkManager): one process plays the local
// client, and a behaviour is owned here when its owner's client id is the local one.
namespace Unity.Netcode
{
    public class NetworkManager
    {
        public static NetworkManager Singleton { get; } = new NetworkManager();
        public ulong LocalClientId { get; set; }
    }

    public class NetworkBehaviour : UnityEngine.MonoBehaviour
    {
        public ulong OwnerClientId { get; internal set; }
        public bool IsOwner => OwnerClientId == NetworkManager.Singleton.LocalClientId;
        public virtual void OnDestroy() { }
    }
}
