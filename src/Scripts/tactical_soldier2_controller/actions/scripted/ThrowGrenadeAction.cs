/*******************************************************************

Description: ThrowGrenadeAction

********************************************************************/

using UnityEngine;
using System;

using tactical.characters;
using tactical.misc;

namespace tactical.characters.soldier2.actions.scripted
{
	/// <summary>
	/// Scripted action that turns the soldier toward ImpactTransform. Once facing within 60° for a
	/// total of 0.5 seconds, it starts the throw animation. It spawns and releases the grenade when
	/// SoldierController raises the matching flags, and finishes 1.5 seconds after the throw
	/// starts.
	/// </summary>
	public class ThrowGrenadeAction : BaseAction 
	{
		#region ENUMS
		private enum ThrowGrenadeState
		{
			THROW_GRENADE_TURN,
			THROW_GRENADE_THROW,
			THROW_GRENADE_WAIT,
			THROW_GRENADE_DONE
		}
		#endregion
		
		#region CLASSES
		[Serializable]
		public class ThrowGrenadeProperties
		{
			public Transform ThrowFromTransform;
		}
		#endregion
		
		#region PROPERTIES
		public ThrowGrenadeProperties Properties;
		#endregion
		
		#region PUBLIC VARIABLES
		private ThrowGrenadeState currentState;
		public Transform ImpactTransform;
		public Vector3 StartPosition;
		/// <summary>
		/// Flight time in seconds passed to CalculateThrowForce when the grenade is released.
		/// </summary>
		public float AirTime = 1.0f;
		#endregion
		
		#region PRIVATE VARIABLES
		private MovementController movementController;
		private Vector3 throwDirectionXZ;
		private GameObject grenadeObject;
		
		/// <summary>
		/// Reset to 1.5 in Start. Counts down from entering THROW_GRENADE_THROW and ends the action
		/// at zero, whether or not the grenade has been released.
		/// </summary>
		private float animationTimeLeft = 1.0f;
		/// <summary>
		/// Seconds spent facing within 60° of the impact point. The countdown pauses, but does not
		/// reset, while the angle is larger.
		/// </summary>
		private float minWaitTime = 0.5f;
		
		/// <summary>
		/// These lifecycle flags are read only to build the diagnostic strings in Start.
		/// </summary>
		private bool isInitialized = false;
		private bool isStarted = false;
		private bool isStopped = false;
		#endregion
		
		#region PROPERTIES
		public bool IsDone { get {return currentState == ThrowGrenadeState.THROW_GRENADE_DONE;} }
		#endregion
		
		#region INITIALIZE
		public override void Initialize()
		{
			isInitialized = true;
			Type = ActionType.SCRIPTED_THROW_GRENADE;
			movementController = SoldierController.MovementControllerComponent;
		}
		#endregion		
		
		#region IS STOPPED
		public override bool IsStopped()
		{
			return currentState == ThrowGrenadeState.THROW_GRENADE_DONE;
		}
		#endregion

		#region START
		public override void Start(ActionType previousActionType) 
		{
			// Only the first missing reference found is reported, tagged with the lifecycle flags.
			// Execution then continues to the lines below.
			if(movementController == null)
			{
				string nullDataInfo = "MovCtrlNull_" + isInitialized + "_" + isStarted + "_" + isStopped;
				ForceUnityException.GenerateUnityError(nullDataInfo);
			}
			else if(SoldierController == null)
			{
				string nullDataInfo = "SoldCtrlNull_" + isInitialized + "_" + isStarted + "_" + isStopped;
				ForceUnityException.GenerateUnityError(nullDataInfo);
			}
			else if(ImpactTransform == null)
			{
				string nullDataInfo = "ImpTrfNull_" + isInitialized + "_" + isStarted + "_" + isStopped;
				ForceUnityException.GenerateUnityError(nullDataInfo);
			}
			
			movementController.StopNavigation();
			movementController.SetMovementType(MovementController.MovementType.MOVEMENT_3);
			
			SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING);
			
			movementController.TurnTowardsPositionStanding(ImpactTransform.position);
			
			// Start resets both timers, so each throw gets the full wait and animation time.
			animationTimeLeft = 1.5f;
			minWaitTime = 0.5f;
			SoldierController.IsThrowingGrenade = true;
			currentState = ThrowGrenadeState.THROW_GRENADE_TURN;
			isStarted = true;
		}
		#endregion
		
		#region STOP
		public override void Stop() 
		{
			isStopped = true;
			movementController.StopNavigation();
			SoldierController.IsThrowingGrenade = false;
		}
		#endregion
		
		#region HELPER FUNCTIONS
		private void UpdateTurnState()
		{
			if(ImpactTransform == null || SoldierController == null || movementController == null)
			{
				return;
			}
			
			// Both directions are flattened onto the ground plane, so only yaw is compared. For
			// example, facing +Z with the target at +X gives 90°, and no countdown happens until
			// the angle drops below 60.
			throwDirectionXZ = ImpactTransform.position - SoldierController.transform.position;
			throwDirectionXZ.y = 0;
			throwDirectionXZ.Normalize();
			
			Vector3 currDirectionXZ = SoldierController.transform.forward;
			currDirectionXZ.y = 0;
			currDirectionXZ.Normalize();
			
			// Re-issued every frame so the turn follows a moving impact point.
			movementController.TurnTowardsPositionStanding(ImpactTransform.position);
			
			float angle = Vector3.Angle(throwDirectionXZ, currDirectionXZ);
			
			if(angle < 60)
			{
				minWaitTime -= Time.deltaTime;

				if(minWaitTime <= 0)
				{
					SoldierController.AnimatorComponent.SetBool("IsGrenade", true);
					currentState = ThrowGrenadeState.THROW_GRENADE_THROW;
				}
			}
		}
		
		private void UpdateThrowState()
		{
			animationTimeLeft -= Time.deltaTime;

			// The spawn and release flags come from SoldierController. Each is cleared right after
			// handling so it acts only once.
			if(SoldierController.SpawnGrenade)
			{
				SoldierController.AnimatorComponent.SetBool("IsGrenade", false);
				SpawnGrenade();
				SoldierController.SpawnGrenade = false;
			}
			
			if(SoldierController.ReleaseGrenade)
			{
				ReleaseGrenade();
				SoldierController.ReleaseGrenade = false;
			}
			
			if(animationTimeLeft <= 0)
			{
				currentState = ThrowGrenadeState.THROW_GRENADE_DONE;				
			}
		}
		
		private void SpawnGrenade()
		{
			// Loads the prefab from Resources and parents the copy to ThrowFromTransform at zero
			// offset, so it moves with that transform until released.
			GameObject original = Resources.Load("Objects/Weapons/Grenade") as GameObject;
			grenadeObject = UnityEngine.Object.Instantiate(original) as GameObject;
			grenadeObject.transform.parent = Properties.ThrowFromTransform;
			grenadeObject.transform.localPosition = Vector3.zero;
			grenadeObject.transform.localRotation = Quaternion.identity;
		}
		
		/// <summary>
		/// Requires SpawnGrenade to have run first. The grenade is unparented and made
		/// non-kinematic. ForceMode.VelocityChange ignores mass, so throwForce becomes the
		/// grenade's instant velocity toward ImpactTransform over AirTime.
		/// </summary>
		private void ReleaseGrenade()
		{
			grenadeObject.transform.parent = null;
			Rigidbody rigidbody = grenadeObject.GetComponent<Rigidbody>();
			rigidbody.isKinematic = false;
			Vector3 throwForce = PhysicsHelpers.CalculateThrowForce(grenadeObject.transform.position, ImpactTransform.position, AirTime);
			rigidbody.AddForce(throwForce, ForceMode.VelocityChange);
		}
		
		private void UpdateWaitState()
		{
			
		}
		
		/// <summary>
		/// THROW_GRENADE_DONE has no case, so Update does nothing after completion while IsStopped
		/// reports true.
		/// </summary>
		public override void Update()
		{
			switch(currentState)
			{
				case ThrowGrenadeState.THROW_GRENADE_TURN:
					UpdateTurnState();
					break;
				case ThrowGrenadeState.THROW_GRENADE_THROW:
					UpdateThrowState();
					break;
				case ThrowGrenadeState.THROW_GRENADE_WAIT:
					UpdateWaitState();
					break;
			}
		}
		#endregion
		
		#region STATE TRANSITION
		public override void HandleStateTransition()
		{
			
		}
		#endregion
	}
}
