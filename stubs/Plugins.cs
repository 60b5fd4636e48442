// Stand-ins for three store plug-ins: the anti-cheat speed-hack detector (nothing runs it here), the
// CrazyGames ad SDK's gameplay events (it only records and prints each one) and the tank-controller
// asset (the fields that HackOff reads).
using System.Collections.Generic;
using UnityEngine;

namespace CodeStage.AntiCheat.Detectors{
	public static class SpeedHackDetector {
		public static void StopDetection(){}
	}
}

namespace CrazyGames{
	public class CrazyEvents {
		public static CrazyEvents Instance = new CrazyEvents();
		public List<string> events = new List<string>();
		void record(string name){
			events.Add(name);
			Debug.Log("CrazyEvents: " + name);
		}
		public void GameplayStart(){ record("GameplayStart"); }
		public void GameplayStop(){ record("GameplayStop"); }
		public void HappyTime(){ record("HappyTime"); }
	}
}

public class RTCTankController : MonoBehaviour {
	public float airTurboFrict;
	public float engineTorque = 300;
	public float fuelInput;
	public float maxEngineRPM = 5000;
	public float maxSpeed = 60;
	public float minEngineRPM = 1000;
	public float throttle;
	public float wheelSlip;
	public WheelCollider[] wheelColliders_L = new WheelCollider[0];
}
