// Stand-in for Unity's engine: Texture, Texture2D and Font, images and fonts that are never drawn.
namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public sealed class Font : Object
	{
	}
}
