/// <summary>
/// Void callback signature taking the sender object and an aj argument.
/// </summary>
public delegate void TimeoutHandler(object sender, aj e);
