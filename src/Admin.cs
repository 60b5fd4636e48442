/*
 * Runs chat commands of the form command, one space, nickname: /block hides that nick's messages,
 * and /report or /analyze act on the player whose nickname matches exactly. A recognised command
 * returns true even when no player matches, and any other text returns false.
 */
using UnityEngine;
namespace Martian{
	public class Admin : MonoBehaviour {
		public static Admin s;

		void Awake () {
			s = this;
		}
		public bool processChatCmd(string text){
			int sp = text.IndexOf(' ');
			if(sp < 0){
				return false;
			}
			string cmd = text.Substring(0, sp);
			string nick = text.Substring(sp + 1);
			if(cmd == "/block"){
				mgChat.s.removeMsgsWithNick(nick);
				return true;
			}
			if(cmd != "/report" && cmd != "/analyze"){
				return false;
			}
			Player p = Game.s.getAllPlayers().Find(x => x.nickname == nick);
			if(p){
				if(cmd == "/report"){
					p.GetComponent<HackOff>().sendReport("cheating");
				}
				else{
					p.GetComponent<HackOff>().analyze();
				}
			}
			return true;
		}
	}
}
