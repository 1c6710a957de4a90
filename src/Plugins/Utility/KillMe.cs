/*
 * Counts down lifeTime seconds, then returns the object to myPool if one is set, or destroys it.
 */
using tactical.misc;
using UnityEngine;

namespace tactical.utility{
public class KillMe : MonoBehaviour {
			
		[HideInInspector]
		public GameObjectPool myPool;
		
		private float timer = 0;
		
		[SerializeField]
		private float lifeTime = 1.0f;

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
			timer = lifeTime;
		}
		
		// Update is called once per frame
		void Update () 
		{
			timer -= Time.deltaTime;
			
			if(timer <= 0)
			{
				// Reset before returning the object to the pool, since Start does not run again
				// when a pooled object is reused.
				timer = lifeTime;
				if(myPool)
				{
					myPool.ReturnPooledObj(this.gameObject);
				}
				else
				{
					Destroy(this.gameObject);
				}
			}
		}
	}
}
