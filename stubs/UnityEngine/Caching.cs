// Stand-in for Unity's engine: Caching, the asset bundle cache; always ready.
namespace UnityEngine
{
	public static class Caching
	{
		public static bool ready { get { return true; } }
	}
}
