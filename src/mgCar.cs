/*
 * The car a player drives: a PlayerEntity with driving, jump, turbo and shooting tuning values.
 * Awake caches its Transform as tf and adds a NetCar and an mgGun, whose own Awake adds a
 * WeaponLauncher, so each car gets the whole weapon chain as soon as it wakes.
 */
using UnityEngine;
namespace Martian{
	public class mgCar : PlayerEntity {
		public Transform tf;
		public NetCar netcar;
		public mgGun gun;
		public float airFrict = .99f;
		public float airTurboCoef = 1;
		public float apparentVel;
		public float curSpeed;
		public float curVelMag;
		public int damageUpgrade;
		public float engineThrottle;
		public float extraGrav;
		public float groundFrict = .98f;
		public float healthRegenRate = 1;
		public float jumpForce = 10;
		public float jumpInitForce = 20;
		public int maxJumpFrames = 10;
		public float recordSpeed;
		public bool rollStuntEnabled;
		public float startTurboCost = 10;
		public float throttle;
		public float throttleCoef = 1;
		public float turboJuice = 100;
		public float turboJuiceBurnRate = 1;
		public float turboJuicePressedBenefit = 1;
		public float turboJuicePressedTimeCap = 1;
		public float turboJuiceRechargeRate = 1;
		public float turboThrottleCoef = 1.5f;
		public float waterFrict = .95f;
		public int wheelsOnGround;
		public float baseShootDelay = .2f;
		public int gunRechargeUpgrade;

		void Awake () {
			// Player.init reads tf right after AddComponent, which works because the new Car
			// object is active, so this Awake has already run by then.
			tf = transform;
			netcar = gameObject.AddComponent<NetCar>();
			gun = gameObject.AddComponent<mgGun>();
		}
	}
}
