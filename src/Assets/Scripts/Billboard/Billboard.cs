/*
 * Scales a world-space object each frame by its distance to the main camera or by the camera's
 * field of view. It also turns the object toward or away from that camera, and can destroy it once
 * its child animation has played through.
 */
using UnityEngine;

public class Billboard : MonoBehaviour {

	public bool scaleCanvasByDistance = true;
	public float optimalDistance = 20.0f;

	public bool scaleCanvasByCameraFOV;
	[Header("Scale by camera fov")]
	[SerializeField]
	private float minZoomFOV = 20.0f;
	[SerializeField]
	private float maxZoomFOV = 6.0f;
	[SerializeField]
	private float sizeAtMinZoom = 1.0f;
	[SerializeField]
	private float sizeAtMaxZoom = 0.5f;

	public bool inverseFaceDirection;

	public bool destroyAfterAnimation;


	RectTransform rect;

	Vector3 startScale;

	Animator anim;

	// Use this for initialization
	void Start () {
		if(gameObject.GetComponent<RectTransform>())
		{
			rect = gameObject.GetComponent<RectTransform>();
			startScale = rect.localScale;
		}

		if(gameObject.GetComponentInChildren<Animator>())
		{
			anim = gameObject.GetComponentInChildren<Animator>();
		}
	}

	// Update is called once per frame
	void Update () {

		float scaleMultiplier = 1.0f;

		if(scaleCanvasByDistance)
		{
			float distToCamera = Vector3.Distance(transform.position, Camera.main.transform.position);
			// At the optimal distance the multiplier is 1. With the default of 20, an object 40
			// units away gets 2, so its on-screen size stays about constant.
			scaleMultiplier = distToCamera / optimalDistance;
			
		}
		else if(scaleCanvasByCameraFOV)
		{		
			// Maps the FOV onto 0..1 and blends the two sizes. With the defaults, FOV 20 gives 0
			// and size 1.0, and FOV 6 gives 1 and size 0.5.
			float percentage = 1f-((Camera.main.fieldOfView - maxZoomFOV)/(minZoomFOV - maxZoomFOV));
			scaleMultiplier = sizeAtMinZoom-(sizeAtMinZoom-sizeAtMaxZoom)*percentage;
		}

		if(rect)
		{
			rect.localScale = new Vector3(startScale.x * scaleMultiplier, startScale.y * scaleMultiplier, startScale.z * scaleMultiplier);
		}

		if(!inverseFaceDirection)
		{
			transform.LookAt(Camera.main.transform);
		}
		else
		{
			// Looks at this position mirrored away from the camera, so the forward axis points
			// away from it.
			transform.LookAt(2 * transform.position - Camera.main.transform.position);
		}

		if(destroyAfterAnimation && anim)
		{
			// A normalizedTime above 1 means the current layer-0 state has run past its first full
			// play.
			if(anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f)
			{
				Destroy(gameObject);
			}
		}

	}
}
