namespace Veltelio.Utility;

using System;
using System.Windows.Input;

/// <summary>
/// Carries the key of a raw key event.
/// </summary>
public class RawKeyEventArgs : EventArgs
{
    public RawKeyEventArgs(Key key)
    {
        Key = key;
    }

    public Key Key { get; private set; }
}
