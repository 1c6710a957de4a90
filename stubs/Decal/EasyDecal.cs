// Stand-in for ch.sycoforge.Decal (Easy Decal asset, not rebuilt): a decal component that keeps its values and draws nothing.
using UnityEngine;

namespace ch.sycoforge.Decal
{
    public class EasyDecal : MonoBehaviour { }
}
