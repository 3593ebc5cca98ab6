/// <summary>
/// Void callback taking sender and r; not implicitly convertible to ProgressHandler despite
/// matching parameters.
/// </summary>
public delegate void ResultHandler(object sender, r e);
