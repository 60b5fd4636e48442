/*
 * Sponsors a build may target, with None meaning no sponsor.
 */
using UnityEngine;
namespace Martian{
	public enum Sponsor { None, CrazyGames }
}
