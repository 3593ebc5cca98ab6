/// <summary>
/// Void callback signature taking the sender object and a p argument.
/// </summary>
public delegate void StatusChangedHandler(object sender, p e);
