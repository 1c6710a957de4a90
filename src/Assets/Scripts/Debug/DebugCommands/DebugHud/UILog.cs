using UnityEngine;
using UnityEngine.UI;

public class UILog : MonoBehaviour
{
    public Text uiText;
    public string output = string.Empty;
    public string stack = string.Empty;
    public bool specific;

    void Awake()
    {
        // Kept across scene loads so the log keeps collecting messages.
        DontDestroyOnLoad(gameObject);//this gameobject needs to be persistent between the scene changes, because we need it to keep iterating and collecting info.
    }

    void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so a disabled log stops receiving messages.
        Application.logMessageReceived += HandleLog;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= HandleLog;
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        if (!specific)
        {
            output = logString;
            stack = stackTrace;

            // Every message is appended, so the text only ever grows.
            uiText.text += "\n" + output;
        }
    }
}
