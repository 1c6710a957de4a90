/*
 * Requests a camera shake when its object is enabled or destroyed, depending on the chosen
 * activation type. The amount weakens linearly with the object's distance from the sniper rifle,
 * and objects farther than CameraShake.MaxShakeDistance cause no shake.
 */
namespace tactical.camera
{
  using tactical.scene;

  using UnityEngine;

  public class CameraShakeActivation : MonoBehaviour
  {
    public enum ActivationType
    {
      ACTIVATE_ON_ENABLE,
      ACTIVATE_ON_DISABLE
    }

    [SerializeField]
    private ActivationType activationType;
    [SerializeField]
    private float shakeAmount = 1.0f;

    private void OnEnable()
    {
      if (activationType == ActivationType.ACTIVATE_ON_ENABLE)
      {
        // The enable path also stays silent when the main camera has no CameraController or starts
        // in the gunship state.
        if (Camera.main.GetComponent<CameraController>() == null)
        {
          return;
        }

        if (Camera.main.GetComponent<CameraController>().InitialState == CameraStateType.STATE_GUN_SHIP)
        {
          return;
        }

        if (SniperSceneParameters.Instance)
        {
          var distance = Vector3.Distance(SniperSceneParameters.Instance.RifleTransform.position, transform.position);
          if (distance > CameraShake.MaxShakeDistance)
          {
            return;
          }

          // At exactly the maximum distance the factor is 0, which gives a shake with zero
          // duration.
          float shakeAmountBasedOnDistance = 1.0f - (distance / CameraShake.MaxShakeDistance);
          CameraShake.StartShake(shakeAmount * shakeAmountBasedOnDistance);
        }
      }
    }

    void OnDestroy()
    {
      // The ACTIVATE_ON_DISABLE choice is acted on here, when the object is destroyed.
      if (activationType == ActivationType.ACTIVATE_ON_DISABLE)
      {
        if (!SniperSceneParameters.Instance)
        {
          return;
        }

        var distance = Vector3.Distance(SniperSceneParameters.Instance.RifleTransform.position, transform.position);
        if (distance > CameraShake.MaxShakeDistance)
        {
          return;
        }

        float shakeAmountBasedOnDistance = 1.0f - (distance / CameraShake.MaxShakeDistance);
        CameraShake.StartShake(shakeAmount * shakeAmountBasedOnDistance);
      }
    }
  }
}
