/*
 * Drives the chat as a player would: Host presses keys and types text, frames are stepped, and the
 * tests then check the chat's input field, its shown text and its kept list of messages. The cases
 * cover sending with Return, the chat ban, where focus may come from, the 25-line limit, chat
 * being enabled only while in a room, /block, and the /report and /analyze commands, whose effect
 * is read back from the forms posted to the test server.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Martian{
	public class ChatTest : SceneTest {
		mgChat chat{ get{return mgChat.s;} }

		/// <summary>
		/// Return first focuses the input and Return again sends it. Two frames are stepped after
		/// each press before the next step.
		/// </summary>
		static void say(string text){
			Host.pressKey(KeyCode.Return);
			frames(2);
			Host.type(text);
			Host.pressKey(KeyCode.Return);
			frames(2);
		}

		[Fact]
		public void returnSendsTypedTextAsOtherCommandsAreChat(){
			Host.pressKey(KeyCode.Return);
			frames(2);
			Assert.True(g.isChatFocused);
			Host.type("/hi ~y\u00e9\u2665");
			Host.pressKey(KeyCode.Return);
			frames(2);
			Assert.False(g.isChatFocused);
			Assert.Equal("", chat.inputField.text);
			// An unknown slash command is sent as plain chat. In this line the tilde turns into a
			// dash and the é is dropped, while the heart stays.
			Assert.Equal("[Player1] /hi -y\u2665\n", chat.chatText.text);
		}

		[Theory]
		[InlineData(false, "")]
		[InlineData(true, "[Player1] hi\n")]
		public void chatGoesThroughNetPlayerUnlessBanned(bool banned, string shown){
			phpLogin.chatBanned = banned;
			// With the client's netPlayer destroyed, an unbanned line still shows and a banned one
			// shows nothing at all.
			Object.Destroy(g.client.netPlayer);
			frames(1);
			say("hi");
			Assert.Equal(shown, chat.chatText.text);
		}

		[Fact]
		public void focusComesOnlyFromReturnAndEmptyReturnSendsNothing(){
			// Focus set straight on the field does not count: the typed "x" is not kept and the
			// chat stays unfocused.
			chat.inputField.ActivateInputField();
			Host.type("x");
			frames(2);
			Assert.Equal(("", false), (chat.inputField.text, g.isChatFocused));
			say("");
			Assert.True(g.isChatFocused);
			Assert.Empty(chat.messages);
		}

		[Fact]
		public void onlyTheLast25LinesStay(){
			for(int i = 0; i < 30; i++){
				chat.AddMessage("" + i);
			}
			// Of the 30 lines, "0" to "4" are dropped, leaving the 25 lines "5" to "29" in order.
			Assert.Equal(Enumerable.Range(5, 25).Select(i => "" + i), chat.messages);
		}

		[Fact]
		public void chatIsEnabledOnlyInARoom(){
			// The enabled state follows the OnLeftRoom and OnJoinedRoom broadcasts. CreateRoom
			// sends OnJoinedRoom as well, so a created room also enables the chat.
			PhotonNetwork.LeaveRoom();
			Assert.False(chat.enabled);
			PhotonNetwork.JoinRoom("Room2");
			Assert.True(chat.enabled);
			PhotonNetwork.LeaveRoom();
			PhotonNetwork.CreateRoom("Room3");
			Assert.True(chat.enabled);
		}

		[Fact]
		public void blockCommandRemovesAndDropsThatNicksLines(){
			chat.AddMessage("[Blocked1] a");
			chat.AddMessage("[X] b");
			say("/block Blocked1");
			chat.AddMessage("[Blocked1] c");
			// The earlier Blocked1 line is replaced by "[REMOVED]", and the later one is never
			// added.
			Assert.Equal("[REMOVED]\n[X] b\n", chat.chatText.text);
		}

		[Theory]
		[InlineData("/report", "reportPlayer", "reportLogin")]
		[InlineData("/analyze", "analyzePlayer", "analyzeLogin")]
		public void reportAndAnalyzeCommandsPostForThatPlayer(string cmd, string page, string field){
			// The command names the player by nickname, but the form carries the login stored in
			// the owner's custom properties.
			Player p = ExampleScene.addPlayer("Other", false, 2, "red");
			p.nickname = "Other2";
			p.GetComponent<PhotonView>().owner.CustomProperties["login"] = "other";
			say(cmd + " Other2");
			Assert.Equal("other", posted(page)[field]);
			Assert.Empty(chat.messages);
		}
	}
}
