/*
 * Keeps a static list of markers and enables them. While not yet active, a marker counts down its
 * activation time each frame it sits within a radius of the screen center, and becomes active when
 * the time runs out. Moving it off the center restarts the countdown. AutoEnable skips the
 * countdown. The static getters read the settings of the last instance to run Awake, and fall back
 * to fixed defaults when there is none.
 */
using UnityEngine;
using System.Collections.Generic;
using tactical.gamemode;
using tactical.objects.weapons;

namespace tactical.markersystem
{
	public class MarkerSystem : MonoBehaviour
	{
		static MarkerSystem instance = null;
		/// <summary>
		/// The list is static, so it outlives scene changes; Awake and Update drop entries whose
		/// objects were destroyed.
		/// </summary>
		static List<Marker> markerList = new List<Marker>();

		[SerializeField] private MarkerSystemRenderMode renderMode = MarkerSystemRenderMode.CircleMode;
		[SerializeField] private float markerActivationTime = 1.0f;
		[SerializeField] private float clampCircleScreenHeightFactor = 0.8f;
		[SerializeField] private float clampRectScreenDistance = 32.0f;
		[Tooltip("Radius around the crosshair, in screen heights, inside which a marker is scanned")]
		[SerializeField] private float scanScreenRadiusFactor = 0.1f;

		/// <summary>
		/// Each Awake sets this back to false, so it has to be set again after a new instance
		/// wakes.
		/// </summary>
		public static bool AutoEnable { get; set; }

		public static float MarkerActivationTime
		{
			get
			{
				float time = instance != null ? instance.markerActivationTime : 1.0f;
				// The base time shrinks by the table entry for the tech level, clamped into the
				// table's range. For example, if the entry were 0.25, a 1 s base would give 0.75
				// s.
				return time * (1.0f - TechModifiers.scanSpeedDecrease[Mathf.Clamp(GamePlayerStats.TechScanningSpeedLevel, 0, TechModifiers.scanSpeedDecrease.Length - 1)]);
			}
		}

		public static float ClampCircleScreenHeightFactor
		{
			get { return instance != null ? instance.clampCircleScreenHeightFactor : 0.8f; }
		}

		public static float ClampRectScreenDistance
		{
			get { return instance != null ? instance.clampRectScreenDistance : 32.0f; }
		}

		void Awake()
		{
			instance = this;
			AutoEnable = false;
			markerList.RemoveAll(m => m == null);
		}

		public static MarkerSystemRenderMode GetRenderMode()
		{
			return instance != null ? instance.renderMode : MarkerSystemRenderMode.CircleMode;
		}

		public static void AddMarker(Marker marker, bool isActive)
		{
			// Adding the same marker twice keeps a single entry, but the countdown still restarts.
			if (!markerList.Contains(marker))
			{
				markerList.Add(marker);
			}
			marker.ActivationTimeLeft = MarkerActivationTime;
			if (isActive || AutoEnable)
			{
				EnableMarker(marker);
			}
		}

		public static void RemoveMarker(Marker marker)
		{
			markerList.Remove(marker);
		}

		public static void EnableMarker(Marker marker)
		{
			// An already active marker returns early, so its animator is not started again.
			if (marker.IsActive)
			{
				return;
			}
			marker.IsActive = true;
			marker.IsScanning = false;
			marker.ActivationTimeLeft = 0.0f;
			if (marker.MarkerIconTransform != null)
			{
				marker.StartAnimator();
			}
		}

		void Update()
		{
			Camera cam = Camera.main;
			// When a sniper rifle exists, scanning happens only while scoped; without one, a main
			// camera is enough.
			bool canScan = cam != null && (ActiveSniperRifle.Instance == null || ActiveSniperRifle.Instance.IsInScope);
			Vector2 center = new Vector2(Screen.width / 2.0f, Screen.height / 2.0f);
			// The radius is measured in pixels from the screen height; for example, 1080 × 0.1 =
			// 108 px around the center.
			float scanRadius = Screen.height * scanScreenRadiusFactor;

			// The loop runs backwards so RemoveAt does not skip the next entry.
			for (int i = markerList.Count - 1; i >= 0; i--)
			{
				Marker marker = markerList[i];
				if (marker == null)
				{
					markerList.RemoveAt(i);
					continue;
				}
				// A disabled marker keeps its remaining time until it is enabled again.
				if (marker.IsActive || !marker.isActiveAndEnabled)
				{
					continue;
				}
				if (AutoEnable)
				{
					EnableMarker(marker);
					continue;
				}

				bool onCrosshair = false;
				if (canScan)
				{
					Vector3 screenPos = cam.WorldToScreenPoint(marker.transform.position);
					// z > 0 excludes points behind the camera, which would otherwise project onto
					// the screen mirrored.
					onCrosshair = screenPos.z > 0.0f && Vector2.Distance(new Vector2(screenPos.x, screenPos.y), center) <= scanRadius;
				}

				marker.IsScanning = onCrosshair;
				if (onCrosshair)
				{
					// This uses scaled time, so the countdown stops while the game's time scale is
					// 0.
					marker.ActivationTimeLeft -= Time.deltaTime;
					if (marker.ActivationTimeLeft <= 0.0f)
					{
						EnableMarker(marker);
					}
				}
				else
				{
					// Leaving the radius restarts the full time, so no partial progress is kept.
					marker.ActivationTimeLeft = MarkerActivationTime;
				}
			}
		}
	}
}
