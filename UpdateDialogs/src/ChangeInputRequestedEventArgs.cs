using System;
using System.Windows.Controls;

/// <summary>
/// The argument of SelectionChangedHandler: the panel the window shows next.
/// </summary>
public class ChangeInputRequestedEventArgs : EventArgs
{
    public ChangeInputRequestedEventArgs(Panel control)
    {
        Control = control;
    }

    public Panel Control { get; }
}
