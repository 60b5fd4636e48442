// Stand-in for the game's web server: an HttpListener on 127.0.0.1 and a free port. It serves
// POST /games/{title}/{phpFolder}/playerUpdate.php, reportPlayer.php and analyzePlayer.php: prints and
// keeps each form it gets and answers "success"; any other request gets 404. It checks no hash.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;

public class GameWebServer {
	HttpListener listener = new HttpListener();
	/// <summary>The address to give GameData.s.settings.host.</summary>
	public string url;
	/// <summary>Each form received, with the page it was posted to.</summary>
	public List<(string page, NameValueCollection form)> received = new List<(string, NameValueCollection)>();

	public GameWebServer(){
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		url = "http://127.0.0.1:" + port;
		listener.Prefixes.Add(url + "/");
		listener.Start();
		Task.Run(serve);
	}
	public void stop(){
		listener.Close();
	}
	async Task serve(){
		while(listener.IsListening){
			HttpListenerContext ctx;
			try{
				ctx = await listener.GetContextAsync();
			}
			catch(Exception){
				return;
			}
			Match page = Regex.Match(ctx.Request.Url.AbsolutePath, @"^/games/[^/]+/[^/]+/(playerUpdate|reportPlayer|analyzePlayer)\.php$");
			string answer = "success";
			if(ctx.Request.HttpMethod == "POST" && page.Success){
				NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(ctx.Request.InputStream).ReadToEnd());
				lock(received){
					received.Add((page.Groups[1].Value, form));
				}
				Console.WriteLine("[server] " + page.Groups[1].Value + ".php " + form);
			}
			else{
				ctx.Response.StatusCode = 404;
				answer = "not found";
			}
			byte[] body = Encoding.UTF8.GetBytes(answer);
			ctx.Response.OutputStream.Write(body, 0, body.Length);
			ctx.Response.Close();
		}
	}
}
