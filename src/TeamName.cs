/*
 * The two teams, blue and red.
 */
using UnityEngine;
namespace Martian{
	public enum TeamName { Blue, Red }
}
