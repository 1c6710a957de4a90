/*
 * A dialog that adds nothing to BaseDialog; MessageManager gives it one OK button.
 */
namespace tactical.misc.message
{
	public class InfoDialog : BaseDialog
	{
	}
}
