// Stand-in for UnityEngine.Networking.UnityWebRequest: a real form url-encoded HTTP POST with HttpClient.
// error is set on a network failure or an HTTP status of 400 or more; downloadHandler.text holds the body.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking{
	public class DownloadHandler {
		public string text{ get; internal set; } = "";
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation {}

	public class UnityWebRequest : IDisposable {
		static HttpClient http = new HttpClient{ Timeout = TimeSpan.FromSeconds(10) };
		string url;
		WWWForm form;
		public string error{ get; private set; }
		public DownloadHandler downloadHandler{ get; } = new DownloadHandler();

		public static UnityWebRequest Post(string uri, WWWForm formData){
			return new UnityWebRequest{ url = uri, form = formData };
		}
		public UnityWebRequestAsyncOperation SendWebRequest(){
			UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
			Task.Run(async () => {
				try{
					HttpResponseMessage response = await http.PostAsync(url, new FormUrlEncodedContent(form.fields));
					downloadHandler.text = await response.Content.ReadAsStringAsync();
					if((int)response.StatusCode >= 400){
						error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				catch(Exception e){
					error = e.Message;
				}
				op.isDone = true;
			});
			return op;
		}
		/// <summary>Nothing native to release in the stand-in.</summary>
		public void Dispose(){}
	}
}
