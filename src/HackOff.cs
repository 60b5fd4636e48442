/*
 * Watches a human player's car speed and files reports with a web server. After a half-second
 * delay, a coroutine samples the car's horizontal position twice a second. It turns the distance
 * moved into a per-sample speed, averages the last ten samples and keeps the highest average seen.
 * When that peak exceeds maxSpeed, a "Speeding" report is posted. Reports and remote analyses
 * share one isSendingReport flag, so an instance can have only one of either pending at a time. An
 * analysis is a round trip: analyze asks the car's owner over Photon to describe its own state,
 * and the owner replies to the requester, who logs and uploads the text.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Martian
{
	public class HackOff : Photon.MonoBehaviour
	{
		public bool reported;

		private int avgSpeed;

		/// <summary>
		/// Highest ten-sample average speed seen so far, in distance units per second; it is never
		/// lowered.
		/// </summary>
		public int topAvgSpeed;

		private float cAvgSpeedTime;

		private int cPrevAvgSpeedSamples;

		private int prevDistTraveled;

		private int cAvgSpeedTimeSample;

		/// <summary>
		/// Peak value sent in the last speeding report; a new report needs topAvgSpeed to rise
		/// above it.
		/// </summary>
		private float reportedTopAvgSpeed;

		/// <summary>
		/// Threshold in the same units as topAvgSpeed; a peak must exceed it, not merely equal it,
		/// to be reported.
		/// </summary>
		public float maxSpeed = 260f;

		/// <summary>
		/// Horizontal position at the previous sample. It starts at the origin, so the first sample
		/// measures distance from there, subject to the jump filter in step.
		/// </summary>
		private Vector3 prevAvgSpeedPos = Vector3.zero;

		/// <summary>
		/// Ring of the last ten per-sample speeds. All slots start at zero, so the average climbs
		/// over the first ten samples (about five seconds) instead of jumping to full speed.
		/// </summary>
		private int[] prevAvgSpeedSamples = new int[10];

		/// <summary>
		/// Wall-clock time of the previous sample in milliseconds; DateTime ticks are 100 ns, so
		/// ticks / 10000 gives ms.
		/// </summary>
		private long timeOfLastSample;

		private Player player;

		private Game g;

		private bool isSendingReport;

		private void Start()
		{
			this.g = Game.s;
			this.player = base.GetComponent<Player>();
			// Bots are never measured: the component removes itself and no coroutine starts.
			if (this.player.isBot)
			{
				UnityEngine.Object.Destroy(this);
			}
			else
			{
				this.timeOfLastSample = DateTime.Now.Ticks / 10000;
				base.StartCoroutine(this.step());
			}
		}

		private IEnumerator step()
		{
			yield return new WaitForSeconds(0.5f);
			for (;;)
			{
				long nowTotalMilliSeconds = DateTime.Now.Ticks / 10000;
				// Elapsed seconds since the last sample, e.g. 503 ms gives 0.503. Real elapsed
				// time is used instead of the nominal 0.5 s, so frame hitches do not inflate the
				// speed.
				float cAvgSpeedTimeTotal = Mathf.RoundToInt(nowTotalMilliSeconds - this.timeOfLastSample) * 0.001f;
				Vector3 v = this.player.drivingCar.tf.position;
				// Height is dropped so that jumps and falls do not count toward speed.
				v.y = 0f;
				int distTraveled = Mathf.FloorToInt(Vector3.Distance(v, this.prevAvgSpeedPos));
				// A distance more than 400 above the previous sample's is replaced by the previous
				// distance. For example, previous 50 and current 480 differ by 430, so 50 is used.
				// This also zeroes the first sample when the car starts more than 400 from the
				// origin.
				if (distTraveled - this.prevDistTraveled > 400)
				{
					distTraveled = this.prevDistTraveled;
				}
				// The counter runs from 1 to 10 and wraps, so the slot is the counter minus one
				// and the oldest sample is overwritten.
				if (++this.cPrevAvgSpeedSamples > 10)
				{
					this.cPrevAvgSpeedSamples = 1;
				}
				// Speed for this sample; e.g. 60 units in 0.5 s stores 120.
				this.prevAvgSpeedSamples[this.cPrevAvgSpeedSamples - 1] = Mathf.FloorToInt(distTraveled / cAvgSpeedTimeTotal);
				this.timeOfLastSample = nowTotalMilliSeconds;
				this.avgSpeed = 0;
				for (int i = 0; i < 10; i++)
				{
					this.avgSpeed += this.prevAvgSpeedSamples[i];
				}
				// Floored mean of all ten slots: samples summing to 2615 give 261, which exceeds
				// the default threshold of 260.
				this.avgSpeed = Mathf.FloorToInt(this.avgSpeed * 0.1f);
				if (this.topAvgSpeed < this.avgSpeed)
				{
					this.topAvgSpeed = this.avgSpeed;
				}
				this.cAvgSpeedTimeSample++;
				// Checked every 20 samples, roughly every 10 s. A new report is sent only when the
				// top average rises past the last reported value, so one peak is reported only
				// once. While a report or analysis is in flight the peak waits for the next check.
				if (this.cAvgSpeedTimeSample % 20 == 0 && !this.isSendingReport && this.topAvgSpeed > this.maxSpeed && this.reportedTopAvgSpeed < this.topAvgSpeed)
				{
					this.sendReport("Speeding");
					this.reported = true;
					base.GetComponent<Player>().reported = true;
					this.reportedTopAvgSpeed = this.topAvgSpeed;
				}
				// The real position is stored even when the distance was replaced, so a teleport
				// becomes the new reference point.
				this.prevAvgSpeedPos = v;
				this.prevDistTraveled = distTraveled;
				this.cAvgSpeedTime = 0f;
				yield return new WaitForSeconds(0.5f);
			}
		}

		/// <summary>
		/// Starts an upload unless a report or analysis is already pending; a call made while one
		/// is pending is dropped, not queued.
		/// </summary>
		public void sendReport(string type)
		{
			if (this.isSendingReport)
			{
				return;
			}
			this.isSendingReport = true;
			base.StartCoroutine(this.sendingReport(type));
		}

		private IEnumerator sendingReport(string type)
		{
			WWWForm form = new WWWForm();
			form.AddField("type", type);
			// The IP-based login is used when it is non-empty, otherwise the form login; the
			// analysis methods use the same rule.
			string login = (phpLogin.loggedWithIP.Length <= 0) ? phpLogin.formLogin : phpLogin.loggedWithIP;
			form.AddField("login", login);
			// Unprefixed fields describe the local player filing the report; the report-prefixed
			// fields describe this photonView's owner and its Player.
			form.AddField("nickname", this.g.client.nickname);
			form.AddField("level", this.g.client.curLevel);
			form.AddField("reportSpeed", this.player.GetComponent<HackOff>().topAvgSpeed);
			form.AddField("reportLogin", (string)this.photonView.owner.CustomProperties["login"]);
			form.AddField("reportLevel", this.player.curLevel);
			form.AddField("reportXP", this.player.curXP);
			form.AddField("game", GameData.s.settings.title);
			form.AddField("room", PhotonNetwork.room.Name);
			form.AddField("reportUpgrades", (string)this.photonView.owner.CustomProperties["upgrades"]);
			form.AddField("reportNickname", this.player.nickname);
			// Only the "cheating" type attaches chat, joined newest first with no separator
			// between messages.
			if (type == "cheating")
			{
				string chat = string.Empty;
				for (int i = mgChat.s.messages.Count - 1; i >= 0; i--)
				{
					chat += mgChat.s.messages[i];
				}
				form.AddField("chat", chat);
			}
			UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Post(phpLogin.URL_reportPlayer, form);
			yield return www.SendWebRequest();
			// The flag is cleared once the request finishes, whatever the outcome, so a failure
			// does not block later reports.
			this.isSendingReport = false;
			if (mgExtensions.hasError(www))
			{
				print("www.error=" + www.error);
			}
			// Success needs no error and a body of exactly "success". Only "cheating" reports tell
			// the user the result, so speeding reports stay silent.
			if (mgExtensions.hasError(www) || !string.Equals(mgExtensions.text(www), "success"))
			{
				if (type == "cheating")
				{
					this.g.inform("** OOPS: Report Failed! **");
				}
				www.Dispose();
				yield break;
			}
			if (type == "cheating")
			{
				this.g.inform("Thank You!");
			}
			www.Dispose();
		}

		/// <summary>
		/// Sends the request only to this object's owner and includes the local player's
		/// PhotonPlayer, so the reply can be addressed back. The pending flag set here is cleared
		/// only when doLogAnalysisToServer finishes uploading the reply.
		/// </summary>
		public void analyze()
		{
			if (this.isSendingReport)
			{
				return;
			}
			this.isSendingReport = true;
			this.photonView.RPC("RPCanalyzePlayer", this.photonView.owner, new object[]
			{
				Game.s.client.netPlayer.photonView.owner
			});
		}

		/// <summary>
		/// Runs on the analyzed player's machine, so the values come from that player's own client
		/// and car; the text goes back to the requester alone. The tank section is added only when
		/// the car has an RTCTankController, and it reads the first left wheel collider.
		/// </summary>
		[PunRPC]
		private void RPCanalyzePlayer(PhotonPlayer analyzer)
		{
			mgCar car = this.g.client.curEntity as mgCar;
			RTCTankController rtctankController = car.GetComponent<RTCTankController>();
			mgProjectile projectile = car.gun.weaponLauncher.projectilePrefab.GetComponent<mgProjectile>();
			string login = (phpLogin.loggedWithIP.Length <= 0) ? phpLogin.formLogin : phpLogin.loggedWithIP;
			string analysis = "============ " + this.g.client.nickname;
			analysis = analysis + " ============\n GameObject: " + car.gameObject.name;
			analysis = analysis + "\n Game Version: " + Game.displayVersion;
			analysis = analysis + "\n upgrades: " + (string)this.photonView.owner.CustomProperties["upgrades"];
			analysis = analysis + "\n room: " + PhotonNetwork.room.Name;
			analysis = analysis + "\n map: " + GameData.s.choices.chosenMap.name;
			analysis = analysis + "\n curLevel: " + this.g.client.curLevel;
			analysis = analysis + "\n topAvgSpeed: " + this.topAvgSpeed;
			analysis = analysis + "\n damageRecord: " + this.g.client.damageRecord;
			analysis = analysis + "\n flagsWon: " + this.g.client.flagsWon;
			analysis = analysis + "\n killsWon: " + this.g.client.killsWon;
			analysis = analysis + "\n xpEarned: " + this.g.client.xpEarned;
			analysis = analysis + "\n airFrict: " + car.airFrict;
			analysis = analysis + "\n airTurboCoef: " + car.airTurboCoef;
			analysis = analysis + "\n apparentVel: " + car.apparentVel;
			analysis = analysis + "\n curSpeed: " + car.curSpeed;
			analysis = analysis + "\n curVelMag: " + car.curVelMag;
			analysis = analysis + "\n damageUpgrade: " + car.damageUpgrade;
			analysis = analysis + "\n engineThrottle: " + car.engineThrottle;
			analysis = analysis + "\n extraGrav: " + car.extraGrav;
			analysis = analysis + "\n groundFrict: " + car.groundFrict;
			analysis = analysis + "\n healthRegenRate: " + car.healthRegenRate;
			analysis = analysis + "\n jumpForce: " + car.jumpForce;
			analysis = analysis + "\n jumpInitForce: " + car.jumpInitForce;
			analysis = analysis + "\n maxJumpFrames: " + car.maxJumpFrames;
			analysis = analysis + "\n recordSpeed: " + car.recordSpeed;
			analysis = analysis + "\n rollStuntEnabled: " + car.rollStuntEnabled;
			analysis = analysis + "\n startTurboCost: " + car.startTurboCost;
			analysis = analysis + "\n throttle: " + car.throttle;
			analysis = analysis + "\n throttleCoef: " + car.throttleCoef;
			analysis = analysis + "\n turboJuice: " + car.turboJuice;
			analysis = analysis + "\n turboJuiceBurnRate: " + car.turboJuiceBurnRate;
			analysis = analysis + "\n turboJuicePressedBenefit: " + car.turboJuicePressedBenefit;
			analysis = analysis + "\n turboJuicePressedTimeCap: " + car.turboJuicePressedTimeCap;
			analysis = analysis + "\n turboJuiceRechargeRate: " + car.turboJuiceRechargeRate;
			analysis = analysis + "\n turboThrottleCoef: " + car.turboThrottleCoef;
			analysis = analysis + "\n waterFrict: " + car.waterFrict;
			analysis = analysis + "\n wheelsOnGround: " + car.wheelsOnGround;
			analysis = analysis + "\n\n ==== GUN ====\n baseShootDelay: " + car.baseShootDelay;
			analysis = analysis + "\n gunRechargeUpgrade: " + car.gunRechargeUpgrade;
			analysis = analysis + "\n proj.damage: " + projectile.damage;
			analysis = analysis + "\n proj.speed: " + projectile.speed;
			if (rtctankController)
			{
				WheelCollider wheelCollider = rtctankController.wheelColliders_L[0];
				analysis = analysis + "\n\n ==== TANK ====\n airTurboFrict: " + rtctankController.airTurboFrict;
				analysis = analysis + "\n engineTorque: " + rtctankController.engineTorque;
				analysis = analysis + "\n fuelInput: " + rtctankController.fuelInput;
				analysis = analysis + "\n maxEngineRPM: " + rtctankController.maxEngineRPM;
				analysis = analysis + "\n maxSpeed: " + rtctankController.maxSpeed;
				analysis = analysis + "\n minEngineRPM: " + rtctankController.minEngineRPM;
				analysis = analysis + "\n throttle: " + rtctankController.throttle;
				analysis = analysis + "\n wheelSlip: " + rtctankController.wheelSlip;
				analysis = analysis + "\n Wheel motorTorque: " + wheelCollider.motorTorque;
				analysis = analysis + "\n Wheel rpm: " + wheelCollider.rpm;
			}
			this.photonView.RPC("RPCreceiveAnalysis", analyzer, new object[]
			{
				analysis,
				login
			});
		}

		/// <summary>
		/// Runs on the requester's instance: the text is logged locally and then uploaded.
		/// </summary>
		[PunRPC]
		private void RPCreceiveAnalysis(string analysisTxt, string reportLogin)
		{
			db.log(analysisTxt);
			base.StartCoroutine(this.doLogAnalysisToServer(analysisTxt, reportLogin));
		}

		/// <summary>
		/// Posts the analysis with the uploader's login and the analyzed owner's login, then clears
		/// the pending flag whatever the outcome. Unlike speeding reports, both success and failure
		/// are shown at the bottom of the screen for two seconds.
		/// </summary>
		private IEnumerator doLogAnalysisToServer(string analysisTxt, string reportLogin)
		{
			WWWForm form = new WWWForm();
			string login = (phpLogin.loggedWithIP.Length <= 0) ? phpLogin.formLogin : phpLogin.loggedWithIP;
			form.AddField("game", GameData.s.settings.title);
			form.AddField("login", login);
			form.AddField("nickname", this.g.client.nickname);
			form.AddField("analyzeLogin", (string)this.photonView.owner.CustomProperties["login"]);
			form.AddField("analysis", analysisTxt);
			UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Post(phpLogin.URL_analyzePlayer, form);
			yield return www.SendWebRequest();
			this.isSendingReport = false;
			if (mgExtensions.hasError(www))
			{
				print("www.error=" + www.error);
			}
			if (mgExtensions.hasError(www) || !string.Equals(mgExtensions.text(www), "success"))
			{
				this.g.informBottom("** OOPS: Analysis Failed! **", 2f);
				www.Dispose();
				yield break;
			}
			this.g.informBottom("Analysis Logged!  Thank You!", 2f);
			www.Dispose();
		}
	}
}
