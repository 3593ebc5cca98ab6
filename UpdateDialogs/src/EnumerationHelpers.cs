/// <summary>
/// Static class whose only member is an empty private nested static class.
/// </summary>
internal static class EnumerationHelpers
{
    private static class EnumeratorHost
    {
    }
}
