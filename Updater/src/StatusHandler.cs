/// <summary>
/// Callback signature for events that carry a CompletedEventArgs payload alongside the sender.
/// </summary>
public delegate void StatusHandler(object sender, CompletedEventArgs e);
