/*
 * Moves its object by a velocity set through init and multiplies that velocity by drag each frame,
 * so a drag below 1 slows it.
 */
using UnityEngine;
namespace Martian{
	public class InheritVelocity : MonoBehaviour {
		Vector3 vel;
		float drag;

		public void init(Vector3 vel, float drag){
			this.vel = vel;
			this.drag = drag;
		}
		void Update () {
			transform.position += vel*Time.deltaTime;
			vel *= drag;
		}
	}
}
