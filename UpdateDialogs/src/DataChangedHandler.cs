/// <summary>
/// Void callback signature taking the sender object and a be argument.
/// </summary>
public delegate void DataChangedHandler(object sender, be e);
