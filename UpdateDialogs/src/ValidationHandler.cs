/// <summary>
/// Void callback signature taking the sender object and a bh argument.
/// </summary>
public delegate void ValidationHandler(object sender, bh e);
