// The sniper mission's prefabs: the rifle the weapon data names (Rifles/SniperRifle, its scope Rifles/SniperScope), the bullet,
// enemy projectile, hit and impact effects, sound sources and the named sounds, objective popups and the summary's objective row.
using tactical.menu;
using tactical.misc;
using tactical.objectivesystem;
using tactical.objects.weapons;
using tactical.utility;
using UnityEngine;
using UnityEngine.UI;

namespace Tactical.Player
{
	public static partial class Prefabs
	{
		// the names the code plays through SoundManager (and the weapon data's shot sound); each a clip under Resources/Sounds
		static readonly string[] SoundNames = ("achievement assault_rifle back_button bailout bullet_cam_air bullet_cam_start bullet_impact_close_to_player " +
			"bullets_flying_past bullets_flying_past_multiple button_click casing chapter_change_slide chest_select com_fail com_start com_takehimout " +
			"com_takeoutvehicle com_win enter_store_screen enter_war_effort enter_weapon_screen fcosueb_checkyourfire gatling_gun_run gatling_gun_start " +
			"gatling_gun_stop helicopter_fire level_up missile_crash missile_explosion_combined missile_explosion_distant missile_target_beep " +
			"missile_target_lock new_wave night_vision_activated objective_failed objective_success player_assault player_bullet_impact_on_body_in_uniform " +
			"player_bullet_impact_on_dirt player_bullet_impact_on_head_in_helmet player_bullet_impact_on_metal player_bullet_impact_on_metall_object " +
			"player_lowers_rifle player_raises_rifle_to_look_through_scope player_rifle_shooting_w_empty_clip player_rifle_tier_four_changing_mag " +
			"player_scope_zooming reward_gained secret shopping_cash sniper_rifle sniper_rifle_reload sniper_shot soldier_killed start_level tank_shooting " +
			"tech_click upgrade_tech upgrade_tech_max").Split(' ');

		/// <summary>
		/// Registers each sound name as a one-second clip asset under Sounds/, so any code path or
		/// weapon data that names one of these sounds finds a clip. The lambda captures clipName,
		/// so each factory gives its clip its own name.
		/// </summary>
		static partial void RegisterMission()
		{
			foreach (var name in SoundNames)
			{
				var clipName = name;
				EngineHost.RegisterAsset("Sounds/" + clipName, () => new AudioClip { name = clipName, length = 1f });
			}
			EngineHost.RegisterPrefab("Rifles/SniperRifle", BuildSniperRifle);
			EngineHost.RegisterPrefab("Rifles/SniperScope", BuildScope);
			// The plain bullet carries the SniperRifleBullet component; the follow bullet is only
			// a trail.
			EngineHost.RegisterPrefab("SniperRifleBullet", () => Build.Object("SniperRifleBullet", null, typeof(SniperRifleBullet)));
			EngineHost.RegisterPrefab("SniperRifleFollowBullet", () => Build.Object("SniperRifleFollowBullet", null, typeof(TrailRenderer)));
			EngineHost.RegisterPrefab("Objects/Weapons/EnemyProjectile", () => Build.Object("EnemyProjectile", null, typeof(Rigidbody), typeof(KillMe)));
			// The one-shot sound source carries KillMe, while the looped source has no such
			// component and stays until something else removes it.
			EngineHost.RegisterPrefab("Prefabs/SoundSource", () => Build.Object("SoundSource", null, typeof(AudioSource), typeof(KillMe)));
			EngineHost.RegisterPrefab("Prefabs/SoundSourceLooped", () => Build.Object("SoundSourceLooped", null, typeof(AudioSource)));
			foreach (var effect in new[] { "Effects/PlayerHitEffect", "Effects/BulletHitParticleContainer", "Effects/BulletHitMetal", "Effects/BloodHit" })
			{
				var path = effect;
				// Substring(8) drops the "Effects/" prefix, which is eight characters, so
				// "Effects/BloodHit" becomes "BloodHit". All four paths in the list start with
				// that prefix.
				EngineHost.RegisterPrefab(path, () => Build.Object(path.Substring(8), null, typeof(ParticleSystem)));
			}
			// The popup is a Text with a scrolling text component and the objective popup logic on
			// one object.
			EngineHost.RegisterPrefab("Objectives/NewObjectivePopup", () => Build.Object("NewObjectivePopup", null, typeof(RectTransform), typeof(Text), typeof(ScrollText), typeof(ObjectivePopup)));
			EngineHost.RegisterPrefab("Objectives/NewObjectiveText", () =>
			{
				// The objective text row puts its Background image in a child, beneath the text
				// object itself.
				var go = Build.Object("NewObjectiveText", null, typeof(RectTransform), typeof(Text), typeof(ObjectiveText));
				Build.Object("Background", go.transform, typeof(RectTransform), typeof(Image));
				return go;
			});
			EngineHost.RegisterPrefab("Menu/MissionSummaryObjectiveRow", () =>
			{
				// The summary row holds a Check image and a Label text as named children.
				var row = Build.Object("MissionSummaryObjectiveRow", null, typeof(RectTransform));
				Build.Object("Check", row.transform, typeof(RectTransform), typeof(Image));
				Build.Object("Label", row.transform, typeof(RectTransform), typeof(Text));
				return row;
			});
			EngineHost.RegisterPrefab("Menu/SummaryRank", () => Build.Object("SummaryRank", null, typeof(RectTransform), typeof(Image)));
			EngineHost.RegisterPrefab("Menu/SummaryDefeat", () => Build.Object("SummaryDefeat", null, typeof(RectTransform), typeof(Image)));
			EngineHost.RegisterPrefab("Effects/SummaryFullRank", () => Build.Object("SummaryFullRank", null, typeof(ParticleSystem)));
		}

		// the in-mission rifle: SniperRifle on the root, the rifle mesh "Rifle" with the animator whose states the rifle waits on
		public static GameObject BuildSniperRifle()
		{
			var go = new GameObject("SniperRifle");
			var mesh = Build.Object("Rifle", go.transform, typeof(Animator));
			// Five states, four of them given 0.3. Two transitions have a null source and fire on
			// the WeaponUp and ReloadDown bools. ReloadDown moves to ReloadUp on the ReloadUp
			// bool, ReloadUp returns to Idle with no condition, and AimDown returns to Idle on the
			// Idle bool.
			mesh.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController()
				.State("Idle").State("AimUp", 0.3f).State("AimDown", 0.3f).State("ReloadDown", 0.3f).State("ReloadUp", 0.3f)
				.Transition(null, "AimUp", a => a.GetBool("WeaponUp"))
				.Transition(null, "ReloadDown", a => a.GetBool("ReloadDown"))
				.Transition("ReloadUp", "Idle", null)
				.Transition("ReloadDown", "ReloadUp", a => a.GetBool("ReloadUp"))
				.Transition("AimDown", "Idle", a => a.GetBool("Idle"));
			// The visible mesh sits two levels under the animated Rifle object, inside
			// MeshContainer.
			Build.Object("Mesh", Build.Object("MeshContainer", mesh.transform).transform, typeof(MeshRenderer));
			Build.Object("ArmsContainer", mesh.transform);
			// rifleMeshObject is the animated Rifle child. soundFx names "sniper_rifle", one of
			// the clips registered from SoundNames above.
			var rifle = Scenes.Serialized(Build.Add<SniperRifle>(go, ("rifleMeshObject", mesh)));
			Build.Set(rifle, "soundFx", "sniper_rifle");
			return go;
		}

		static GameObject BuildScope()
		{
			// The scope is a UI object; its hitcross image has its own Animator, apart from the
			// rifle's animator.
			var go = new GameObject("SniperScope", typeof(RectTransform));
			Build.Object("OuterVingette", go.transform, typeof(RectTransform), typeof(Image));
			Build.Object("hitcross", go.transform, typeof(RectTransform), typeof(Image), typeof(Animator));
			return go;
		}
	}
}
