// Stand-in for UnityStandardAssets.ImageEffects (Unity Standard Assets, not rebuilt): camera image effects that keep their values and draw nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [RequireComponent(typeof(Camera))]
    public class PostEffectsBase : MonoBehaviour { }

    public class VignetteAndChromaticAberration : PostEffectsBase { }
    public class BloomOptimized : PostEffectsBase { }
    public class MotionBlur : MonoBehaviour { }
}

// The game's GeneralFullscreenEffect derives from this without a using: the older Standard Assets declared it in the global namespace.
[RequireComponent(typeof(Camera))]
public class ImageEffectBase : MonoBehaviour
{
    protected virtual void Start() { }
    protected virtual void OnDisable() { }
}
