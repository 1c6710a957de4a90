/*
 * Reports whether the first of the dialog's buttons was clicked.
 */
namespace tactical.misc.message
{
	public class CustomDialog : BaseDialog
	{
		public bool Button1Pressed
		{
			get { return PressedButton == 1; }
		}
	}
}
