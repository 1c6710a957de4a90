// The menu's prefabs: the level-select button (also placed on the mission map by the MainMenu builder) and its effects.
using UnityEngine;
using UnityEngine.UI;

namespace Tactical.Player
{
	public static partial class Prefabs
	{
		static partial void RegisterMenu()
		{
			// The registered button shows the level info loaded from Levels/001SniperDesertDay.
			EngineHost.RegisterPrefab("Menu/LevelSelectButton", () => LevelButton("LevelSelectButton", null, Resources.Load<LevelInfoScriptableObject>("Levels/001SniperDesertDay")).gameObject);
			EngineHost.RegisterPrefab("Menu/LevelUnlockEffect", () => Build.Object("LevelUnlockEffect", null, typeof(ParticleSystem)));
		}

		/// <summary>A level-select button for INFO: name, thumbnail, mission-type icon, lock, direction arrows and rank stars.</summary>
		public static LevelSelectButton LevelButton(string name, Transform parent, LevelInfoScriptableObject info, params (string field, object value)[] fields)
		{
			var go = Scenes.UI(name, parent, typeof(Image), typeof(Button));
			Scenes.UI("LevelThumbnail", go.transform, typeof(Image));
			Scenes.UI("MissionTypeOverlay", go.transform, typeof(Image));
			Scenes.MmLabel("LevelNameText", go.transform);
			Scenes.UI("LockedOverlay", go.transform, typeof(Image));
			Scenes.UI("RankCleared", go.transform, typeof(Image)).SetActive(false);
			// Rank N gets N fill children, so Rank1 has one, Rank2 two and Rank3 three: six fills
			// in all, each with an Effect child that carries particles and a sound. Every fill and
			// rank starts inactive.
			for (int rank = 1; rank <= 3; rank++)
			{
				var r = Scenes.UI("Rank" + rank, go.transform, typeof(Image));
				for (int fill = 1; fill <= rank; fill++)
				{
					var f = Scenes.UI("RankFill" + fill, r.transform, typeof(Image));
					Build.Object("Effect", f.transform, typeof(ParticleSystem), typeof(AudioSource));
					f.SetActive(false);
				}
				r.SetActive(false);
			}
			// The four arrows are created here as children of the button. The unlock effect and
			// the tech-point projectile are registered prefabs loaded when the button is built.
			var b = Build.Add<LevelSelectButton>(go, ("levelInfoScriptableObject", info),
				("arrowRight", Scenes.UI("ArrowRight", go.transform, typeof(Image))), ("arrowLeft", Scenes.UI("ArrowLeft", go.transform, typeof(Image))),
				("arrowUp", Scenes.UI("ArrowUp", go.transform, typeof(Image))), ("arrowDown", Scenes.UI("ArrowDown", go.transform, typeof(Image))),
				("unlockEffect", Resources.Load<GameObject>("Menu/LevelUnlockEffect")), ("techpointProjectile", Resources.Load<GameObject>("Effects/TechpointProjectile")));
			// The caller's extra fields are written after the fields set above, so a field named
			// in both ends with the caller's value.
			foreach (var (field, value) in fields)
				Build.Set(b, field, value);
			// The click handler is added last, after every field is set.
			go.GetComponent<Button>().onClick.AddListener(b.ButtonClicked);
			return b;
		}
	}
}
