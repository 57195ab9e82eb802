// Stand-in for Unity's engine: LayerMask, layer names and masks.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		// Unity's built-in layers; the project's own layer names get the free user layers (8..31) as first asked.
		static readonly Dictionary<string, int> layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
		};
		static int nextUserLayer = 8;

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (layers)
			{
				int layer;
				if (layers.TryGetValue(layerName, out layer)) return layer;
				if (nextUserLayer > 31) return -1;
				layers[layerName] = nextUserLayer;
				return nextUserLayer++;
			}
		}
	}
}
