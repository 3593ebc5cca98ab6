/// <summary>
/// Internal static class holding only an empty, private, nested static class.
/// </summary>
internal static class AssemblyLoader
{
	private static class AssemblyIndex
	{
	}
}
