/// <summary>
/// Callback signature for events that carry an OemEventArgs payload alongside the sender.
/// </summary>
public delegate void ErrorHandler(object sender, OemEventArgs e);
