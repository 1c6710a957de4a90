/*
 * Declares an empty component with no behaviour of its own.
 */
using UnityEngine;

namespace tactical.storeandaccount
{
  public class FirebaseInit : MonoBehaviour
  {

  }
}
