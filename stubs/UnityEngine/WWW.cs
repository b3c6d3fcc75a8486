// Stands in for the Unity engine: UnityEngine.WWW. Local files (file://) are read at once; there is no network: other addresses end with an error.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWW : YieldInstruction, IDisposable
	{
		byte[] m_Bytes = new byte[0];
		Texture2D m_Texture;

		public WWW(string url)
		{
			this.url = url;
			if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string path = url.Substring(7);
				if (File.Exists(path)) m_Bytes = File.ReadAllBytes(path);
				else error = "Couldn't open file " + path;
			}
			else error = "Cannot connect to destination host";
		}

		public string url { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }
		public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }

		/// <summary>A texture of the picture's size (read from a PNG header; its pixels are not decoded); 8x8 when the data is no PNG.</summary>
		public Texture2D texture
		{
			get
			{
				if (m_Texture == null)
				{
					int w = 8, h = 8;
					byte[] b = m_Bytes;
					if (b.Length >= 24 && b[0] == 0x89 && b[1] == (byte)'P' && b[2] == (byte)'N' && b[3] == (byte)'G'
						&& b[12] == (byte)'I' && b[13] == (byte)'H' && b[14] == (byte)'D' && b[15] == (byte)'R')
					{
						w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
						h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
					}
					m_Texture = new Texture2D(w, h);
				}
				return m_Texture;
			}
		}

		public void Dispose() { }
	}
}
