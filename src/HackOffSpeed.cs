using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Martian
{
	public class HackOffSpeed : Photon.MonoBehaviour
	{
		public bool reported;

		private Game g;

		private bool isSendingReport;

		private void Start()
		{
			this.g = Game.s;
		}

		/// <summary>
		/// Fires at most one report per component, because reported is set as soon as the send
		/// starts.
		/// </summary>
		public void OnSpeedHackDetected()
		{
			if (!this.reported)
			{
				this.sendReport("SpeedHack");
			}
		}

		public void sendReport(string type)
		{
			if (this.isSendingReport)
			{
				return;
			}
			if (base.gameObject == null)
			{
				print("Speed report ignored because the gameObject HackOffSPeed is attached to does not exist!");
				return;
			}
			this.isSendingReport = true;
			base.StartCoroutine(this.sendingReport(type));
			this.reported = true;
		}

		private IEnumerator sendingReport(string type)
		{
			// Waits half a second only once, with no retry, so g and the client must be ready by
			// then.
			if (this.g == null)
			{
				yield return new WaitForSeconds(0.5f);
			}
			if (!this.g.hasClient)
			{
				yield return new WaitForSeconds(0.5f);
			}
			WWWForm a = new WWWForm();
			// Here the reporter and the reported player are the same login, so this is a
			// self-report.
			a.AddField("login", phpLogin.formLogin);
			a.AddField("reportLogin", phpLogin.formLogin);
			a.AddField("type", type);
			a.AddField("nickname", this.g.client.nickname);
			a.AddField("level", this.g.client.curLevel);
			a.AddField("reportSpeed", (!Game.isMultiplayer) ? "N/A" : this.g.client.GetComponent<HackOff>().topAvgSpeed.ToString());
			a.AddField("reportLevel", this.g.client.curLevel);
			a.AddField("reportXP", this.g.client.curXP);
			a.AddField("game", GameData.s.settings.title);
			if (PhotonNetwork.room != null)
			{
				a.AddField("room", PhotonNetwork.room.name);
			}
			string v = "N/A";
			if (Game.isMultiplayer)
			{
				v = (string)this.g.client.netPlayer.photonView.owner.customProperties["upgrades"];
			}
			a.AddField("reportUpgrades", v);
			a.AddField("reportNickname", this.g.client.nickname);
			// Sends the login stored under "PL" from an earlier session, then overwrites it with
			// the current login.
			a.AddField("previousLogin", PlayerPrefs.GetString("PL"));
			PlayerPrefs.SetString("PL", phpLogin.formLogin);
			string s = string.Empty;
			for (int i = mgChat.s.messages.Count - 1; i >= 0; i--)
			{
				s += mgChat.s.messages[i];
			}
			a.AddField("chat", s);
			UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Post(GameData.s.settings.host + "/games/" + GameData.s.settings.title + "/" + GameData.s.settings.phpFolder + "/" + "reportPlayer.php", a);
			yield return www.SendWebRequest();
			this.isSendingReport = false;
			www.Dispose();
			// The Banned scene loads whatever the server replies, even when the request fails.
			SceneManager.LoadScene("Banned");
			yield break;
		}
	}
}
