/// <summary>
/// Void callback taking sender and r; same shape as ResultHandler, but a distinct delegate type.
/// </summary>
public delegate void ProgressHandler(object sender, r e);
