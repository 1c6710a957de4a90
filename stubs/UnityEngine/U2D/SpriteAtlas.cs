// Stand-in for UnityEngine.U2D (the Unity engine, not rebuilt): sprite atlases, as blank placeholders.
namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object { }
}
