// Stand-in for UnityEngine.Texture2D (Unity engine): a real pixel buffer; nothing is uploaded, drawn or packed into an atlas.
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

		public int width { get { return _width; } }
		public int height { get { return _height; } }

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
			return new Rect[textures.Length];
		}
	}
}
