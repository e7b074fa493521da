/*
 * Delegate for handlers that take a sender and RawKeyEventArgs.
 */
namespace Veltelio.Utility;

public delegate void RawKeyEventHandler(object sender, RawKeyEventArgs args);
