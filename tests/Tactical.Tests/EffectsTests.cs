/*
 * Checks camera effects, camera and menu shakes, animated props, pooled and timed objects, and the
 * boot-to-menu flow. It loads scenes, spawns effect prefabs from Resources and polls for their
 * results over frames and waits. Objects are found by hierarchy path or by the "(Clone)" suffix
 * that Instantiate gives its copies.
 */
using tactical.camera;
using tactical.effects;
using tactical.gamemode;
using tactical.misc;
using tactical.scene;
using tactical.sound;
using tactical.utility;
using Tactical.Player;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

namespace Tactical.Tests
{
	public class EffectsTests : GameTest
	{
		const string Corner = "Level/_SniperHUD/HUDCanvas/SniperHUDOverlay/RightCornerControls/";

		[Fact]
		public void NightVisionTogglesInScopeAndSwitchesOffLeavingIt()
		{
			Load(Scenes.NightLevel, 30);
			var camera = Camera.main;
			// Motion blur is checked as the sign of night vision: off before the scope, on after
			// the night vision tap, and off again after leaving the scope.
			var blur = camera.GetComponent<MotionBlur>();
			var body = GameObject.Find("Level/Enemies/EnemySoldier1/Body").GetComponent<Renderer>();
			Assert.False(blur.enabled);
			Run("tap " + Corner + "AimPanel Container/Aim Panel/StartAimButton");
			Wait(1.5f);
			Run("tap " + Corner + "NightVisionButton");
			Assert.True(blur.enabled && camera.GetComponent<GeneralFullscreenEffect>().enabled && camera.GetComponent<BloomOptimized>().enabled);
			// Night vision swaps the soldier body's shared material to ThermalWarm, and leaving
			// the scope brings back Body.
			Assert.Equal("ThermalWarm", body.sharedMaterial.name);
			Run("tap " + Corner + "StopAimButton");
			Wait(1.5f);
			Assert.False(blur.enabled);
			Assert.Equal("Body", body.sharedMaterial.name);

			// the scene's lookups: HUD canvas camera, depth texture
			Assert.Same(GameObject.Find("HudCamera").GetComponent<Camera>(), GameObject.Find("Level/_SniperHUD/HUDCanvas").GetComponent<Canvas>().worldCamera);
			Assert.Equal(DepthTextureMode.Depth, camera.depthTextureMode);
		}

		[Fact]
		public void BloomSetInTheOptionsTurnsOnTheDayLevelsBloom()
		{
			Load(Scenes.MainMenu, 30);
			Run("tap Canvas/StartMenu/PlayButton");
			Run("tap Canvas/MissionMenu/OptionsButton");
			// The bloom option turned on here must still apply after the day level loads.
			Run("toggle Canvas/optionsMenu/BloomToggle on");
			Run("tap Canvas/optionsMenu/OkButton");
			Load("001SniperDesertDay", 10);
			Assert.True(Camera.main.GetComponent<BloomOptimized>().enabled);
		}

		[Fact]
		public void ExplosionsShakeTheCameraByDistanceAndMenuShakesTheOpenMenu()
		{
			Load(Scenes.PropsLevel, 10);
			var camera = Camera.main.transform;
			Vector3 rest = camera.position, rifle = SniperSceneParameters.Instance.RifleTransform.position;
			var shake = Resources.Load("Effects/ExplosionShake");
			// A shake 60 units ahead of the rifle leaves the camera still, and one 10 units ahead
			// moves it. After 3 s the camera must be back at exactly its rest position.
			Object.Instantiate(shake, rifle + new Vector3(0f, 0f, 60f), Quaternion.identity);
			Frames(10);
			Assert.Equal(rest, camera.position);
			Object.Instantiate(shake, rifle + new Vector3(0f, 0f, 10f), Quaternion.identity);
			Frames(10);
			Assert.NotEqual(rest, camera.position);
			Wait(3f);
			Assert.Equal(rest, camera.position);
			// the artillery fires within 20-30 s: its shell and camera shake object appear
			bool fired = false;
			// Polls at most 31 × 30 = 930 frames and stops as soon as an ExplosionShake clone
			// exists.
			for (int i = 0; i < 31 * 30 && !fired; i++)
			{
				Frames(1);
				fired = GameObject.Find("ExplosionShake(Clone)") != null;
			}
			Assert.True(fired);

			Load(Scenes.MainMenu, 10);
			var menu = Object.FindObjectOfType<MenuManager>().CurrentMenu.transform;
			Vector3 at = menu.localPosition;
			// Sets the shaker's testShake field by name to start a shake. The open menu must move
			// and then settle back within 3 s.
			Build.Set(Object.FindObjectOfType<MenuCameraShake>(), "testShake", true);
			Frames(10);
			Assert.NotEqual(at, menu.localPosition);
			Wait(3f);
			Assert.Equal(at, menu.localPosition);
		}

		[Fact]
		public void PropsTurnFlyFaceTheCameraAndRotorsRunDown()
		{
			Load(Scenes.PropsLevel, 2);
			var blades = GameObject.Find("Props/WindTurbine/Blades").transform;
			var rotor = GameObject.Find("Props/HelicopterWreck/MainRotor").GetComponent<RotateObject>();
			var sign = GameObject.Find("Props/SignCanvas").transform;
			var rope = GameObject.Find("Props/BungeeBridge/Rope").GetComponent<LineRenderer>();
			var rifle = GameObject.Find("Props/Sentry/Rifle").transform;
			Assert.True(GameObject.Find("Props/Bird"));
			Quaternion turned = blades.rotation;
			Wait(1f);
			// After 1 s the sentry's rifle must point within 0.1° of its aim point, and the
			// turbine blades must have turned 40–50°.
			Assert.InRange(Vector3.Angle(rifle.forward, GameObject.Find("Props/Sentry/AimPoint").transform.position - rifle.position), 0f, 0.1f);
			Assert.InRange(Quaternion.Angle(turned, blades.rotation), 40f, 50f);
			Vector3 toCamera = Camera.main.transform.position - sign.position;
			Assert.InRange(Vector3.Angle(sign.forward, toCamera), 0f, 0.1f);
			// The sign's scale is its distance to the camera divided by 40, compared to 3
			// decimals; for example, 80 units away gives 2.
			Assert.Equal(toCamera.magnitude / 40f, sign.localScale.x, 3);
			Assert.Equal(GameObject.Find("Props/BungeeBridge/Jumper").transform.position, rope.GetPosition(1));
			Run("tap " + Corner + "AimPanel Container/Aim Panel/StartAimButton");
			Wait(1.5f);
			Assert.False(rope.gameObject.activeSelf);
			// The wreck's rotor starts at 720 and has run down to 0 after 10 s, with its blur
			// object gone.
			Assert.Equal(720f, rotor.RotationSpeed);
			Wait(10f);
			Assert.Equal(0f, rotor.RotationSpeed);
			Assert.False(GameObject.Find("Props/HelicopterWreck/RotorBlur"));
			// Find returns null, and Assert.False on a GameObject uses Unity's bool conversion.
			Assert.False(GameObject.Find("Props/Bird"));

			// back in the menu after a level's first star, its button's rank-up sends a tech point flying to the tech tree button
			MenuManager.lastSceneName = "001SniperDesertDay";
			// Sets progress for the last scene so the menu plays that level button's rank-up. It
			// is reset to 0 below.
			GamePlayerStats.SetProgressForScene(MenuManager.lastSceneName, 1 << 16);
			Load(Scenes.MainMenu, 2);
			Run("tap Canvas/StartMenu/PlayButton");
			techpointProjectileMover point = null;
			// The loop header calls Frames(1) on each step, so this waits up to 150 frames for the
			// projectile to appear. The next loop waits up to 150 more for it to be destroyed.
			for (int i = 0; i < 150 && !point; i++, Frames(1))
				point = Object.FindObjectOfType<techpointProjectileMover>();
			for (int i = 0; i < 150 && point; i++)
				Frames(1);
			// Reset before the asserts, so a failing check cannot leave this progress and scene
			// name behind.
			GamePlayerStats.SetProgressForScene(MenuManager.lastSceneName, 0);
			MenuManager.lastSceneName = "";
			Assert.Same(GameObject.FindWithTag("jas"), point.projectileTarget);
			// A destroyed projectile converts to false, so this shows it reached its target and
			// was removed.
			Assert.False(point);
			Assert.NotNull(GameObject.Find("TechpointHit(Clone)"));
			Wait(1f);
			Assert.Null(GameObject.Find("TechpointHit(Clone)"));
		}

		[Fact]
		public void PooledAndTimedObjectsReturnOrDieOnTime()
		{
			Load(Scenes.PropsLevel, 2);
			// a positional sound comes from the sound pool and goes back when its clip (1 s) has played
			var sound = SoundManager.instance.PlaySound("sniper_shot", 1f, Vector3.zero).gameObject;
			Frames(2);
			Assert.True(sound.activeSelf);
			Wait(1.2f);
			Assert.False(sound.activeSelf);
			// The sound's object must be inactive and back in the first GameObjectPool on the
			// SoundManager.
			Assert.Contains(sound, SoundManager.instance.GetComponents<GameObjectPool>()[0].objectPool);

			var camera = Camera.main.transform;
			var shell = Object.Instantiate(Resources.Load("Effects/ShellImpact"), camera.position + camera.forward * 30f, Quaternion.identity);
			var behind = (GameObject)Object.Instantiate(Resources.Load("Effects/Smoke"), camera.position - camera.forward * 30f, Quaternion.identity);
			Wait(1f);
			// Two KillMeOutOfSight objects exist at 1 s. The one ahead is gone by 3.5 s, the one
			// behind by 6.5 s, and after that exactly one KillMeOutOfSight is left.
			Assert.Equal(2, Object.FindObjectsOfType<KillMeOutOfSight>().Length);
			Wait(2.5f);
			Assert.False(shell);
			Wait(3f);
			Assert.False(behind);
			Assert.Single(Object.FindObjectsOfType<KillMeOutOfSight>());

			// a shot's impact effect, from the shared pool, plays where the bullet hit: soldier 1, ahead of the start view
			Run("tap " + Corner + "AimPanel Container/Aim Panel/StartAimButton");
			Wait(1.5f);
			var soldier = GameObject.Find("Level/Enemies/EnemySoldier1").transform.position;
			Run("tap " + Corner + "FirebuttonContainer/FireButton");
			Wait(1f);
			var blood = GameObject.Find("BloodHit(Clone)");
			Assert.True(blood.GetComponentInChildren<ParticleSystem>().isPlaying);
			// The impact clone must be playing its particles within 2 units of the soldier's
			// position, taken before the shot.
			Assert.InRange(Vector3.Distance(blood.transform.position, soldier), 0f, 2f);
		}

		[Fact]
		public void MenuShowsVersionAndLastLevelItsSoldierStaysAcrossLoadsAndPopupsTypeTheirText()
		{
			PlayerPrefs.SetString("LastSniperScene", Scenes.NightLevel);
			PlayerPrefs.SetInt("SelectedRegion", 0);
			Load(Scenes.Boot);
			// Waits up to 20 s, in half-second steps, for the boot scene to hand over to the main
			// menu.
			for (int i = 0; i < 40 && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != Scenes.MainMenu; i++)
				Wait(0.5f);
			// The texts command lists visible texts as "path: text", and one entry must be the
			// version label.
			Assert.Contains("Canvas/AppVersionText: v" + Application.version, Run("texts"));
			Assert.Equal(Scenes.NightLevel, GetLevelNameForAnalytics.lastScene);
			Assert.True(FullscreenFader.IsFadedOut);

			Load(Scenes.PropsLevel, 2);
			// the boot scene's menu soldier and backdrop, kept by their own scripts
			Assert.NotNull(GameObject.Find("MenuSoldier"));
			Assert.NotNull(GameObject.Find("MenuBackdrop"));
			// the objective popup types its text a letter at a time
			const string description = "Eliminate the enemy soldiers";
			Text popup = null;
			// Polls up to 300 frames for the objective popup clone to exist with some text in it.
			for (int i = 0; i < 300 && (popup == null || popup.text.Length == 0); i++)
			{
				Frames(1);
				popup = GameObject.Find("NewObjectivePopup(Clone)")?.GetComponent<Text>();
			}
			Frames(10);
			Assert.StartsWith(popup.text, description);
			Assert.InRange(popup.text.Length, 5, 10);
			Wait(2f);
			Assert.Equal(description, popup.text);
			// Clears the last scene name that the boot flow recorded.
			GetLevelNameForAnalytics.lastScene = string.Empty;
		}
	}
}
