// Stand-in for UnityEngine.WWW: a real HTTP request through System.Net.Http (file:// URLs read the
// file). A coroutine that yields it resumes once the response arrived.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Each request starts its fetch as a task when constructed and joins a static pending list,
	/// which AwaitPending uses to let each frame wait for replies; until the task completes, error,
	/// bytes, text and headers read as null or empty.
	/// </summary>
	public class WWW : IDisposable, IPending
	{
		static readonly HttpClient client = new HttpClient();

		static readonly List<WWW> pending = new List<WWW>();

		readonly string requestUrl;

		readonly Task task;

		byte[] body = new byte[0];

		string errorText;

		Dictionary<string, string> headers = new Dictionary<string, string>();

		public WWW(string url)
			: this(url, null, null)
		{
		}

		public WWW(string url, WWWForm form)
			: this(url, form.data, form.headers)
		{
		}

		public WWW(string url, byte[] postData)
			: this(url, postData, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			requestUrl = url;
			task = Fetch(url, postData, headers);
			pending.Add(this);
		}

		async Task Fetch(string url, byte[] postData, Dictionary<string, string> requestHeaders)
		{
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					body = await File.ReadAllBytesAsync(new Uri(url).LocalPath).ConfigureAwait(false);
					return;
				}
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (requestHeaders != null)
				{
					foreach (KeyValuePair<string, string> header in requestHeaders)
					{
						if (request.Content != null && header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
						{
							request.Content.Headers.Remove(header.Key);
							request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
						}
						else
						{
							request.Headers.TryAddWithoutValidation(header.Key, header.Value);
						}
					}
				}
				using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
				{
					Dictionary<string, string> received = new Dictionary<string, string>();
					received["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers)
					{
						received[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
					}
					foreach (KeyValuePair<string, IEnumerable<string>> header in response.Content.Headers)
					{
						received[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
					}
					body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					headers = received;
					if ((int)response.StatusCode >= 400)
					{
						errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				errorText = e.GetBaseException().Message;
			}
		}

		public string url
		{
			get { return requestUrl; }
		}

		public bool isDone
		{
			get { return task.IsCompleted; }
		}

		bool IPending.Done
		{
			get { return task.IsCompleted; }
		}

		public float progress
		{
			// Progress jumps straight from 0 to 1 in this stub, unlike Unity, which reports the
			// fraction downloaded so far.
			get { return task.IsCompleted ? 1f : 0f; }
		}

		public float uploadProgress
		{
			get { return task.IsCompleted ? 1f : 0f; }
		}

		public string error
		{
			get { return task.IsCompleted ? errorText : null; }
		}

		public byte[] bytes
		{
			get { return task.IsCompleted ? body : new byte[0]; }
		}

		public int size
		{
			get { return bytes.Length; }
		}

		public string text
		{
			get
			{
				if (!task.IsCompleted)
				{
					return string.Empty;
				}
				string decoded = Encoding.UTF8.GetString(body);
				return decoded.Length > 0 && decoded[0] == '\uFEFF' ? decoded.Substring(1) : decoded;
			}
		}

		public Dictionary<string, string> responseHeaders
		{
			get { return task.IsCompleted ? headers : new Dictionary<string, string>(); }
		}

		public Texture2D texture
		{
			get
			{
				Texture2D image = new Texture2D(2, 2);
				image.LoadImage(bytes);
				return image;
			}
		}

		public AudioClip audioClip
		{
			// Gives a blank clip whatever the body holds, unlike Unity, which builds the clip from
			// the downloaded audio.
			get { return (AudioClip)Resources.Blank(typeof(AudioClip)); }
		}

		// The bundle's art is not here: what it gives is a blank asset of the asked type.
		public AssetBundle assetBundle
		{
			get { return task.IsCompleted && errorText == null ? new AssetBundle() : null; }
		}

		public void Dispose()
		{
			pending.Remove(this);
		}

		// Lets a frame wait (up to its own length) for the responses still on their way, like real time passing.
		internal static void AwaitPending(float deltaTime)
		{
			pending.RemoveAll(w => w.task.IsCompleted);
			if (pending.Count > 0)
			{
				Task.WaitAny(pending.ConvertAll(w => w.task).ToArray(), (int)(deltaTime * 1000f));
			}
		}

		internal static void Clear()
		{
			pending.Clear();
		}
	}
}
