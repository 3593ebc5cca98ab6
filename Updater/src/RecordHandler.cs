/// <summary>
/// Callback taking sender and ResultArgs; same shape as ResultHandler, but a distinct type.
/// </summary>
public delegate void RecordHandler(object sender, ResultArgs e);
