/// <summary>
/// Contract exposing a readiness check, the current item as object, and a step forward.
/// </summary>
internal interface IRecordSource
{
    bool IsReady();

    object GetCurrent();

    void Advance();
}
