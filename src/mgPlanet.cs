/*
 * A planet body holding the radius of its water.
 */
using UnityEngine;
namespace Martian{
	public class mgPlanet : MonoBehaviour {
		public float waterRadius;
	}
}
