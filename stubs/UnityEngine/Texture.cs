// Stand-in for Unity's engine: Texture, Texture2D and Font, images and fonts that are never drawn.
namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
		public Texture2D()
		{
		}

		public Texture2D(int width, int height)
		{
		}

		// The image's bytes are taken as they come: nothing is drawn.
		public bool LoadImage(byte[] data)
		{
			return data != null && data.Length > 0;
		}
	}

	public sealed class Font : Object
	{
	}
}
