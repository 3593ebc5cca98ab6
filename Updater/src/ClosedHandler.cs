/// <summary>
/// Callback signature for events that carry a PinStateEventArgs payload alongside the sender.
/// </summary>
public delegate void ClosedHandler(object sender, PinStateEventArgs e);
