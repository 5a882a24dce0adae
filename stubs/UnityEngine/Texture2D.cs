// Stand-in for UnityEngine.Texture2D (Unity engine): a real pixel buffer; nothing is uploaded or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		Color[] _pixels;
		int _width;
		int _height;

		public TextureFormat format;

		Texture2D() : this(1, 1, TextureFormat.RGBA32, false)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.format = format;
			Resize(width, height);
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap)
		{
		}

		public override int width { get { return _width; } }
		public override int height { get { return _height; } }

		void Resize(int w, int h)
		{
			_width = w;
			_height = h;
			_pixels = new Color[w * h];
		}

		public Color[] GetPixels() { return (Color[])_pixels.Clone(); }

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			CheckBlock(x, y, blockWidth, blockHeight);
			Color[] block = new Color[blockWidth * blockHeight];
			for (int row = 0; row < blockHeight; row++)
				System.Array.Copy(_pixels, (y + row) * _width + x, block, row * blockWidth, blockWidth);
			return block;
		}

		public void SetPixels(Color[] colors)
		{
			SetPixels(0, 0, _width, _height, colors);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			CheckBlock(x, y, blockWidth, blockHeight);
			if (colors.Length < blockWidth * blockHeight)
				throw new System.ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the texture.");
			for (int row = 0; row < blockHeight; row++)
				System.Array.Copy(colors, row * blockWidth, _pixels, (y + row) * _width + x, blockWidth);
		}

		void CheckBlock(int x, int y, int blockWidth, int blockHeight)
		{
			if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > _width || y + blockHeight > _height)
				throw new System.ArgumentException("Texture rectangle is out of bounds.");
		}

		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
		}

		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
		{
			float scale = 1f;
			int size = 1;
			RectInt[] places;
			while ((places = Place(textures, padding, size, scale)) == null)
			{
				if (size < maximumAtlasSize)
					size *= 2;
				else
					scale *= 0.5f;
			}
			int w = 1;
			int h = 1;
			foreach (RectInt p in places)
			{
				while (w < p.x + p.w) w *= 2;
				while (h < p.y + p.h) h *= 2;
			}
			Resize(w, h);
			Rect[] uvs = new Rect[textures.Length];
			for (int i = 0; i < textures.Length; i++)
			{
				RectInt p = places[i];
				Texture2D t = textures[i];
				for (int y = 0; y < p.h; y++)
					for (int x = 0; x < p.w; x++)
						_pixels[(p.y + y) * w + p.x + x] = t._pixels[(y * t._height / p.h) * t._width + x * t._width / p.w];
				uvs[i] = new Rect((float)p.x / w, (float)p.y / h, (float)p.w / w, (float)p.h / h);
			}
			return uvs;
		}

		struct RectInt
		{
			public int x, y, w, h;
		}

		static RectInt[] Place(Texture2D[] textures, int padding, int size, float scale)
		{
			RectInt[] places = new RectInt[textures.Length];
			List<int> order = new List<int>();
			for (int i = 0; i < textures.Length; i++)
				order.Add(i);
			order.Sort((a, b) => textures[b]._height != textures[a]._height ? textures[b]._height.CompareTo(textures[a]._height) : a.CompareTo(b));
			int x = 0;
			int y = 0;
			int rowHeight = 0;
			foreach (int i in order)
			{
				int w = Mathf.Max(1, (int)(textures[i]._width * scale));
				int h = Mathf.Max(1, (int)(textures[i]._height * scale));
				if (x + w > size)
				{
					x = 0;
					y += rowHeight + padding;
					rowHeight = 0;
				}
				if (x + w > size || y + h > size)
					return null;
				places[i] = new RectInt { x = x, y = y, w = w, h = h };
				x += w + padding;
				rowHeight = Mathf.Max(rowHeight, h);
			}
			return places;
		}
	}
}
