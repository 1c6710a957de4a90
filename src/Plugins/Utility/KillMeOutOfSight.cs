using UnityEngine;

namespace tactical.utility{
public class KillMeOutOfSight : MonoBehaviour {
		
		[SerializeField]
		private float lifeTime = 1.0f;
		
		//If true this object will only be deactivated and not destroyed
		[SerializeField]
		private bool dontKillDeactivate = false;
		
		public float LifeTime {
			get {
				return lifeTime;
			}
			set {
				lifeTime = value;
			}
		}
		
		// Use this for initialization
		void Start () {
			
		}
		
		// Update is called once per frame
		void Update () 
		{
			// lifeTime itself counts down, so LifeTime reports the time left, not the starting
			// value.
			lifeTime -= Time.deltaTime;
			
			if(lifeTime <= 0)
			{
				Vector3 visableCheck = Camera.main.WorldToViewportPoint(transform.position);
				// Viewport test with a 0.2 margin on each side; z > 0 means in front of the
				// camera. After expiry this runs every frame until the object leaves view. It
				// needs Camera.main.
				bool shouldBeVisable = (visableCheck.z > 0 && visableCheck.x > -0.2f && visableCheck.x < 1.2f && visableCheck.y > -0.2f && visableCheck.y < 1.2);
				
				if(!shouldBeVisable)
				{
					if(!dontKillDeactivate)
						Destroy(gameObject);
					else
						gameObject.SetActive(false);						
				}
			}
		}
	}
}
