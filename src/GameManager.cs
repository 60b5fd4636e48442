/*
 * Drives the round flow on top of Game: startGame opens a race in the Racing state and any other
 * mode with the first round, and Update counts the battle clock down and ends the round at zero.
 * doShowResults lists the players by XP earned and, outside races, calls nextRound after
 * resultsPause seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
namespace Martian{
	public class GameManager : MonoBehaviour {
		public TeamName singlePlayerTeam;
		[System.NonSerialized]
		public List<Player> sortedPlayerList;
		public float resultsPause = 5;

		public void startGame(){
			if(Game.playMode == PlayMode.Race){
				Game.s.startGameState(GameState.Racing);
			}
			else{
				Game.s.startFirstRound();
			}
		}
		public void startClock(){
			Game.s.startFirstRound();
		}
		void Update () {
			if(Game.s.gameState != GameState.Battle){
				return;
			}
			// Time left is derived each frame rather than decremented: beganTimeLeft 180 with 30
			// seconds since startTime gives 150, and the clock text never shows below 0.
			Game.s.curTimeLeft = Game.s.beganTimeLeft - (Time.time - Game.s.startTime);
			CanvasGame.s.txtClock.text = Game.getClockTxt(Mathf.Max(0, (float)Game.s.curTimeLeft), false);
			if(Game.s.curTimeLeft <= 0){
				Game.s.endRound();
			}
		}
		public void sortThePlayerList(){
			sortedPlayerList = Game.s.getAllPlayers().OrderByDescending(p => p.xpEarned).ToList();
		}
		public void doShowResults(string msg){
			// FinishRace comes here unsorted
			sortThePlayerList();
			string txt = msg;
			foreach(Player p in sortedPlayerList){
				txt += "\n" + p.nickname + "  " + p.xpEarned;
			}
			Game.s.showInfoTxt(txt, resultsPause);
			if(Game.playMode != PlayMode.Race){
				Invoke("nextRound", resultsPause);
			}
		}
		void nextRound(){
			Game.s.beginNextRound();
		}
		public int getMyRankPointsEarned(int rank){
			if(rank < 1 || rank > Game.totalRacers){
				return 0;
			}
			// Rank 1 of 4 racers with xpCoef 1 gives (4 + 1 - 1) * 10 = 40 and rank 4 gives 10;
			// ranks outside 1 to totalRacers give 0.
			return Mathf.RoundToInt((Game.totalRacers + 1 - rank) * 10 * Game.xpCoef);
		}
		public void resetAllPlayerBattleProps(){
			foreach(Player p in Game.s.getAllPlayers()){
				p.flagsWon = 0;
				p.killsWon = 0;
				p.xpEarned = 0;
				p.rankWon = 0;
				p.damageRecord = 0;
				p.savedClientXP = false;
			}
		}
	}
}
