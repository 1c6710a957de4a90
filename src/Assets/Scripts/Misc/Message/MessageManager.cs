/*
 * Builds message UI at runtime: dialogs, toasts and helper objects are new GameObjects under a
 * canvas, with their texts and buttons added as children. The static Instance is set in Awake and
 * cleared in OnDestroy only by the same object. Its serialized canvas is used first, then any
 * canvas in the scene, and a new canvas is made when none exists. Each dialog is set up right
 * after it is created and is removed only through ReleaseDialog, while toasts destroy themselves
 * when their time runs out.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace tactical.misc.message
{
	public class MessageManager : MonoBehaviour
	{
		public static MessageManager Instance;

		[SerializeField]
		private Canvas canvas;

		public static bool IsInitialized
		{
			get { return Instance != null; }
		}

		void Awake()
		{
			Instance = this;
		}

		void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}

		internal static Transform CanvasRoot()
		{
			Canvas target = Instance != null && Instance.canvas != null ? Instance.canvas : FindObjectOfType<Canvas>();
			if (target == null)
			{
				target = new GameObject("MessageCanvas").AddComponent<Canvas>();
			}
			return target.transform;
		}

		internal static GameObject CreateObject(string name, Transform parent)
		{
			GameObject go = new GameObject(name);
			// Passing false keeps the local values, so the child sits at its local defaults under
			// the parent instead of keeping a world position.
			go.transform.SetParent(parent, false);
			return go;
		}

		internal static Text CreateText(Transform parent, string name, string text)
		{
			Text label = CreateObject(name, parent).AddComponent<Text>();
			label.text = text;
			return label;
		}

		internal static Button CreateButton(Transform parent, string name, string text, UnityAction onClick)
		{
			GameObject go = CreateObject(name, parent);
			go.AddComponent<Image>();
			Button button = go.AddComponent<Button>();
			CreateText(go.transform, "Text", text);
			button.onClick.AddListener(onClick);
			return button;
		}

		static T Create<T>(string name) where T : Component
		{
			return CreateObject(name, CanvasRoot()).AddComponent<T>();
		}

		public static CustomDialog CreateCustomDialog(string header, string message, string button1Text, string button2Text, bool singleButton)
		{
			CustomDialog dialog = Create<CustomDialog>("CustomDialog");
			// With singleButton set, button2Text is ignored.
			if (singleButton)
			{
				dialog.Setup(header, message, button1Text);
			}
			else
			{
				dialog.Setup(header, message, button1Text, button2Text);
			}
			return dialog;
		}

		public static YesNoDialog CreateYesNoDialog(string header, string message)
		{
			YesNoDialog dialog = Create<YesNoDialog>("YesNoDialog");
			// Button 1 gets the first localized text, which is the one YesButtonPressed checks.
			dialog.Setup(header, message, SmartLocalization.LanguageManager.Instance.GetTextValue("M315"), SmartLocalization.LanguageManager.Instance.GetTextValue("no"));
			return dialog;
		}

		public static InfoDialog CreateInfoDialog(string header, string message)
		{
			InfoDialog dialog = Create<InfoDialog>("InfoDialog");
			dialog.Setup(header, message, "OK");
			return dialog;
		}

		public static void ReleaseDialog(BaseDialog dialog)
		{
			if (dialog != null)
			{
				Destroy(dialog.gameObject);
			}
		}

		public static MessageToast CreateInfoToast(string text, float duration = 2.0f, bool fadeOut = true)
		{
			MessageToast toast = Create<MessageToast>("InfoToast");
			toast.Show(duration, fadeOut, false, text);
			return toast;
		}

		/// <summary>
		/// Error toasts never fade; with exitApplication set, the application quits when the
		/// duration runs out.
		/// </summary>
		public static MessageToast CreateErrorToast(string title, string message, string bottomText, float duration, bool exitApplication)
		{
			MessageToast toast = Create<MessageToast>("ErrorToast");
			toast.Show(duration, false, exitApplication, title, message, bottomText);
			return toast;
		}
	}
}
