/*
 * Lists the serial ports that can be opened right now, keeping only the names the system reports
 * that open successfully.
 */
namespace Veltelio.Utility.Helper;

using System.Collections.Generic;
using System.IO.Ports;

public class PortUtils
{
    public static string[] GetAvailablePorts()
    {
        var portNames = new List<string>();
        var port = new SerialPort();
        var allPorts = SerialPort.GetPortNames();

        foreach (var p in allPorts)
        {
            var success = false;

            try
            {
                port.PortName = p;
                port.Open();
                success = true;
            }
            catch
            { }
            finally
            {
                // Closing in finally matters because the one SerialPort is reused, and its
                // PortName cannot be changed while it is open.
                if (port.IsOpen)
                {
                    port.Close();
                }
            }

            if (success)
            {
                portNames.Add(p);
            }
        }

        return portNames.ToArray();
    }
}
