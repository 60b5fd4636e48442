/*
 * Gives its car's player the next value of the shared Game.rankCount as its rank.
 */
using UnityEngine;
namespace Martian{
	public class NetCar : MonoBehaviour {
		public void rankWon(){
			Game.rankCount++;
			GetComponent<PlayerEntity>().player.rankWon = Game.rankCount;
		}
	}
}
