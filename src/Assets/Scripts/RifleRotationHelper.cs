/*
 * Each frame blends a left-hand IK weight and steers the rifle toward the soldier's look-at point,
 * using state flags from a Soldier2Controller and a MovementController. The rifle aims only while
 * the soldier is alerted and not reloading, sprinting, throwing or taking damage, the movement
 * type is not MOVEMENT_1, and the target lies within rifleRotationActivationAngle of the
 * character's facing. Otherwise it eases back to the local rotation captured in Start. Afterwards
 * the rifle is shifted by the gap between its parent and the right-hand attach point, and
 * OnAnimatorIK places the left hand on its attach transform with the weight from Update.
 */
using UnityEngine;
using tactical.characters.soldier2;

namespace tactical.characters
{
	public class RifleRotationHelper : MonoBehaviour
	{	
		#region Configuration

		[SerializeField]
		private Soldier2Controller soldierController;

		[SerializeField]
		private Transform rightHandTransform;

		[SerializeField]
		private Transform leftHandAttachTransform;

		[SerializeField]
		private Transform rightHandAttachTransform;

		[SerializeField]
		private Transform rifleTransform;

		[SerializeField]
		private MovementController movementController;

		/// <summary>
		/// Horizontal degrees between facing and target within which the rifle aims: at 25, a 20°
		/// target aims and a 30° one returns to rest.
		/// </summary>
		[SerializeField]
		private float rifleRotationActivationAngle = 25.0f;

		/// <summary>
		/// Lerp factors are multiplied by Time.deltaTime, so each frame covers that share of the
		/// remaining gap; blending out at 5 is twice as fast as blending in at 2.5.
		/// </summary>
		[SerializeField]
		private float leftHandIKBlendInFactor = 2.5f;

		[SerializeField]
		private float leftHandIKBlendOutFactor = 5.0f;

		[SerializeField]
		private float rifleLerpToTargetFactor = 7.5f;

		[SerializeField]
		private float rifleLerpToInitialFactor = 7.5f;
		
		#endregion Configuration

		#region Cached component references

		private Animator animator;

		private float leftHandIKWeight = 0.0f;

		/// <summary>
		/// Rest pose that every non-aiming branch returns to.
		/// </summary>
		private Quaternion initialRotation;

		#endregion Cached component references

		#region MonoBehaviour messages

		private void Start()
		{
			animator = GetComponent<Animator>();
			
			initialRotation = rifleTransform.localRotation;
			// Starts fully blended in; Update fades it out from the first frame if the soldier is
			// not alerted.
			leftHandIKWeight = 1.0f;
		}

		private void Update()
		{
			// Use left hand IK only when alerted and not reloading, throwing a grenade or taking damage
			if(soldierController.IsAlerted == false ||
				soldierController.IsReloading == true ||
				soldierController.IsThrowingGrenade == true ||
				soldierController.IsTakingDamage == true)
			{
				leftHandIKWeight = Mathf.Lerp(leftHandIKWeight, 0.0f, Time.deltaTime * leftHandIKBlendOutFactor);
				// Snapping at 0.01 and 0.99 ends the exponential approach, which would never reach
				// exactly 0 or 1.
				if(leftHandIKWeight <= 0.01f)
				{
					leftHandIKWeight = 0.0f;
				}
			}
			else
			{
				leftHandIKWeight = Mathf.Lerp(leftHandIKWeight, 1.0f, Time.deltaTime * leftHandIKBlendInFactor);
				if(leftHandIKWeight >= 0.99f)
				{
					leftHandIKWeight = 1.0f;
				}
			}

			// Apply rifle rotation
			if(soldierController.IsAlerted == true && 
				soldierController.IsReloading == false && 
				soldierController.IsSprinting == false &&
				soldierController.IsThrowingGrenade == false &&
				soldierController.IsTakingDamage == false)
			{
				Vector3 rifleForwardVector = rifleTransform.forward;
				Vector3 characterForwardVector = soldierController.transform.forward;
				Vector3 targetVector = (movementController.LookAtPosition - rightHandTransform.position).normalized;

				if(soldierController.OutputDebugInformation == true)
				{
					Debug.DrawRay(rifleTransform.position, rifleForwardVector * 500.0f, Color.red, 0.25f);
					Debug.DrawRay(rifleTransform.position, targetVector * 500.0f, Color.cyan, 0.25f);
				}

				float angle = Vector3.Angle(rifleForwardVector, targetVector);

				// Check if horizontal angle is good enough
				angle = Vector3.Angle(new Vector3(characterForwardVector.x, 0.0f, characterForwardVector.z), new Vector3(targetVector.x, 0.0f, targetVector.z));

				if(movementController.CurrentMovementType == MovementController.MovementType.MOVEMENT_1)
				{
					rifleTransform.localRotation = Quaternion.Lerp(rifleTransform.localRotation, initialRotation, Time.deltaTime * rifleLerpToInitialFactor);
				}
				else
				{
					// Compared on flattened vectors, so a target high above but straight ahead
					// still counts as within the angle.
					if(angle <= rifleRotationActivationAngle)
					{
						// Aiming lerps world rotation toward the target, while returning lerps
						// local rotation, so the rest pose follows the parent's animated motion.
						rifleTransform.rotation = Quaternion.Lerp(rifleTransform.rotation, Quaternion.LookRotation(targetVector), Time.deltaTime * rifleLerpToTargetFactor);
					}
					else
					{
						rifleTransform.localRotation = Quaternion.Lerp(rifleTransform.localRotation, initialRotation, Time.deltaTime * rifleLerpToInitialFactor);
					}
				}
			}
			else if(soldierController.IsAlerted == false)
			{
				rifleTransform.localRotation = Quaternion.Lerp(rifleTransform.localRotation, initialRotation, Time.deltaTime * rifleLerpToInitialFactor);
			}
			else
			{
				rifleTransform.localRotation = Quaternion.Lerp(rifleTransform.localRotation, initialRotation, Time.deltaTime * rifleLerpToInitialFactor);
			}

			// After everything was calculated, the rifle is being translated => move position relative to right hand
			Vector3 vecDist = rifleTransform.parent.position - rightHandAttachTransform.position;
			rifleTransform.position += vecDist;
		}

		/// <summary>
		/// Runs in the Animator IK pass; the weight scales both position and rotation, so at 0 the
		/// animated hand is left as it is.
		/// </summary>
		private void OnAnimatorIK()
		{
			animator.SetIKPosition(AvatarIKGoal.LeftHand, leftHandAttachTransform.position);
			animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, leftHandIKWeight);
			animator.SetIKRotation(AvatarIKGoal.LeftHand, leftHandAttachTransform.rotation);
			animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, leftHandIKWeight);
		}

		#endregion MonoBehaviour messages
	}
}
