/// <summary>
/// Callback taking sender and ResultArgs; same shape as RecordHandler, but a distinct type.
/// </summary>
public delegate void ResultHandler(object sender, ResultArgs e);
