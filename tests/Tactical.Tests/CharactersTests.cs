/*
 * Drives the two character scenes through the game harness and checks how soldiers, sentries, the
 * sniper, the dodger, the old squad, civilians and deer behave, by polling component state between
 * waits and frames. The constructor pins enemy health and the random seed. Dispose puts those
 * back, together with the achievement and daily counters that the kill tests raise. Every shooting
 * test goes through ScopeIn, then AimAt, then Fire, so the scope is up before the fire button is
 * tapped. Characters are reached by hierarchy path under Level/Characters.
 */
using System.Collections.Generic;
using System.Linq;
using tactical.characters;
using tactical.characters.civilian;
using tactical.characters.dodger;
using tactical.characters.sniper;
using tactical.characters.soldier;
using tactical.characters.soldier2;
using tactical.eventsystem;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.misc;
using Tactical.Player;
using UnityEngine;
using Xunit;

namespace Tactical.Tests
{
	public class CharactersTests : GameTest
	{
		const string Controls = "Level/_SniperHUD/HUDCanvas/SniperHUDOverlay/RightCornerControls/";
		/// <summary>
		/// Field initializers run before the constructor body, so these capture the values from
		/// before the test changes them. ToList copies the two counter lists, so Dispose can refill
		/// the same list objects.
		/// </summary>
		readonly int enemyHealth = GamePlayerStats.EnemyHealthThisLevel;
		readonly List<int> achievements = GamePlayerStats.AchivementValueList.ToList(), dailies = GamePlayerStats.DailyValueList.ToList();
		/// <summary>
		/// Saved so that Dispose can put the global random sequence back after the seeded run.
		/// </summary>
		readonly Random.State dice = Random.state;

		// the level data's enemy health, as the level select sets it, and a fixed random sequence
		public CharactersTests()
		{
			// The combat test's enemy check, Health < 2f, is measured against this value.
			GamePlayerStats.EnemyHealthThisLevel = 2;
			// A fixed seed makes the random draws repeat from run to run, so the fixed waits below
			// see the same outcomes.
			Random.InitState(13);
		}

		public override void Dispose()
		{
			// The lists are cleared and refilled rather than replaced, so code holding the same
			// list objects sees the restored contents.
			GamePlayerStats.EnemyHealthThisLevel = enemyHealth;
			Random.state = dice;
			GamePlayerStats.AchivementValueList.Clear();
			GamePlayerStats.AchivementValueList.AddRange(achievements);
			GamePlayerStats.DailyValueList.Clear();
			GamePlayerStats.DailyValueList.AddRange(dailies);
			base.Dispose();
		}

		/// <summary>
		/// GameObject.Find returns null for a missing or inactive object, so GetComponent then
		/// throws and fails the test at the lookup.
		/// </summary>
		static T Get<T>(string name) where T : Component => GameObject.Find("Level/Characters/" + name).GetComponent<T>();
		static Soldier2Controller Soldier(string name) => Get<Soldier2Controller>(name);
		/// <summary>
		/// Reads one achievement counter by casting the enum to its list index.
		/// </summary>
		static int Achievement(eAchivementType type) => GamePlayerStats.AchivementValueList[(int)type];

		/// <summary>
		/// Loads the level and lets it settle for 1.5 s. It then taps the aim button and gives the
		/// scope 0.5 s to come up, so that a later Fire shoots from the scope.
		/// </summary>
		static void ScopeIn(string level)
		{
			Load(level);
			Wait(1.5f);
			Run("tap " + Controls + "AimPanel Container/Aim Panel/StartAimButton");
			Wait(0.5f);
		}

		/// <summary>
		/// Callers lengthen the wait so a death and its ragdoll can play out (3 s), or shorten it
		/// to catch a reaction right after the shot (0.1 s).
		/// </summary>
		static void Fire(float wait = 1.5f)
		{
			Run("tap " + Controls + "FirebuttonContainer/FireButton");
			Wait(wait);
		}

		[Fact]
		public void FriendliesAndEnemyPatrolTakeCoverAndShootEachOther()
		{
			Load(Scenes.CharactersNight);
			var friend = Soldier("Friendlies/FriendlySoldier1");
			var enemy = Soldier("EnemyPatrol/EnemyRifleman1");
			// The enemy starts out patrolling. 7 s later it must be in combat and both sides must
			// hold cover.
			Assert.Equal(Soldier2BehaviourType.BEHAVIOUR_PATROL, enemy.ActiveBehaviour.Type);
			Wait(7f);
			Assert.Equal(Soldier2BehaviourType.BEHAVIOUR_COMBAT, enemy.ActiveBehaviour.Type);
			Assert.Equal("FriendlyCover1", friend.OwnedCover.name);
			// The friendly's cover must be full and the enemy's cover of the kind for fighting
			// friendlies. The next line checks that the enemy actually stands inside it.
			Assert.True(friend.OwnedCover.IsFull && enemy.OwnedCover.IsOfType(CoverObject.TypeOfCover.COVER_FROM_FRIENDLY));
			Assert.True(enemy.OwnedCover.ContainsPoint(enemy.transform.position));
			Wait(8f);
			// 8 more seconds of fire must cost both sides health.
			Assert.True(friend.HealthComponent.Health < 5f && enemy.HealthComponent.Health < 2f);
		}

		[Fact]
		public void SentryAlertedByANearMissShootsThePlayer()
		{
			ScopeIn(Scenes.CharactersNight);
			var sentry = Soldier("Sentries/Sentry");
			// Aims 3 units beside the sentry post, so the shot misses but lands close enough to
			// alert it.
			AimAt(Scenes.SentryPost + new Vector3(-3f, 0f, 0f));
			Fire();
			Assert.True(sentry.AboutToPerceptPlayer);
			// Polls once a second for at most 20 s, stopping on the first hit that lowers the
			// player's health from 5.
			for (int i = 0; i < 20 && SniperGameMode.PlayerHealth == 5f; i++)
				Wait(1f);
			Assert.True(sentry.PerceptedPlayer && SniperGameMode.PlayerHealth < 5f);
		}

		[Fact]
		public void SentryWithoutSightOfThePlayerDoesNotFire()
		{
			// Uses Load rather than ScopeIn, so the player never raises the scope during the 300
			// frames.
			Load(Scenes.CharactersNight);
			var blind = Soldier("Sentries/BlindSentry");
			bool fired = false;
			for (int i = 0; i < 300; i++)
			{
				Frames(1);
				// Or-ed in every frame, so a single frame with the shoot flag set is enough to
				// fail the test.
				fired |= blind.AnimatorComponent.GetBool("IsShoot");
			}
			// The sentry knows of the player and its behaviour allows firing, so only the missing
			// line of sight keeps it from shooting.
			Assert.True(blind.PerceptedPlayer && blind.ActiveBehaviour.CanFireRifle());
			Assert.False(blind.HasLineOfSightToTarget);
			Assert.False(fired);
			Assert.Equal(5f, SniperGameMode.PlayerHealth);
		}

		[Fact]
		public void ScriptedSoldiersRunTheirEventsInOrderThenFightThePlayer()
		{
			ScopeIn(Scenes.CharactersNight);
			var first = Soldier("ScriptedSquad/ScriptedSoldier1");
			var progression = Get<EventProgression>("ScriptedSquad/ScriptedSoldier1Events");
			var order = new List<string>();
			var landed = Vector3.zero;
			// Runs for at most 600 frames and stops once LookAround is recorded. LastOrDefault
			// returns null on the empty list, so the first event is always added.
			for (int i = 0; i < 600 && order.LastOrDefault() != "LookAround"; i++)
			{
				// Only a change of event is appended, so an event lasting many frames is recorded
				// once. For example, MoveForward, MoveForward, TurnToCrossroads gives two entries.
				if (progression.CurrentEvent != null && order.LastOrDefault() != progression.CurrentEvent.name)
					order.Add(progression.CurrentEvent.name);
				// Keeps the grenade's position from the last frame it existed, which is where it
				// lay when it went off.
				if (GameObject.Find("Grenade(Clone)") is GameObject grenade)
					landed = grenade.transform.position;
				Frames(1);
			}
			Assert.Equal(new[] { "MoveForward", "TurnToCrossroads", "ThrowGrenade", "LieProne", "WaitForPartner", "Sync", "LookAround" }, order);
			// the grenade came down at its target, out of the squad's alert range, and blew up
			Assert.True((landed - Get<Transform>("ScriptedSquad/GrenadeTarget").position).magnitude < 1f);
			Assert.Null(GameObject.Find("Grenade(Clone)"));
			Assert.False(first.AboutToPerceptPlayer || first.PerceptedPlayer);
			Assert.Equal(Soldier2BehaviourType.BEHAVIOUR_SCRIPTED, first.ActiveBehaviour.Type);

			// A shot 3 units beside the scripted soldier pulls it out of its script into combat
			// with the player and switches its event object off.
			AimAt(first.transform.position + new Vector3(3f, 0f, 0f));
			Fire();
			Assert.Equal(Soldier2BehaviourType.BEHAVIOUR_COMBAT_PLAYER, first.ActiveBehaviour.Type);
			Assert.False(progression.gameObject.activeSelf);
			// out of range of the player, it runs towards a visibility point until it has him in range and sight
			Wait(12f);
			// The position's magnitude is the distance from the world origin, and it is compared
			// with the soldier's player target range.
			Assert.True(first.transform.position.magnitude < first.PlayerTargetRange && first.HasLineOfSightToTarget);
		}

		[Fact]
		public void KilledSoldiersBecomeCountedBodiesAndTheOldestIsRemoved()
		{
			ScopeIn(Scenes.CharactersNight);
			// Snapshots both kill counters so the checks below can see exactly one increase from
			// this kill.
			int kills = Achievement(eAchivementType.EnemyKilled), daily = GamePlayerStats.DailyValueList[(int)DailyMission.DailyMissionTypes.EnemyKilled];
			var sentry = Soldier("Sentries/Sentry");
			AimAt(sentry.transform.Find("Head").position);
			// The 3 s wait gives the headshot time to kill the sentry and swap in its ragdoll.
			Fire(3f);
			Assert.False(sentry.IsAlive || sentry.gameObject.activeSelf);
			// Get can only find the ragdoll once it is active, so the lookup itself proves the
			// swap.
			Assert.True(Get<CharacterDead>("Sentries/SentryRagdoll").gameObject.activeSelf);
			Assert.Contains(sentry, GameHelpers.DeadEnemySoldierList);
			Assert.Equal(kills + 1, Achievement(eAchivementType.EnemyKilled));
			Assert.Equal(daily + 1, GamePlayerStats.DailyValueList[(int)DailyMission.DailyMissionTypes.EnemyKilled]);

			// the jeep (on the danger layer) runs into the blind sentry: its trigger hands the contact on, and it falls as its body
			var blind = Soldier("Sentries/BlindSentry");
			// The trigger command names the trigger object and, after the bar, the collider that
			// enters it.
			Run("trigger Level/Characters/Sentries/BlindSentry/DangerTrigger|Level/Vehicles/FriendlyJeep/DangerZone");
			Assert.False(blind.gameObject.activeSelf);
			Assert.True(Get<CharacterDead>("Sentries/BlindSentryRagdoll").gameObject.activeSelf);

			// beyond three bodies the oldest goes: it sinks and is removed
			Soldier("ScriptedSquad/ScriptedSoldier1").TakeDamage(10f, Vector3.zero);
			Soldier("ScriptedSquad/ScriptedSoldier2").TakeDamage(10f, Vector3.zero);
			Wait(3f);
			Assert.Null(GameObject.Find("Level/Characters/Sentries/SentryRagdoll"));
			Assert.NotNull(GameObject.Find("Level/Characters/Sentries/BlindSentryRagdoll"));
		}

		[Fact]
		public void FriendlyShotByThePlayerIsNoKill()
		{
			ScopeIn(Scenes.CharactersNight);
			// Same snapshots as the enemy kill test, but here the counters must stay unchanged
			// because a friendly's death goes to its own list.
			int kills = Achievement(eAchivementType.EnemyKilled), daily = GamePlayerStats.DailyValueList[(int)DailyMission.DailyMissionTypes.EnemyKilled];
			var friend = Soldier("Friendlies/FriendlySoldier1");
			AimAt(friend.transform.Find("Head").position);
			Fire();
			Assert.False(friend.IsAlive);
			Assert.Contains(friend, GameHelpers.DeadFriendlySoldierList);
			Assert.Empty(GameHelpers.DeadEnemySoldierList);
			Assert.Equal(kills, Achievement(eAchivementType.EnemyKilled));
			Assert.Equal(daily, GamePlayerStats.DailyValueList[(int)DailyMission.DailyMissionTypes.EnemyKilled]);
		}

		[Fact]
		public void EnemySniperTakesItsPostSpotsThePlayerAndFiresWithItsLaser()
		{
			ScopeIn(Scenes.CharactersDay);
			var sniper = Get<SniperSoldierController>("EnemySniper/Sniper");
			// Gives the sniper 18 s to reach its post. It must then lie prone within 1 unit of the
			// post and face within 10° of -z.
			Wait(18f);
			Assert.True(sniper.IsProning);
			Assert.True(Vector3.Distance(sniper.transform.position, Scenes.SniperPost) < 1f);
			Assert.True(Vector3.Angle(sniper.transform.forward, Vector3.back) < 10f);

			// A shot 4 units beside the post gives the player away to the sniper.
			AimAt(Scenes.SniperPost + new Vector3(4f, 0f, 0f));
			var hits = PhysicsHelpers.FindAimTarget();
			Fire(2f);
			Assert.Equal(SniperSoldierController.AimTargetType.AIM_TARGET_PLAYER, sniper.TargetType);
			Assert.True(SniperGameMode.PlayerDetected);
			bool laser = false, reloading = false;
			// Watches up to 600 frames until the sniper reloads, noting whether its laser
			// LineRenderer was on in any frame. After that the clip must hold 2 and the player
			// must be hit.
			for (int i = 0; i < 600 && !reloading; i++)
			{
				Frames(1);
				laser |= sniper.GetComponent<LineRenderer>().enabled;
				reloading = sniper.IsReloading;
			}
			Assert.True(laser && reloading);
			Assert.Equal(2, sniper.CurrentClipSize);
			Assert.True(SniperGameMode.PlayerHealth < 5f);
		}

		[Fact]
		public void DodgerSideStepsWhenTheScopeRestsOnItAndShootsBack()
		{
			ScopeIn(Scenes.CharactersDay);
			var dodger = Get<DodgerController>("Dodger");
			// Fires 3 units in front of the dodger on -z with only a 0.1 s wait, so the loop
			// starts while the dodger reacts.
			AimAt(dodger.transform.position + new Vector3(0f, 0f, -3f));
			Fire(0.1f);
			var before = dodger.transform.position;
			var body = dodger.transform.Find("Body").GetComponent<Renderer>();
			bool hidden = false;
			float moved = 0f;
			// For 100 frames the aim stays on the dodger's attack point. The loop records whether
			// the body renderer ever turns off and the farthest the dodger got from where it
			// stood.
			for (int i = 0; i < 100; i++)
			{
				AimAt(dodger.AttackTransform.position);
				Frames(1);
				hidden |= !body.enabled;
				moved = Mathf.Max(moved, Vector3.Distance(before, dodger.transform.position));
			}
			Assert.True(hidden && moved > 1f);
			Assert.True(body.enabled);
			// Then up to ten half-second waits, 5 s in all, for return fire to lower the player's
			// health.
			for (int i = 0; i < 10 && SniperGameMode.PlayerHealth == 5f; i++)
				Wait(0.5f);
			Assert.True(SniperGameMode.PlayerHealth < 5f);
		}

		[Fact]
		public void OldSquadPatrolsAndItsTriggerSendsTheSquadOn()
		{
			Load(Scenes.CharactersNight);
			// Sorted by name so that squad[0] is the same soldier on every run.
			var squad = Object.FindObjectsOfType<SoldierController>().OrderBy(s => s.name).ToArray();
			var agent = Get<NavAgentMovementTest>("NavAgentTest/NavTestAgent1");
			Vector3 agentStart = agent.transform.position;
			Wait(5f);
			// After 5 s the first soldier must be more than 3 units past the squad start along z,
			// and the test nav agent must have moved more than 3 units.
			Assert.True(squad[0].transform.position.z > Scenes.SquadStart.z + 3f);
			Assert.True(Vector3.Distance(agentStart, agent.transform.position) > 3f);

			// the squad walks into its trigger by itself
			for (int i = 0; i < 40 && GameObject.Find("Level/Characters/SquadTrigger") != null; i++)
				Wait(0.5f);
			// The loop above waits up to 20 s for the trigger to vanish. Once it has, every
			// soldier must be sent 30 units on along z from the squad start.
			Assert.All(squad, s => Assert.Equal(Scenes.SquadStart + new Vector3(0f, 0f, 30f), s.targetPosition));
			Assert.Null(GameObject.Find("Level/Characters/SquadTrigger"));
		}

		[Fact]
		public void CiviliansPanicAndFallDeerGrazeAndFleeTheReload()
		{
			ScopeIn(Scenes.CharactersDay);
			// the deer walk into their grazing area and stop there
			var deer = Get<DeerBrain>("Herd/Deer1");
			// Polls every 0.5 s, for up to 30 s, until the deer reports it has stopped to graze.
			for (int i = 0; i < 60 && !deer.stopToGrace; i++)
				Wait(0.5f);
			Assert.True(deer.stopToGrace);
			var civilian = Get<CivilianController>("Civilian1");
			var start = civilian.transform.position;
			// A near miss 2 units beside the civilian must make it panic and move more than 1
			// unit.
			AimAt(start + new Vector3(-2f, 0f, 0f));
			Fire(2f);
			Assert.True(civilian.GetComponent<Animator>().GetBool("Panic"));
			Assert.True(Vector3.Distance(civilian.transform.position, start) > 1f);
			var other = Get<CivilianController>("Civilian2");
			AimAt(other.transform.Find("UpperBody").position);
			Fire(2f);
			Assert.False(other.IsAlive);
			Assert.True(other.GetComponent<CivilianHelper>().IsRagdoll);

			// Unity's Vector3 == compares with a small tolerance, so the agent's destination only
			// has to match the escape waypoint closely.
			Assert.True(deer.GetComponent<UnityEngine.AI.NavMeshAgent>().destination == GameObject.Find("Level/Characters/Herd/EscapeWaypoint").transform.position);
		}
	}
}
