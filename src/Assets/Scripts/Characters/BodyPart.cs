/*
 * Sits on a character's hit area and forwards hits and near-miss warnings to whichever controller
 * owns the character. Start finds a soldier, sniper or civilian controller in the parents and a
 * body-collider script on the same object. IsHitBy and IsShotAt check for the soldier first, then
 * the sniper, then the civilian. Soldier and sniper controllers also get this part's id, so damage
 * can depend on where the hit landed. A civilian instead gets the hit point and then a ragdoll
 * reaction along the bullet's direction.
 */
using tactical.characters.civilian;
using tactical.characters.soldier2;
using tactical.characters.sniper;
using tactical.misc;
using UnityEngine;

namespace tactical.characters
{
	/*──────────────────────────────────────────────────────────────────────────────
		Body part added to critical hit areas on character controllers and bosses
	──────────────────────────────────────────────────────────────────────────────*/
	public class BodyPart : InteractiveObject
	{
		public enum BodyPartId
		{
			BODYPART_UPPER_LEG,
			BODYPART_LOWER_LEG,
			BODYPART_UPPER_BODY,
			BODYPART_LOWER_BODY,
			BODYPART_UPPER_ARM,
			BODYPART_LOWER_ARM,
			BODYPART_HEAD,
			BODYPART_NOT_SET
		}
		
		/// <summary>
		/// Set in the inspector; forwarded to soldier and sniper controllers so they can tell where
		/// the hit landed.
		/// </summary>
		public BodyPartId BodyPartType;

		private Soldier2Controller soldierController;
		private SniperSoldierController sniperController;
		private CivilianController civilianController;
		private MLSpace.BodyColliderScript bodyColliderScript;
		
		public Soldier2Controller SoldierController {
			get { return soldierController; }
		}
		
		public SniperSoldierController SniperController {
			get { return sniperController; }
		}
		
		public CivilianController CivilianController {
			get { return civilianController; }
		}
		
		public MLSpace.BodyColliderScript BodyColliderScript {
			get { return bodyColliderScript; }
		}

		private void Start()
		{
			// All three lookups search the parent chain; the checks below pick the first one
			// found, starting with the soldier.
			soldierController = transform.GetComponentInParent<Soldier2Controller>();
			sniperController = transform.GetComponentInParent<SniperSoldierController>();
			civilianController = transform.GetComponentInParent<CivilianController>();
			bodyColliderScript = transform.GetComponent<MLSpace.BodyColliderScript>();
		}

		public override void IsHitBy( InteractiveObject interactiveObject, Ray trajectoryRay, Vector3 targetPos, float hitDamage )
		{
			if ( soldierController != null ) {
				soldierController.IsHitBy( interactiveObject, trajectoryRay, hitDamage, BodyPartType );
			}
			else if ( sniperController != null ) {
				sniperController.IsHitBy( interactiveObject, trajectoryRay, hitDamage, BodyPartType );
			}
			else {
				// This branch is taken whenever neither a soldier nor a sniper controller was
				// found.
				civilianController.IsHitBy( interactiveObject, trajectoryRay, targetPos, hitDamage );
				// The ragdoll reaction uses this part's collider script and the bullet's
				// direction.
				civilianController.HandleReactionToRagdoll( bodyColliderScript, trajectoryRay.direction, false );
			}
		}
		
		public override void IsShotAt( InteractiveObject firingObject, Vector3 dangerPosition )
		{
			if ( soldierController != null ) {
				soldierController.IsShotAt( firingObject, dangerPosition );
			}
			else if ( sniperController != null ) {
				sniperController.IsShotAt( firingObject, dangerPosition );
			}
			else {
				civilianController.IsShotAt( firingObject, dangerPosition );
			}
		}
	}
}
