/*
 * A gun that adds its own WeaponLauncher when it wakes.
 */
using UnityEngine;
namespace Martian{
	public class mgGun : MonoBehaviour {
		public WeaponLauncher weaponLauncher;

		void Awake () {
			weaponLauncher = gameObject.AddComponent<WeaponLauncher>();
		}
	}
}
