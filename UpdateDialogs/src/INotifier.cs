/// <summary>
/// Contract with a single parameterless void Notify method; implementers define its effect.
/// </summary>
internal interface INotifier
{
    void Notify();
}
