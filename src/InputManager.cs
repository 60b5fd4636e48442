/*
 * One shared instance recording whether mouse and keyboard or a gamepad is in use.
 */
using UnityEngine;
namespace Martian{
	public class InputManager : MonoBehaviour {
		public enum Device { MouseKeyboard, Gamepad }
		public static InputManager s;
		public Device curDevice;

		void Awake () {
			s = this;
		}
	}
}
