// Stand-in for UnityEngine.Assertions (the Unity engine, not rebuilt): runtime assertions that log failures.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
		public static void IsTrue(bool condition, string message = null) { if (!condition) Debug.LogAssertion("Assertion failed. " + message); }
	}
}
