// Stands in for the Unity engine: UnityEngine.Texture2D, a picture held as pixels in memory.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		Color[] m_Pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		/// <summary>
		/// This stub ignores the mipmap argument and keeps a single level of pixels, whereas Unity
		/// builds a mip chain when the argument is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = Math.Max(0, width);
			m_Height = Math.Max(0, height);
			this.format = format;
			m_Pixels = new Color[m_Width * m_Height];
		}

		public TextureFormat format { get; private set; }

		/// <summary>
		/// This stub always clamps out-of-range coordinates to the edge, whereas Unity clamps or
		/// repeats them depending on the texture's wrap mode, so a repeating texture would return a
		/// different pixel here; a texture with zero width or height gives Color.clear.
		/// </summary>
		public Color GetPixel(int x, int y)
		{
			if (m_Width == 0 || m_Height == 0) return Color.clear;
			x = Mathf.Clamp(x, 0, m_Width - 1);
			y = Mathf.Clamp(y, 0, m_Height - 1);
			return m_Pixels[y * m_Width + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
			m_Pixels[y * m_Width + x] = color;
		}

		public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					block[j * blockWidth + i] = GetPixel(x + i, y + j);
			return block;
		}

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != m_Pixels.Length) throw new ArgumentException("Texture2D.SetPixels: array size does not match the texture");
			Array.Copy(colors, m_Pixels, colors.Length);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					SetPixel(x + i, y + j, colors[j * blockWidth + i]);
		}

		public Color32[] GetPixels32()
		{
			Color32[] result = new Color32[m_Pixels.Length];
			for (int i = 0; i < m_Pixels.Length; i++) result[i] = m_Pixels[i];
			return result;
		}

		public void SetPixels32(Color32[] colors)
		{
			if (colors == null || colors.Length != m_Pixels.Length) throw new ArgumentException("Texture2D.SetPixels32: array size does not match the texture");
			for (int i = 0; i < colors.Length; i++) m_Pixels[i] = colors[i];
		}

		/// <summary>
		/// Unity uploads the pixels to the graphics card here; this stub draws nothing, so Apply
		/// and its overloads ignore their arguments and do nothing.
		/// </summary>
		public void Apply() { }

		public void Apply(bool updateMipmaps) { }

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		public bool Resize(int width, int height)
		{
			m_Width = width;
			m_Height = height;
			m_Pixels = new Color[width * height];
			return true;
		}

		/// <summary>Puts the textures side by side in rows (tallest first) in this one, up to maxSize; their places as fractions of the atlas.</summary>
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
		{
			return PackTextures(textures, padding, maximumAtlasSize);
		}

		public Rect[] PackTextures(Texture2D[] textures, int padding)
		{
			return PackTextures(textures, padding, 2048);
		}

		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
		{
			int n = textures.Length;
			int[] order = new int[n];
			for (int i = 0; i < n; i++) order[i] = i;
			Array.Sort(order, (a, b) => textures[b].height.CompareTo(textures[a].height));
			int atlasWidth = 1;
			foreach (Texture2D t in textures) atlasWidth = Math.Max(atlasWidth, t.width + padding);
			int total = 0;
			foreach (Texture2D t in textures) total += (t.width + padding) * (t.height + padding);
			atlasWidth = Math.Min(maximumAtlasSize, Math.Max(atlasWidth, Mathf.NextPowerOfTwo((int)Math.Ceiling(Math.Sqrt(total)))));
			int[] px = new int[n], py = new int[n];
			int x = 0, y = 0, rowHeight = 0;
			foreach (int i in order)
			{
				Texture2D t = textures[i];
				if (x > 0 && x + t.width > atlasWidth)
				{
					x = 0;
					y += rowHeight + padding;
					rowHeight = 0;
				}
				px[i] = x;
				py[i] = y;
				x += t.width + padding;
				rowHeight = Math.Max(rowHeight, t.height);
			}
			int atlasHeight = Math.Min(maximumAtlasSize, Mathf.NextPowerOfTwo(Math.Max(1, y + rowHeight)));
			Resize(atlasWidth, atlasHeight);
			Rect[] rects = new Rect[n];
			for (int i = 0; i < n; i++)
			{
				Texture2D t = textures[i];
				SetPixels(px[i], py[i], Math.Min(t.width, atlasWidth - px[i]), Math.Min(t.height, Math.Max(0, atlasHeight - py[i])), t.GetPixels(0, 0, Math.Min(t.width, atlasWidth - px[i]), Math.Min(t.height, Math.Max(0, atlasHeight - py[i]))));
				rects[i] = new Rect((float)px[i] / atlasWidth, (float)py[i] / atlasHeight, (float)t.width / atlasWidth, (float)t.height / atlasHeight);
			}
			return rects;
		}

		internal override Object CloneAsset()
		{
			Texture2D copy = (Texture2D)base.CloneAsset();
			copy.m_Pixels = (Color[])m_Pixels.Clone();
			return copy;
		}
	}
}
