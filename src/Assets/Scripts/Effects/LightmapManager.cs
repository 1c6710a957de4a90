/*
 * Records a lightmap index and scale/offset pair per LightmapTag. Setting the same tag again
 * replaces its earlier entry.
 */
using UnityEngine;
using System.Collections.Generic;

namespace tactical.effects
{
	public class LightmapManager : MonoBehaviour
	{
		Dictionary<LightmapTag, KeyValuePair<int, Vector4>> lightmapInfo = new Dictionary<LightmapTag, KeyValuePair<int, Vector4>>();

		public void SetLightmapInfo(LightmapTag tag, int lightmapIndex, Vector4 lightmapScaleOffset)
		{
			lightmapInfo[tag] = new KeyValuePair<int, Vector4>(lightmapIndex, lightmapScaleOffset);
		}
	}
}
