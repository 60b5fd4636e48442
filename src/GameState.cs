/*
 * The phases a match passes through, from countdown to results, race ends and goals.
 */
using UnityEngine;
namespace Martian{
	public enum GameState { Countdown, Battle, Racing, FlagCaptured, Results, FinishRace, GoalWon }
}
