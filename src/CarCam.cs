/*
 * Follows a car by copying its position each frame; nothing moves while carTF is unset, and
 * beginNextRound re-targets the client's driving car.
 */
using UnityEngine;
namespace Martian{
	public class CarCam : MonoBehaviour {
		public Transform carTF;
		public GameObject arrowPointer;

		void Awake () {
			Game.s.carCam = this;
		}
		void Update () {
			if(carTF){
				transform.position = carTF.position;
			}
		}
		public void beginNextRound(){
			if(Game.s.hasClient){
				carTF = Game.s.client.drivingCar.tf;
			}
		}
	}
}
