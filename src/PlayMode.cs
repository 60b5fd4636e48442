/*
 * The modes a game can be played in: arena, race or defend.
 */
using UnityEngine;
namespace Martian{
	public enum PlayMode { Arena, Race, Defend }
}
