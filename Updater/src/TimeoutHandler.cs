/// <summary>
/// Callback signature for events that carry a TaskEventArgs payload alongside the sender.
/// </summary>
public delegate void TimeoutHandler(object sender, TaskEventArgs e);
