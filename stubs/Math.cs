// Stand-in for Unity's math types: vectors, quaternion (held, not applied), colour, Mathf and Random.
using System;

namespace UnityEngine{
	/// <summary>
	/// 84: Prints each component in full, unlike Unity, which rounds the components to a fixed
	/// number of decimals.
	/// </summary>
	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z){ this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero{ get{return new Vector3(0, 0, 0);} }
		public static Vector3 one{ get{return new Vector3(1, 1, 1);} }
		public static Vector3 up{ get{return new Vector3(0, 1, 0);} }
		public float magnitude{ get{return (float)Math.Sqrt(x*x + y*y + z*z);} }
		public static float Distance(Vector3 a, Vector3 b){ return (a - b).magnitude; }
		public static Vector3 operator +(Vector3 a, Vector3 b){ return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b){ return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d){ return new Vector3(a.x*d, a.y*d, a.z*d); }
		public static bool operator ==(Vector3 a, Vector3 b){ return (a - b).magnitude < 1e-5f; }
		public static bool operator !=(Vector3 a, Vector3 b){ return !(a == b); }
		public override bool Equals(object o){ return o is Vector3 v && this == v; }
		public override int GetHashCode(){ return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }
		public override string ToString(){ return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y){ this.x = x; this.y = y; }
		public static Vector2 zero{ get{return new Vector2(0, 0);} }
		public static Vector2 one{ get{return new Vector2(1, 1);} }
		public static Vector2 operator *(Vector2 a, float d){ return new Vector2(a.x*d, a.y*d); }
	}

	public struct Quaternion {
		public float x, y, z, w;
		public static Quaternion identity{ get{return new Quaternion{ w = 1 };} }
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1){ this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white{ get{return new Color(1, 1, 1);} }
	}

	public static class Mathf {
		public static float Abs(float f){ return Math.Abs(f); }
		public static int Abs(int i){ return Math.Abs(i); }
		public static float Max(float a, float b){ return Math.Max(a, b); }
		public static float Sqrt(float f){ return (float)Math.Sqrt(f); }
		public static float Pow(float f, float p){ return (float)Math.Pow(f, p); }
		public static int FloorToInt(float f){ return (int)Math.Floor(f); }
		public static int RoundToInt(float f){ return (int)Math.Round(f, MidpointRounding.ToEven); }
	}

	public static class Random {
		static System.Random rnd = new System.Random();
		/// <summary>
		/// NextDouble never reaches 1, so this stub never returns max itself, unlike Unity, whose
		/// float Range can return max.
		/// </summary>
		public static float Range(float min, float max){ return min + (float)rnd.NextDouble()*(max - min); }
		/// <summary>max is exclusive, as in Unity.</summary>
		public static int Range(int min, int max){ return max <= min ? min : rnd.Next(min, max); }
	}
}
