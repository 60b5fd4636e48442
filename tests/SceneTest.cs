using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Martian{
	/// <summary>Each test starts on the example's play level, with no saved preferences.</summary>
	public abstract class SceneTest {
		protected Game g{ get{return Game.s;} }
		protected GameWebServer server{ get{return ExampleScene.server;} }

		protected SceneTest(){
			PlayerPrefs.DeleteAll();
			GameData.s = new GameData();
			phpLogin.curXP = phpLogin.initXP = 0;
			phpLogin.chatBanned = false;
			ExampleScene.build();
			lock(server.received){
				server.received.Clear();
			}
			frames(1);
		}
		/// <summary>Runs frames, about 50 a second, as the host does.</summary>
		protected static void frames(int count){
			for(int i = 0; i < count; i++){
				Host.step();
				Thread.Sleep(20);
			}
		}
		protected static void runFor(float seconds){
			float end = Time.time + seconds;
			while(Time.time < end){
				frames(1);
			}
		}
		protected static void runUntil(Func<bool> done, float timeout = 5){
			float end = Time.time + timeout;
			while(!done()){
				Assert.True(Time.time < end, "timed out");
				frames(1);
			}
		}
		/// <summary>The last form the server stand-in got for that page, once one has come.</summary>
		protected System.Collections.Specialized.NameValueCollection posted(string page){
			runUntil(() => { lock(server.received){ return server.received.Any(r => r.page == page); } });
			lock(server.received){
				return server.received.Last(r => r.page == page).form;
			}
		}
		/// <summary>The texts shown by inform and informBottom now.</summary>
		protected static string[] informed(){
			return GameObject.FindGameObjectsWithTag("informTxt").Select(o => o.GetComponent<TextMesh>().text).ToArray();
		}
	}
}
