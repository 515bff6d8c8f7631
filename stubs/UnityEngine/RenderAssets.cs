// Stand-in for the Unity engine: materials, shaders, textures (with real pixel storage) and sprites; nothing is uploaded to a GPU.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public enum TextureFormat
	{
		ARGB32 = 5
	}

	public sealed class Shader : Object
	{
	}

	public class Material : Object
	{
		[NonSerialized] private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Material(string contents)
		{
			Match match = Regex.Match(contents, "Shader\\s*\"([^\"]*)\"");
			this.shader = new Shader { name = match.Success ? match.Groups[1].Value : string.Empty };
		}

		public Shader shader { get; set; }

		/// <summary>
		/// Always true and binds nothing; in Unity it activates the pass for drawing and can return
		/// false.
		/// </summary>
		public bool SetPass(int pass) => true;

		public void SetTexture(string propertyName, Texture texture) => this.textures[propertyName] = texture;
	}

	public class Texture : Object
	{
		public virtual int width => 0;

		public virtual int height => 0;
	}

	public sealed class Texture2D : Texture
	{
		private static Texture2D white;

		[NonSerialized] private int w;
		[NonSerialized] private int h;
		[NonSerialized] private Color[] pixels;

		public Texture2D(int width, int height)
		{
			this.Resize(width, height);
		}

		/// <summary>
		/// Format and mipmap are ignored; pixels are always stored as Color.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
		{
		}

		public static Texture2D whiteTexture
		{
			get
			{
				if (white == null)
				{
					white = new Texture2D(4, 4);
					white.SetPixels(Enumerable.Repeat(Color.white, 16).ToArray());
				}
				return white;
			}
		}

		public override int width => this.w;

		public override int height => this.h;

		private void Resize(int width, int height)
		{
			this.w = width;
			this.h = height;
			this.pixels = new Color[width * height];
		}

		public void SetPixel(int x, int y, Color color)
		{
			// Out-of-range coordinates are dropped here; Unity clamps or repeats them by the
			// texture's wrap mode.
			if (x >= 0 && y >= 0 && x < this.w && y < this.h)
			{
				this.pixels[y * this.w + x] = color;
			}
		}

		public Color[] GetPixels() => (Color[])this.pixels.Clone();

		public void SetPixels(Color[] colors)
		{
			if (colors.Length < this.pixels.Length)
			{
				throw new ArgumentException("SetPixels called with invalid number of pixels in the array");
			}
			Array.Copy(colors, this.pixels, this.pixels.Length);
		}

		public Color32[] GetPixels32() => Array.ConvertAll(this.pixels, c => (Color32)c);

		public void SetPixels32(Color32[] colors)
		{
			this.SetPixels(Array.ConvertAll(colors, c => (Color)c));
		}

		// Pixels live in memory only, so there is nothing to upload.
		public void Apply()
		{
		}

		// Reads the size from a PNG or JPEG header; the image is not decoded, its pixels are left clear.
		internal bool EngineLoadImage(byte[] bytes)
		{
			int width = 0, height = 0;
			if (bytes.Length >= 24 && bytes[0] == 0x89 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
			{
				width = (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
				height = (bytes[20] << 24) | (bytes[21] << 16) | (bytes[22] << 8) | bytes[23];
			}
			else if (bytes.Length >= 4 && bytes[0] == 0xFF && bytes[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < bytes.Length && bytes[i] == 0xFF)
				{
					int marker = bytes[i + 1];
					int length = (bytes[i + 2] << 8) | bytes[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						height = (bytes[i + 5] << 8) | bytes[i + 6];
						width = (bytes[i + 7] << 8) | bytes[i + 8];
						break;
					}
					i += 2 + length;
				}
			}
			if (width <= 0 || height <= 0)
			{
				return false;
			}
			this.Resize(width, height);
			return true;
		}
	}

	public sealed class Sprite : Object
	{
	}
}
