/*
 * Empty PropertyAttribute used as a marker on inspector fields; it carries no data itself.
 */
using UnityEngine;

public class ShowOnlyAttribute : PropertyAttribute
{
	public ShowOnlyAttribute ()
	{
	}
}
