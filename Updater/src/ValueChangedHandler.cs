/// <summary>
/// Callback signature for events that carry a ValueChangedArgs payload alongside the sender.
/// </summary>
public delegate void ValueChangedHandler(object sender, ValueChangedArgs e);
