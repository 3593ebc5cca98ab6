/// <summary>
/// Void callback signature taking the sender object and a j argument.
/// </summary>
public delegate void ErrorRaisedHandler(object sender, j e);
