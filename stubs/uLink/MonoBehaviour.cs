// Stand-in for uLink.MonoBehaviour: a script with the NetworkView of its GameObject at hand.
namespace uLink
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public NetworkView networkView { get { return GetComponent<NetworkView>(); } }
	}
}
