/*
 * Reports whether button 1, the first localized choice, was clicked.
 */
namespace tactical.misc.message
{
	public class YesNoDialog : BaseDialog
	{
		public bool YesButtonPressed
		{
			get { return PressedButton == 1; }
		}
	}
}
