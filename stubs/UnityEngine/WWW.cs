// Stand-in for the Unity engine: WWW (HTTP GET/POST through HttpWebRequest and the default proxy, file:// reads; on a thread) and WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	/// <summary>Starts at once on a background thread; keepWaiting stays true (isDone false) until the answer is in, and at
	/// least until the frame after the one it started in, as Unity's download is seen done only between frames.
	/// error is null on success, else the exception message or "&lt;code&gt; &lt;reason&gt;" for an HTTP error status.</summary>
	public class WWW : CustomYieldInstruction
	{
		volatile bool fetched;
		readonly int startFrame = Time.frameCount;
		byte[] data;
		string failure;

		public string url { get; }

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			new Thread(() => Fetch(postData, headers)) { IsBackground = true }.Start();
		}

		/// <summary>No cache: the same as new WWW(url).</summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);

		bool done => fetched && Time.frameCount > startFrame;

		public bool isDone => done;
		public override bool keepWaiting => !done;
		public string error => done ? failure : null;
		public byte[] bytes => done && data != null ? data : new byte[0];
		public string text => done && data != null ? new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF') : "";

		/// <summary>A new texture from the downloaded image (8x8 when the data is no PNG/JPEG); null before done or on error.</summary>
		public Texture2D texture
		{
			get
			{
				if (!done || failure != null) return null;
				var t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}

		void Fetch(byte[] post, Dictionary<string, string> headers)
		{
			try
			{
				var uri = new Uri(url);
				if (uri.IsFile) data = File.ReadAllBytes(uri.LocalPath);
				else
				{
					var req = (HttpWebRequest)WebRequest.Create(uri);
					req.Method = post != null ? "POST" : "GET";
					if (headers != null)
						foreach (var h in headers)
							if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) req.ContentType = h.Value;
							else req.Headers[h.Key] = h.Value;
					if (post != null)
						using (Stream s = req.GetRequestStream()) s.Write(post, 0, post.Length);
					try
					{
						using (var resp = (HttpWebResponse)req.GetResponse()) Read(resp);
					}
					catch (WebException e) when (e.Response is HttpWebResponse resp)
					{
						failure = (int)resp.StatusCode + " " + resp.StatusDescription;
						using (resp) Read(resp);
					}
				}
			}
			catch (Exception e) { failure = e.Message; }
			fetched = true;
		}

		void Read(HttpWebResponse resp)
		{
			var m = new MemoryStream();
			using (Stream s = resp.GetResponseStream()) s.CopyTo(m);
			data = m.ToArray();
		}
	}

	/// <summary>Fields sent url-encoded (application/x-www-form-urlencoded).</summary>
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

		public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
		public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
	}
}
