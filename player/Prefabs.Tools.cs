// The level-building tools' prefabs (LevelTools scene): two road tiles that chain at their anchor, a cable line, a surface marker.
using UnityEngine;

namespace Tactical.Player
{
	public static partial class Prefabs
	{
		static partial void RegisterTools()
		{
			RoadTile("LevelTools/RoadTileA", new Vector3(0f, 0f, 10f));
			RoadTile("LevelTools/RoadTileB", new Vector3(0f, 0f, 20f));
			EngineHost.RegisterPrefab("LevelTools/Cable", () => Build.Object("Cable", null, typeof(LineRenderer)));
			EngineHost.RegisterPrefab("LevelTools/NormalMarker", () => Build.Object("NormalMarker", null, typeof(MeshFilter), typeof(MeshRenderer)));
		}

		static void RoadTile(string path, Vector3 anchor) => EngineHost.RegisterPrefab(path, () =>
		{
			var go = Build.Object(path.Substring(path.LastIndexOf('/') + 1), null, typeof(MeshFilter), typeof(MeshRenderer));
			go.tag = "LevelTileMain";
			Build.Object("Anchor", go.transform).tag = "LevelTileAnchor";
			go.transform.Find("Anchor").localPosition = anchor;
			return go;
		});
	}
}
