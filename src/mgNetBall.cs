/*
 * Declares a component class with no members, adding nothing to its base.
 */
using Photon;

namespace Martian
{
	public class mgNetBall : MonoBehaviour
	{
	}
}
