// Stand-in for UnityEngine (the Unity engine, not rebuilt): lights, lens flares, terrains, quality and render settings; they keep their values.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float intensity = 1f;
    }
    public class Terrain : Behaviour { }
    public class LensFlare : Behaviour { }
    public static class QualitySettings
    {
        static int level = 2;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = index;
    }

    public static class RenderSettings
    {
        public static float ambientIntensity = 1f;
    }
}
