/*
 * Hides its own object in Awake. When InitiateRestoreProducts is called, it finds a StoreInterface
 * in the scene and passes it a new restore request; if there is none, nothing happens.
 */
using UnityEngine;

namespace tactical.storeandaccount
{
  public class RestoreIAP : MonoBehaviour
  {
    
    #region Unity callback functions
	  void Awake()
	  {
      gameObject.SetActive(false);
	  }
    #endregion

    /// <summary>
    /// Initiates the restore products.
    /// </summary>
    public void InitiateRestoreProducts()
    {
      StoreInterface storeInterface = FindObjectOfType<StoreInterface>();

      if (storeInterface != null)
      {
        StoreInterface.RestoreProductsRequest request = new StoreInterface.RestoreProductsRequest();
        storeInterface.RestoreProducts(request);
      }
    }
  }
}
