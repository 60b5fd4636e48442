/*
 * The two arena rule sets: team deathmatch and capture the flag.
 */
using UnityEngine;
namespace Martian{
	public enum ArenaMode { TeamDeathMatch, CaptureTheFlag }
}
