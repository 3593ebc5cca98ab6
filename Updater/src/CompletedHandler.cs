/// <summary>
/// Callback signature for events that carry a ShortcutEventArgs payload alongside the sender.
/// </summary>
public delegate void CompletedHandler(object sender, ShortcutEventArgs e);
