/*
 * Shakes the main camera and the sniper HUD's weapon and scope meshes together, using one scene
 * instance that the static methods reach once Start has stored it. StartShake records the rest
 * positions and sets a duration and an amplitude, both scaled by the requested amount. Update then
 * samples three looping curves each frame, fades the offset linearly to zero over the duration and
 * adds it to each rest position. When the time runs out, or StopShake is called, every transform
 * is put back at its rest position.
 */
using tactical.scene;

using UnityEngine;

namespace tactical.camera
{
  using tactical.hud.sniper;
  using tactical.objects.weapons;

  public class CameraShake : MonoBehaviour
  {
    [SerializeField]
    private float maxShakeTime = 3.0f;
    [SerializeField]
    private float maxShakeFactor = 1.0f;
    [SerializeField]
    private float rifleShakeAdjustmentFactor = 50.0f;
    [SerializeField]
    private float scopeShakeAdjustmentFactor = 50.0f;

    [SerializeField]
    private float maxShakeDistance = 50.0f;

    [SerializeField]
    private AnimationCurve screenShakeX;
    [SerializeField]
    private AnimationCurve screenShakeY;
    [SerializeField]
    private AnimationCurve screenShakeZ;


    /// <summary>
    /// Reads the stored instance, so it throws until some instance's Start has run. Callers use
    /// this value both as the cutoff distance and as the divisor of their falloff.
    /// </summary>
    public static float MaxShakeDistance
    {
      get
      {
        return instance.maxShakeDistance;
      }
    }

    private float currentShakeTime;
    private float currentAnimationTime;

    /// <summary>
    /// Duration and amplitude of the running shake, each being the inspector maximum times the last
    /// accepted shake amount.
    /// </summary>
    private float currentMaxShakeTime = 3.0f;
    private float currentMaxShakeFactor = 1.0f;
    private bool isActive;

    /// <summary>
    /// Rest position of the camera. Only the local one is used when the camera has a parent;
    /// otherwise only the world one is used.
    /// </summary>
    private Vector3 cameraLocalPosition;
    private Vector3 cameraWorldPosition;

    /// <summary>
    /// Rest local positions of the HUD meshes. They are taken only when a shake starts from idle,
    /// so a restarted shake never records an already shaken position.
    /// </summary>
    private Vector3 rifleOriginPosition;
    private Vector3 scopeOriginPosition;

    private Transform rifleTransform;
    private Transform scopeTransform;

    /// <summary>
    /// Inspector test hooks: ticking testShake fires one shake in Update, using the same distance
    /// falloff as the scene triggers.
    /// </summary>
    [SerializeField]
    private float testShakeAmount = 1.0f;

    [SerializeField]
    private float testShakeDistance = 0.0f;

    [SerializeField]
    private bool testShake = false;

    private static CameraShake instance = null;

    private void Start()
    {
      instance = this;

      this.cameraLocalPosition = Vector3.zero;
      this.cameraWorldPosition = Vector3.zero;
      this.currentMaxShakeTime = this.maxShakeTime;
      this.currentMaxShakeFactor = this.maxShakeFactor;
      this.currentAnimationTime = 0.0f;
      this.currentShakeTime = 0.0f;
      // Both meshes are looked up by child names under the SniperHud instance, which must already
      // exist when this Start runs.
      this.rifleTransform = SniperHud.Instance.transform.Find("SniperHUDCameraSpace").Find("WeaponMesh").transform;
      this.scopeTransform = SniperHud.Instance.transform.Find("SniperHUDCameraSpace").Find("ScopeMesh").transform;
      this.isActive = false;

    }

    /// <summary>
    /// Ends a shake at once and restores the rest positions recorded by the last StartShake.
    /// </summary>
    public static void StopShake()
    {
      if(Camera.main.transform.parent != null)
      Camera.main.transform.localPosition = instance.cameraLocalPosition;
      else Camera.main.transform.position = instance.cameraWorldPosition;
      instance.rifleTransform.localPosition = instance.rifleOriginPosition;
      instance.scopeTransform.localPosition = instance.scopeOriginPosition;
      instance.isActive = false;
    }

    public static void StartShake(float shakeAmount)
    {
      // Shake requests are ignored entirely while the bullet camera is showing.
      if (ActiveSniperRifle.Instance != null && ActiveSniperRifle.Instance.InBulletCamera)
      {
        return;
      }

      // A new request replaces a running shake only if its full duration is longer than the time
      // left. Example: max time 3 and a 1.5 s shake at 1.0 s elapsed leave 0.5 s. A request of 0.2
      // gives 0.6 s and replaces it; a request of 0.1 gives 0.3 s and is dropped.
      if (instance.isActive)
      {
        float shakesLeft = instance.currentMaxShakeTime - instance.currentShakeTime;
        float shakeTime = instance.maxShakeTime * shakeAmount;
        if (shakeTime > shakesLeft)
        {
          // The camera goes back to rest first, so the capture below stores the rest position
          // again rather than a shaken one.
          if (Camera.main.transform.parent != null)
            Camera.main.transform.localPosition = instance.cameraLocalPosition;
          else Camera.main.transform.position = instance.cameraWorldPosition;
        }
        else
        {
          return;
        }
      }

         

      // Example: maxShakeTime 3 and maxShakeFactor 1 with amount 0.5 give a 1.5 s shake with peak
      // amplitude 0.5. An amount of zero gives a zero duration, which Update ends on its next
      // frame.
      instance.currentMaxShakeTime = instance.maxShakeTime * shakeAmount;
      instance.currentMaxShakeFactor = instance.maxShakeFactor * shakeAmount;
      instance.currentShakeTime = 0.0f;
      instance.currentAnimationTime = 0.0f;

      if (!instance.isActive)
      {
        instance.rifleOriginPosition = instance.rifleTransform.localPosition;
        instance.scopeOriginPosition = instance.scopeTransform.localPosition;
      }

      if (Camera.main.transform.parent != null)
        instance.cameraLocalPosition = Camera.main.transform.localPosition;
      else instance.cameraWorldPosition = Camera.main.transform.position;
      instance.isActive = true;
    }

    void Update()
    {
      if (testShake == true)
      {
        testShake = false;
        if (testShakeDistance > maxShakeDistance)
        {
          return;
        }

        // Linear falloff: distance 20 with a maximum of 50 gives 1 - 0.4 = 0.6.
        float shakeAmountBasedOnDistance = 1.0f - Mathf.Abs(testShakeDistance) / MaxShakeDistance;
        StartShake(testShakeAmount * shakeAmountBasedOnDistance);
      }

      if (isActive)
      {
        currentShakeTime += Time.deltaTime;
        currentAnimationTime += Time.deltaTime;

        // This end check comes before the division by the duration below, so a zero duration never
        // reaches that division.
        if (currentShakeTime >= currentMaxShakeTime)
        {
          if (Camera.main.transform.parent != null)
            Camera.main.transform.localPosition = cameraLocalPosition;
          else Camera.main.transform.position = cameraWorldPosition;
          rifleTransform.localPosition = rifleOriginPosition;
          scopeTransform.localPosition = scopeOriginPosition;
          isActive = false;
          return;
        }

        // Steps the animation clock back by one second, so the curves repeat on a one-second loop
        // while the fade keeps running on the total time.
        if (currentAnimationTime >= 1.0f)
          currentAnimationTime--;
        Vector3 direction = Vector3.zero;
        direction.x = screenShakeX.Evaluate(currentAnimationTime);
        direction.y = screenShakeY.Evaluate(currentAnimationTime);
        direction.z = screenShakeZ.Evaluate(currentAnimationTime);

        // The fade runs from 1 at the start to 0 at the end. At 0.75 s of a 1.5 s shake it is 0.5,
        // so with amplitude 0.5 the curve value is scaled by 0.25.
        float shakeCurrentFactor = 1.0f - currentShakeTime / currentMaxShakeTime;
        direction *= shakeCurrentFactor * currentMaxShakeFactor;

        if (Camera.main.transform.parent != null)
          Camera.main.transform.localPosition = cameraLocalPosition + direction;
        else Camera.main.transform.position = cameraWorldPosition + direction;

        // The meshes move by the same curve offset times their own factors, 50 by default, so the
        // HUD moves far more than the camera.
        rifleTransform.localPosition = rifleOriginPosition + direction * rifleShakeAdjustmentFactor;
        scopeTransform.localPosition = scopeOriginPosition + direction * scopeShakeAdjustmentFactor;
      }
    }

    void OnDrawGizmosSelected()
    {
      // Display the shake range
      Gizmos.color = new Color(0, 0, 1, .25F);
      // The sphere is centred on the main camera; its radius is the distance beyond which scene
      // triggers request no shake.
      Gizmos.DrawSphere(Camera.main.transform.position, this.maxShakeDistance);
    }
  }
}
