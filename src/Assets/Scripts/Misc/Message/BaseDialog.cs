/*
 * Base for dialogs built from a header, a message and numbered buttons. Only the first click
 * counts: its 1-based number stays in PressedButton.
 */
using UnityEngine;

namespace tactical.misc.message
{
	public abstract class BaseDialog : MonoBehaviour
	{
		private int pressedButton;

		public bool ButtonPressed
		{
			get { return pressedButton != 0; }
		}

		protected int PressedButton
		{
			get { return pressedButton; }
		}

		internal void Setup(string header, string message, params string[] buttonTexts)
		{
			MessageManager.CreateText(transform, "Header", header);
			MessageManager.CreateText(transform, "Message", message);
			for (int i = 0; i < buttonTexts.Length; i++)
			{
				// A fresh copy each loop pass gives every listener its own number.
				int number = i + 1;
				MessageManager.CreateButton(transform, "Button" + number, buttonTexts[i], () => Press(number));
			}
		}

		void Press(int number)
		{
			if (pressedButton == 0)
			{
				pressedButton = number;
			}
		}
	}
}
