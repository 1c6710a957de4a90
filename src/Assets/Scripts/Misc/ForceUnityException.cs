namespace tactical.misc
{
	public static class ForceUnityException
	{
		// Raises an error on purpose so that the crash reporting records the given breadcrumb.
		public static void GenerateUnityError(string info)
		{
			throw new System.Exception("ForceUnityException: " + info);
		}
	}
}
