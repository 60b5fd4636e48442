/*
 * Keeps the chat log shown in the UI and sends typed lines over Photon. Incoming lines go through
 * AddMessage, which drops lines tagged with a blocked nick and keeps the 25 newest. Each change
 * rebuilds the whole text and scrolls to the bottom. Sending needs the Return key: Update focuses
 * the field on Return, sends when Return is pressed with text present, and cancels any focus not
 * gained that way. The component enables itself on joining or creating a room and disables itself
 * on leaving.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace Martian
{
	public class mgChat : MonoBehaviour
	{
		public bool isEnabled = true;

		/// <summary>
		/// Set by the last instance to run Awake while networking is on; other scripts reach the
		/// chat through it.
		/// </summary>
		public static mgChat s;

		private Game g;

		public Text chatText;

		public ScrollRect scrollRect;

		public InputField inputField;

		public List<string> messages = new List<string>();

		public static string myMessagesTxt = string.Empty;

		private string _messagesTxt;

		private bool inputHadText;

		/// <summary>
		/// Static, so blocks outlive this instance and apply to chats created later.
		/// </summary>
		private static List<string> blockedNicks = new List<string>();

		private bool focusAllowed;

		public string messagesTxt
		{
			get
			{
				return this._messagesTxt;
			}
			set
			{
				this._messagesTxt = value;
				if (this.chatText)
				{
					this.chatText.text = this._messagesTxt;
					this.forceScrollbarToBottom();
				}
			}
		}

		private void Awake()
		{
			if (Game.netOff)
			{
				return;
			}
			this.g = Game.s;
			mgChat.s = this;
			this.messagesTxt = string.Empty;
			if (!this.isEnabled)
			{
				base.enabled = false;
			}
		}

		private void Start()
		{
		}

		private void OnEnable()
		{
			// Invoked by name after one second, so renaming the method breaks this call.
			base.Invoke("forceScrollbarToBottom", 1f);
		}

		public void removeMsgsWithNick(string nick)
		{
			mgChat.blockedNicks.Add(nick);
			for (int i = 0; i < this.messages.Count; i++)
			{
				// Matches the "[nick]" prefix that SendChat puts on every message it builds.
				if (this.messages[i].Contains("[" + nick + "]"))
				{
					this.messages[i] = "[REMOVED]";
				}
			}
			this.updateMessagesDisplay();
		}

		private void forceScrollbarToBottom()
		{
			// Canvases are updated before scrolling so the new text's height is laid out, and
			// updated again afterwards so the position is applied.
			Canvas.ForceUpdateCanvases();
			this.scrollRect.verticalScrollbar.value = 0f;
			this.scrollRect.verticalNormalizedPosition = 0f;
			Canvas.ForceUpdateCanvases();
		}

		public void AddMessage(string msg)
		{
			foreach (string nick in mgChat.blockedNicks)
			{
				if (msg.Contains("[" + nick + "]"))
				{
					print("BLOCKED: " + msg);
					return;
				}
			}
			this.messages.Add(msg);
			// Capped at 25 messages, so adding the 26th removes the oldest.
			if (this.messages.Count > 25)
			{
				this.messages.RemoveAt(0);
			}
			this.updateMessagesDisplay();
		}

		private void updateMessagesDisplay()
		{
			string text = string.Empty;
			for (int i = 0; i < this.messages.Count; i++)
			{
				text = text + this.messages[i] + "\n";
			}
			this.messagesTxt = text;
			this.forceScrollbarToBottom();
		}

		private void SendChat(PhotonTargets target)
		{
			string text = this.inputField.text;
			this.inputField.text = string.Empty;
			if (text.Length > 0)
			{
				// Text that the admin handler accepts as a command is not sent as chat.
				if (Admin.s.processChatCmd(text))
				{
					print("Processed Cmd: " + text);
				}
				else
				{
					text = Regex.Replace(text, "~", "-");
					text = StringExtensions.Clean(text, "♥");
					if (PhotonNetwork.connected)
					{
						string message = "[" + phpLogin.formNickname + "] " + text;
						// A chat-banned player's message is only added to the local log, so only
						// that player sees it.
						if (!phpLogin.chatBanned)
						{
							this.g.client.netPlayer.photonView.RPC("ReceiveProtectedChatMessage", target, new object[]
							{
								message,
								phpLogin.formLogin,
								phpLogin.loggedWithIP
							});
						}
						else
						{
							mgChat.s.AddMessage(message);
						}
					}
				}
			}
		}

		private void OnLeftRoom()
		{
			base.enabled = false;
		}

		private void OnJoinedRoom()
		{
			base.enabled = true;
		}

		private void OnCreatedRoom()
		{
			base.enabled = true;
		}

		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Return))
			{
				if (!this.inputField.isFocused)
				{
					this.inputField.Select();
					this.inputField.ActivateInputField();
					this.focusAllowed = true;
				}
				this.inputHadText = (this.inputField.text.Length > 0);
				if (this.inputHadText)
				{
					this.SendChat(PhotonTargets.All);
				}
			}
			else if (Input.GetKeyUp(KeyCode.Return) && this.inputHadText)
			{
				this.inputHadText = false;
				this.inputField.DeactivateInputField();
				this.focusAllowed = false;
			}
			Game.s.isChatFocused = this.inputField.isFocused;
			// Focus gained without Return, such as by clicking the field, is cancelled and its
			// text cleared.
			if (Game.s.isChatFocused && !this.focusAllowed)
			{
				this.inputField.text = string.Empty;
				this.inputField.DeactivateInputField();
			}
		}
	}
}
