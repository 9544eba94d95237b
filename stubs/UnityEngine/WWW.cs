// Stand-in for Unity's WWW and WWWForm: a real HTTP request (GET, or a form POST), done in the
// background; a coroutine that yields it resumes once the answer or the error is in, as in Unity
// no sooner than the frame after the request was made.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task<HttpResponseMessage> request;
		readonly int madeInFrame = Time.frameCount;
		string body, failure;
		byte[] content;

		public WWW(string url) { this.url = url; request = client.GetAsync(url); }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			request = client.PostAsync(url, new FormUrlEncodedContent(form.fields));
		}

		public string url { get; private set; }
		public bool isDone { get { return request.IsCompleted && Time.frameCount > madeInFrame; } }
		public override bool keepWaiting { get { return !isDone; } }
		public float progress { get { return isDone ? 1 : 0; } }

		void Finish()
		{
			if (content != null || failure != null) return;
			try
			{
				HttpResponseMessage r = request.Result;
				content = r.Content.ReadAsByteArrayAsync().Result;
				if (!r.IsSuccessStatusCode) failure = (int)r.StatusCode + " " + r.ReasonPhrase;
			}
			catch (AggregateException e) { failure = e.InnerException.Message; content = new byte[0]; }
		}
		public string error { get { if (!isDone) return null; Finish(); return failure; } }
		public byte[] bytes { get { if (!isDone) return new byte[0]; Finish(); return content; } }
		public string text { get { return body ?? (body = System.Text.Encoding.UTF8.GetString(bytes)); } }
		public void Dispose() { }
	}
}
