// Stand-in for MLSpace (Ragdoll and Transitions asset, not rebuilt): the body part collider marker the game hands to civilians.
using UnityEngine;

namespace MLSpace
{
    public class BodyColliderScript : MonoBehaviour { }
}
