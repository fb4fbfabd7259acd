// Stand-in for the Unity engine's WWW (UnityEngine): a download that is done on a later frame. file:// URLs and
// plain paths are read from disk, URLs a registered handler claims are answered by it (the Facebook stand-in
// answers its Graph host), other http(s) URLs are fetched with HttpClient in the background.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		// Each handler returns the answer's bytes, or null when the URL is not its own.
		public static readonly List<Func<string, byte[]>> Handlers = new List<Func<string, byte[]>>();

		private static readonly HttpClient http = new HttpClient();

		private readonly object gate = new object();
		private readonly int startFrame;
		private bool _finished;
		private byte[] _bytes;
		private string _error;

		public readonly string url;

		public WWW(string url)
		{
			this.url = url;
			startFrame = Time.frameCount;
			Begin();
		}

		// True once the answer is in, and never before the frame after the request.
		public bool isDone
		{
			get
			{
				lock (gate)
					return _finished && Time.frameCount > startFrame;
			}
		}

		// Null on success; the failure text otherwise.
		public string error
		{
			get
			{
				lock (gate)
					return isDone ? _error : null;
			}
		}

		public byte[] bytes
		{
			get
			{
				lock (gate)
					return isDone && _bytes != null ? _bytes : new byte[0];
			}
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		// A new texture made from the downloaded image.
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}

		private void Begin()
		{
			try
			{
				foreach (Func<string, byte[]> handler in Handlers.ToArray())
				{
					byte[] answer = handler(url);
					if (answer != null)
					{
						Finish(answer, null);
						return;
					}
				}
			}
			catch (Exception ex)
			{
				Finish(null, ex.Message);
				return;
			}

			if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					Finish(null, "Could not resolve host: network is not reachable");
					return;
				}
				Fetch();
				return;
			}

			string path = url;
			if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				path = Uri.UnescapeDataString(path.Substring("file://".Length));
			try
			{
				Finish(File.ReadAllBytes(path), null);
			}
			catch (Exception ex)
			{
				Finish(null, "Couldn't open file " + path + ": " + ex.Message);
			}
		}

		private void Fetch()
		{
			Task.Run(async delegate
			{
				try
				{
					HttpResponseMessage response = await http.GetAsync(url);
					byte[] body = await response.Content.ReadAsByteArrayAsync();
					if (response.IsSuccessStatusCode)
						Finish(body, null);
					else
						Finish(body, (int)response.StatusCode + " " + response.ReasonPhrase);
				}
				catch (Exception ex)
				{
					Finish(null, ex.Message);
				}
			});
		}

		private void Finish(byte[] answer, string failure)
		{
			lock (gate)
			{
				_bytes = answer;
				_error = failure;
				_finished = true;
			}
		}
	}
}
