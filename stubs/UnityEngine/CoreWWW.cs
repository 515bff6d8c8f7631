// Stand-in for the Unity engine: WWW, a real download over HTTP(S) or file:// through .NET.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW
	{
		private static readonly HttpClient client = new HttpClient();
		private readonly Task download;
		private byte[] body = new byte[0];
		private string failure;

		public WWW(string url)
		{
			this.download = Task.Run(() => this.Fetch(url));
		}

		public bool isDone => this.download.IsCompleted;

		public string error => this.isDone ? this.failure : null;

		/// <summary>
		/// This always decodes as UTF-8 and drops a leading byte-order mark. Unity takes the
		/// encoding from the response's Content-Type charset.
		/// </summary>
		public string text => EngineWWWText.Decode(this.isDone ? this.body : new byte[0]);

		public void LoadImageIntoTexture(Texture2D tex)
		{
			tex.EngineLoadImage(this.isDone ? this.body : new byte[0]);
		}

		private async Task Fetch(string address)
		{
			try
			{
				Uri uri = new Uri(address);
				if (uri.IsFile)
				{
					this.body = await File.ReadAllBytesAsync(uri.LocalPath);
					return;
				}
				using (HttpResponseMessage response = await client.GetAsync(uri))
				{
					this.body = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode)
					{
						this.failure = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				this.failure = e is AggregateException ? e.InnerException.Message : e.Message;
			}
		}
	}

	internal static class EngineWWWText
	{
		internal static string Decode(byte[] bytes) => new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF');
	}
}
