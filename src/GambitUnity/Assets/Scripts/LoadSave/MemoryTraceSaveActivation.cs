/*
 * Sets StorageManager.MemoryTraceEnabled from Unity's OnEnable and OnDisable callbacks, according
 * to four inspector flags. For each event the activate flag is checked first, so it wins when both
 * flags are set, and nothing changes when neither is. On non-mobile platforms, disabling always
 * turns tracing off, whatever the flags say.
 */
using UnityEngine;

namespace tactical.persistentstorage
{
	public class MemoryTraceSaveActivation : MonoBehaviour
	{
		/*
		 * Sometimes it's nice to toggle this from an editor/GUI point of view
		 */
		
		[SerializeField]
		private bool activateOnEnable;
		
		[SerializeField]
		private bool activateOnDisable;
		
		[SerializeField]
		private bool deactivateOnEnable;
		
		[SerializeField]
		private bool deactivateOnDisable;
		
		#region time to abuse Unity's lifecycle
		
		private void OnEnable()
		{
			if(this.activateOnEnable)
			{
				Debug.Log("LoadSave: MemoryTrace - activate on enable");
				StorageManager.MemoryTraceEnabled = true;
			}
			else if(this.deactivateOnEnable)
			{
				Debug.Log("LoadSave: MemoryTrace - deactivate on enable");
				StorageManager.MemoryTraceEnabled = false;
			}
		}
		
		private void OnDisable()
		{
			if(!Application.isMobilePlatform)
			{
				StorageManager.MemoryTraceEnabled = false;
				return;
			}
			if(this.activateOnDisable)
			{
				Debug.Log("LoadSave: MemoryTrace - activate on disable");
				StorageManager.MemoryTraceEnabled = true;
			}
			else if(this.deactivateOnDisable)
			{
				Debug.Log("LoadSave: MemoryTrace - deactivate on disable");
				StorageManager.MemoryTraceEnabled = false;
			}
		}
		
		#endregion
	}
}
