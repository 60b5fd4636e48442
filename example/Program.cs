// The example: loads the play level, starts the game and runs frames until the end of standard input.
// Each line presses that key for one frame (Escape, M, Return) or, while the chat field has focus, types
// that text into it. Every on-screen text is printed when it changes.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace Martian{
	public static class Program {
		static Dictionary<object, string> shown = new Dictionary<object, string>();

		static void Main(){
			ExampleScene.build();
			Game.s.gameManager.startGame();
			ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
			bool ended = false;
			new Thread(() => {
				string line;
				while((line = Console.ReadLine()) != null){
					lines.Enqueue(line);
				}
				ended = true;
			}){ IsBackground = true }.Start();
			float stopAt = float.MaxValue;
			int framesToNextLine = 0;
			while(Time.time < stopAt){
				if(--framesToNextLine <= 0 && lines.TryDequeue(out string next)){
					input(next.Trim());
					framesToNextLine = 10;
				}
				Host.step();
				show(UnityEngine.Object.FindObjectsOfType<Text>().Select(t => (t.name, (object)t, t.text)));
				show(UnityEngine.Object.FindObjectsOfType<TextMesh>().Select(t => (t.name, (object)t, t.text)));
				if(ended && lines.IsEmpty && stopAt == float.MaxValue){
					stopAt = Time.time + 3;
				}
				Thread.Sleep(20);
			}
			ExampleScene.server.stop();
		}
		static void input(string line){
			bool chatFocused = UnityEngine.Object.FindObjectsOfType<InputField>().Any(f => f.isFocused);
			if(Enum.TryParse(line, out KeyCode key) && (!chatFocused || key == KeyCode.Return)){
				Host.pressKey(key);
			}
			else{
				Host.type(line);
			}
		}
		static void show(IEnumerable<(string name, object source, string text)> texts){
			foreach((string name, object source, string text) in texts){
				if(shown.TryGetValue(source, out string before) ? before != text : text.Length > 0){
					Console.WriteLine("[" + name + "] " + text);
				}
				shown[source] = text;
			}
		}
	}
}
