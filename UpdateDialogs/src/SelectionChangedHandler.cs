/// <summary>
/// Void callback taking the sender object and a ChangeInputRequestedEventArgs argument.
/// </summary>
public delegate void SelectionChangedHandler(object sender, ChangeInputRequestedEventArgs e);
