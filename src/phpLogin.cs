/*
 * Static login state of the local player (XP, level, login names and flags), plus page URLs built
 * afresh on each read from the settings' host, title and php folder.
 */
using UnityEngine;
namespace Martian{
	public static class phpLogin {
		public static int xp;
		public static int curXP;
		public static int initXP;
		public static int curLevel;
		public static bool isGuest = true;
		public static bool chatBanned;
		public static string formLogin = "";
		public static string formNickname = "";
		public static string loggedWithIP = "";

		public static string URL_playerUpdate{get{return url("playerUpdate");}}
		public static string URL_reportPlayer{get{return url("reportPlayer");}}
		public static string URL_analyzePlayer{get{return url("analyzePlayer");}}

		static string url(string page){
			// With the default title and folder, page playerUpdate gives the host followed by
			// /games/Martian/php/playerUpdate.php.
			return GameData.s.settings.host + "/games/" + GameData.s.settings.title + "/" + GameData.s.settings.phpFolder + "/" + page + ".php";
		}
		public static void updateXPstats(){
			xp = curXP;
			curLevel = Game.calcLevel(curXP);
		}
	}
}
