/*
 * Reuses the Onvif IP camera control as it is, except that it allows a custom port number.
 */
using System;

namespace DRALETO.Encoder.Utils
{
    public class GenericOnvifIPCameraControl : OnvifIPCameraControl, IDisposable
    {
        public GenericOnvifIPCameraControl() : base()
        {
            this.AllowCustomPortNumber = true;
        }
    }
}
