/*
 * Gives each launcher its own inactive projectile template carrying an mgProjectile, made in
 * Awake.
 */
using UnityEngine;
namespace Martian{
	public class WeaponLauncher : MonoBehaviour {
		public GameObject projectilePrefab;

		void Awake () {
			// blank placeholder for the projectile art
			projectilePrefab = new GameObject("Projectile");
			projectilePrefab.AddComponent<mgProjectile>();
			projectilePrefab.SetActive(false);
		}
	}
}
