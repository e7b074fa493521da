/*
 * Declares the delegate types for the framework's events; each follows the sender-plus-arguments
 * pattern, so a handler receives the raising object and an arguments object specific to that
 * event.
 */
using System;

namespace DRALETO.Framework
{
    public delegate void BasicEditEventHandler(object sender, BasicEditEventArgs args);
    public delegate void CaptureDebugEventHandler(object sender, CaptureDebugEventArgs args);
    public delegate void CaptureFrameEventHandler(object sender, CaptureFrameEventArgs args);
    /// <summary>
    /// The only delegate typed to plain EventArgs, so its handlers get no event data beyond the
    /// sender.
    /// </summary>
    public delegate void CaptureNoFrameEventHandler(object sender, EventArgs args);
    public delegate void CreateDirectoryErrorEventHandler(object sender, CreateDirectoryErrorEventArgs args);
    public delegate void PostProcessingEventHandler(object sender, PostProcessingEventArgs args);
    public delegate void SendFileEventHandler(object sender, SendFileEventArgs args);
    public delegate void SendFilesEventHandler(object sender, SendFilesEventArgs args);
    public delegate void SendSegmentEvenHandler(object sender, SendSegmentEventArgs args);
    public delegate void SlideTransitionEventHandler(object sender, SlideTransitionEventArgs args);
    public delegate void ThreadErrorEventHandler(object sender, ThreadErrorEventArgs args);
    public delegate void ThreadMessageEventHandler(object sender, ThreadMessageEventArgs args);
}
