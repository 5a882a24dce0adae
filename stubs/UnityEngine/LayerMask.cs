// Stand-in for UnityEngine.LayerMask (Unity engine): a layer bit mask; layers not built in are numbered from 8 as first named.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly List<string> _names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		public int value;

		public static int NameToLayer(string layerName)
		{
			int layer = _names.IndexOf(layerName);
			if (layer >= 0 || string.IsNullOrEmpty(layerName))
				return layer;
			if (_names.Count >= 32)
				return -1;
			_names.Add(layerName);
			return _names.Count - 1;
		}
	}
}
