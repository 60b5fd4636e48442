/*
 * The shared ball: two seconds after startInvokeResetGoalRound it returns to its Awake position,
 * and if the game is still in GoalWon, play resumes in Battle.
 */
using UnityEngine;
namespace Martian{
	public class SoccarBall : MonoBehaviour {
		public static SoccarBall s;
		Vector3 startPos;

		void Awake () {
			s = this;
			startPos = transform.position;
		}
		public void resetGoalRound(){
			transform.position = startPos;
			if(Game.s.gameState == GameState.GoalWon){
				Game.s.startGameState(GameState.Battle);
			}
		}
		public void startInvokeResetGoalRound(){
			Invoke("resetGoalRound", 2f);
		}
	}
}
