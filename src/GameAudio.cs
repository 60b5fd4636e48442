/*
 * An empty component with no fields or behaviour of its own.
 */
using UnityEngine;
namespace Martian{
	public class GameAudio : MonoBehaviour {
	}
}
