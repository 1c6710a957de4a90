// Stand-in for UnityEngine (the Unity engine, not rebuilt): canvases and canvas groups; they keep their values and draw nothing.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public bool overrideSorting;
        public static void ForceUpdateCanvases() { }
        // screen position of a world point drawn on this canvas (overlay canvases use screen pixels as world units)
        internal Vector3 ToScreen(Vector3 world) => renderMode == RenderMode.ScreenSpaceOverlay || (worldCamera == null && renderMode == RenderMode.ScreenSpaceCamera) ? world
            : (worldCamera ?? Camera.main)?.WorldToScreenPoint(world) ?? world;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum HorizontalWrapMode { Wrap, Overflow }
}
