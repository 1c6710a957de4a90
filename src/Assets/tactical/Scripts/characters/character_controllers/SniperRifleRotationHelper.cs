/*
 * Keeps a sniper rifle aligned with its target and the left hand attached to it through Animator
 * IK. Update eases the left-hand IK weight down during a reload and back up afterwards, and turns
 * the rifle toward the aim target only when it already points near it. OnAnimatorIK then applies
 * that weight to the left hand's position and rotation.
 */
using tactical.characters.sniper;
using UnityEngine;

namespace tactical.characters
{
    public class SniperRifleRotationHelper : MonoBehaviour
    {
        [SerializeField] private SniperSoldierController sniperController = null;
        [SerializeField] private Transform rightHandTransform = null;
        [SerializeField] private Transform leftHandAttachTransform = null;
        [SerializeField] private Transform rifleTransform = null;
        [SerializeField] private float rifleRotationActivationAngle = 25.0f;

        private Animator animator = null;
        private float leftHandIKWeight = 0.0f;

        private void Start()
        {
            this.animator = this.GetComponent<Animator>();

            // Starting at full weight keeps the left hand on the rifle from the first frame.
            this.leftHandIKWeight = 1.0f;
        }

        private void Update()
        {
            if (this.sniperController.IsReloading)
            {
                // Release is twice as fast as reattachment (rate 5 versus 2.5); the snaps at 0.01
                // and 0.99 end the otherwise endless Lerp approach.
                this.leftHandIKWeight = Mathf.Lerp(this.leftHandIKWeight, 0.0f, Time.deltaTime * 5.0f);

                if (this.leftHandIKWeight <= 0.01f)
                {
                    this.leftHandIKWeight = 0.0f;
                }
            }
            else
            {
                this.leftHandIKWeight = Mathf.Lerp(this.leftHandIKWeight, 1.0f, Time.deltaTime * 2.5f);

                if (this.leftHandIKWeight >= 0.99f)
                {
                    this.leftHandIKWeight = 1.0f;
                }
            }

            
            if (this.sniperController.HasTarget && (this.sniperController.IsReloading == false))
            {
                var rifleForward = this.rifleTransform.forward;
                var aimingDirection = (this.sniperController.AimAtTransform.position - this.rightHandTransform.position).normalized;

                var angle = Vector3.Angle(rifleForward, aimingDirection);

                // Beyond the activation angle, 25 degrees by default, the rifle keeps its animated
                // rotation instead of swinging toward the target.
                if (angle <= this.rifleRotationActivationAngle)
                {
                    this.rifleTransform.rotation = Quaternion.Lerp(this.rifleTransform.rotation, Quaternion.LookRotation(aimingDirection), Time.deltaTime);
                }
            }
        }

        private void OnAnimatorIK()
        {
            this.animator.SetIKPosition(AvatarIKGoal.LeftHand, this.leftHandAttachTransform.position);
            this.animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, this.leftHandIKWeight);

            this.animator.SetIKRotation(AvatarIKGoal.LeftHand, this.leftHandAttachTransform.rotation);
            this.animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, this.leftHandIKWeight);
        }
    }
}
