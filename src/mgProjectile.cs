/*
 * A projectile's damage and speed, 10 and 100 by default.
 */
using UnityEngine;
namespace Martian{
	public class mgProjectile : MonoBehaviour {
		public float damage = 10;
		public float speed = 100;
	}
}
