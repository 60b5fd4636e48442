/*
 * An empty component with no fields or behaviour.
 */
using UnityEngine;
namespace Martian{
	public class Paths : MonoBehaviour {
	}
}
