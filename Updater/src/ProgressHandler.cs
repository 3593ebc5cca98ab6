/// <summary>
/// Callback signature for events that carry a ProgressArgs payload alongside the sender.
/// </summary>
public delegate void ProgressHandler(object sender, ProgressArgs e);
