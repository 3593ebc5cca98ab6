/// <summary>
/// Void callback signature taking the sender object and a cd argument.
/// </summary>
public delegate void CompletedHandler(object sender, cd e);
