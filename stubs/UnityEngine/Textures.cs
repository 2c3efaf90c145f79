// Stand-in for the Unity engine: textures that keep their pixels, render textures that stay blank, fonts.
using System.IO;
using System.IO.Compression;

namespace UnityEngine {
	public enum TextureFormat { RGB24, ARGB32 }
	public enum TextureWrapMode { Repeat, Clamp }

	/// <summary>A placeholder image: a name and a size.</summary>
	public class Texture : Object {
		public int width { get; protected set; }
		public int height { get; protected set; }
		public TextureWrapMode wrapMode;
		public Texture(string name, int width, int height) { this.name = name; this.width = width; this.height = height; }
	}

	public class Texture2D : Texture {
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : base("", width, height) {
			pixels = new Color[width * height];
		}

		public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
		internal Color GetPixel(int x, int y) { return pixels[y * width + x]; }
		public void Apply() { }

		/// <summary>Copies pixels of the active render texture, which the stand-in never draws into.</summary>
		public void ReadPixels(Rect source, int destX, int destY) {
			for (int y = 0; y < (int)source.height && destY + y < height; y++) {
				for (int x = 0; x < (int)source.width && destX + x < width; x++) SetPixel(destX + x, destY + y, new Color(0, 0, 0, 1));
			}
		}

		/// <summary>A real PNG of the pixels: 8-bit RGBA, rows top first, zlib-compressed.</summary>
		public byte[] EncodeToPNG() {
			MemoryStream raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--) {
				raw.WriteByte(0);
				for (int x = 0; x < width; x++) {
					Color c = GetPixel(x, y);
					foreach (float v in new float[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Mathf.RoundToInt(Mathf.Clamp(v, 0, 1) * 255));
				}
			}
			MemoryStream packed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);

			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			PutInt(header, 0, width);
			PutInt(header, 4, height);
			header[8] = 8; header[9] = 6;
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", packed.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void PutInt(byte[] b, int at, int v) {
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}

		static void Chunk(Stream s, string type, byte[] data) {
			byte[] body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
			data.CopyTo(body, 4);
			byte[] len = new byte[4], crc = new byte[4];
			PutInt(len, 0, data.Length);
			PutInt(crc, 0, (int)Crc(body));
			s.Write(len, 0, 4);
			s.Write(body, 0, body.Length);
			s.Write(crc, 0, 4);
		}

		static uint Crc(byte[] data) {
			uint c = 0xffffffff;
			foreach (byte b in data) {
				c ^= b;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xedb88320 ^ (c >> 1) : c >> 1;
			}
			return c ^ 0xffffffff;
		}
	}

	/// <summary>A camera renders nothing into it, so it stays blank.</summary>
	public class RenderTexture : Texture {
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth) : base("", width, height) { }
	}

	/// <summary>A placeholder font: a name only.</summary>
	public class Font : Object {
		public Font(string name) { this.name = name; }
	}
}
