// Stand-in for UnityEngine (the Unity engine, not rebuilt): immediate-mode GUI, gizmos and blits; nothing is drawn (gizmo shapes are
// recorded in Gizmos.Drawn) and no GUI control is ever pressed.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public readonly record struct Shape(string Kind, Color Color, Vector3 From, Vector3 To, float Radius);
        public static readonly System.Collections.Generic.List<Shape> Drawn = new();
        public static void DrawLine(Vector3 from, Vector3 to) => Drawn.Add(new Shape("Line", color, from, to, 0f));
        public static void DrawRay(Vector3 from, Vector3 direction) => DrawLine(from, from + direction);
        public static void DrawRay(Ray r) => DrawRay(r.origin, r.direction);
        public static void DrawSphere(Vector3 center, float radius) => Drawn.Add(new Shape("Sphere", color, center, center, radius));
        public static void DrawCube(Vector3 center, Vector3 size) => Drawn.Add(new Shape("Cube", color, center, size, 0f));
        public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect) { }
    }

    public class GUIStyleState { public Color textColor = Color.black; }
    public class GUIStyle { public int fontSize; public GUIStyleState normal = new GUIStyleState(); }
    public sealed class GUILayoutOption { internal readonly float value; internal GUILayoutOption(float v) { value = v; } }

    public static class GUI
    {
        public static void DrawTexture(Rect position, Texture image) { }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) => new GUILayoutOption(width);
        public static GUILayoutOption Height(float height) => new GUILayoutOption(height);
        /// <summary>
        /// Always false in this stub, whereas Unity's GUILayout.Button returns true on the frame
        /// the button is clicked.
        /// </summary>
        public static bool Button(string text, params GUILayoutOption[] options) => false;
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        /// <summary>
        /// Returns the value unchanged, unlike Unity, which returns the value the user drags the
        /// slider to.
        /// </summary>
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) => value;
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}
