/*
 * Kinds of game sound; only the hit blast is defined.
 */
using UnityEngine;
namespace Martian{
	public enum SoundType { HitBlast }
}
