/// <summary>
/// Contract for a source that reports availability, returns an object-typed value, and resets.
/// </summary>
internal interface IDataSource
{
	bool IsAvailable();

	object GetValue();

	void Reset();
}
