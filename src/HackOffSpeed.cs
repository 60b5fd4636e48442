/*
 * Reports a detected speed hack for the local player once and then loads the "Banned" scene.
 * OnSpeedHackDetected reports only if no report has been made yet, and sendReport prevents
 * overlapping uploads. The coroutine posts the player's own details, previous login and chat, then
 * changes scene whatever the server replies.
 */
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
			// Set right after the coroutine starts, so later detections are ignored for the rest
			// of this component's life.
			this.reported = true;
		}

		private IEnumerator sendingReport(string type)
		{
			// Each check waits one half second once; it does not wait until the value appears.
			if (this.g == null)
			{
				yield return new WaitForSeconds(0.5f);
			}
			if (!this.g.hasClient)
			{
				yield return new WaitForSeconds(0.5f);
			}
			WWWForm form = new WWWForm();
			// The reporting login and the reported login are both the local form login, so the
			// player reports themselves.
			form.AddField("login", phpLogin.formLogin);
			form.AddField("reportLogin", phpLogin.formLogin);
			form.AddField("type", type);
			form.AddField("nickname", this.g.client.nickname);
			form.AddField("level", this.g.client.curLevel);
			form.AddField("reportSpeed", (!Game.isMultiplayer) ? "N/A" : this.g.client.GetComponent<HackOff>().topAvgSpeed.ToString());
			form.AddField("reportLevel", this.g.client.curLevel);
			form.AddField("reportXP", this.g.client.curXP);
			form.AddField("game", GameData.s.settings.title);
			if (PhotonNetwork.room != null)
			{
				form.AddField("room", PhotonNetwork.room.name);
			}
			string upgrades = "N/A";
			if (Game.isMultiplayer)
			{
				upgrades = (string)this.g.client.netPlayer.photonView.owner.customProperties["upgrades"];
			}
			form.AddField("reportUpgrades", upgrades);
			form.AddField("reportNickname", this.g.client.nickname);
			// Sends the login that the previous report saved on this device, then stores the
			// current login under the same key.
			form.AddField("previousLogin", PlayerPrefs.GetString("PL"));
			PlayerPrefs.SetString("PL", phpLogin.formLogin);
			string chat = string.Empty;
			for (int i = mgChat.s.messages.Count - 1; i >= 0; i--)
			{
				chat += mgChat.s.messages[i];
			}
			form.AddField("chat", chat);
			UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Post(GameData.s.settings.host + "/games/" + GameData.s.settings.title + "/" + GameData.s.settings.phpFolder + "/reportPlayer.php", form);
			yield return www.SendWebRequest();
			this.isSendingReport = false;
			www.Dispose();
			// The scene changes after the upload finishes, whether or not it succeeded.
			SceneManager.LoadScene("Banned");
		}
	}
}
