// Stand-in for UnityStandardAssets.CrossPlatformInput (Unity Standard Assets, not rebuilt): reads the stand-in Input.
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    /// <summary>
    /// Wraps Input only; the real manager also takes Joystick and TiltInput axes.
    /// </summary>
    public static class CrossPlatformInputManager
    {
        public static float GetAxis(string name) => Input.GetAxis(name);
        public static bool GetButton(string name) => Input.GetButton(name);
        public static bool GetButtonDown(string name) => Input.GetButtonDown(name);
        public static bool GetButtonUp(string name) => Input.GetButtonUp(name);
        public static Vector3 mousePosition => Input.mousePosition;
    }

    public class TiltInput : MonoBehaviour
    {
        public float fullTiltAngle = 25f;
        public float centreAngleOffset;
    }

    public class Joystick : MonoBehaviour { }
}
