// Stand-in for Facebook.Unity (the Facebook SDK, not rebuilt): initializes at once and counts app activations in memory.
namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static int AppActivations { get; private set; }
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }
        public static void ActivateApp() { if (IsInitialized) AppActivations++; }
    }
}
