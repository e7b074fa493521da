/*
 * Command-line driver for one camera. It creates the controller for the protocol in the first
 * argument and takes the port name from the second. It then reads an optional port number and an
 * optional user name and password, opens the camera and sends the remaining arguments as commands
 * in order. It returns 1 for too few arguments, 2 if the camera did not open and 0 otherwise.
 */
using System;
using DRALETO.Encoder.Utils;

namespace CameraCommand
{
    /// <summary>
    /// Example for the camera library: creates the controller of a protocol, opens it, sends each
    /// command given, closes it and prints what it did.
    /// Usage: CameraCommand protocol port [port number] [user password] command...
    /// </summary>
    internal class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("Usage: CameraCommand protocol port [port number] [user password] command...");
                Console.WriteLine("Commands: " + string.Join(", ", Enum.GetNames(typeof(CameraControl.Command))));
                return 1;
            }

            var camera = CameraControl.Create(args[0]);
            camera.PortName = args[1];
            int next = 2;
            int portNumber;
            // An integer third argument becomes the port number. The length check above guarantees
            // that args[2] exists.
            if (int.TryParse(args[next], out portNumber))
            {
                camera.PortNumber = portNumber;
                next++;
            }

            CameraControl.Command command;
            // Two arguments become the user name and password only if at least two remain and the
            // first is not a command name. With "Visca COM1 Home", next is 2 and 3 < 3 fails, so
            // Home is sent.
            if (next + 1 < args.Length && !Enum.TryParse(args[next], out command))
            {
                camera.UserName = args[next];
                camera.Password = args[next + 1];
                next += 2;
            }

            camera.Open();
            Console.WriteLine("Opened " + camera.GetType().Name + " on " + camera.PortName + " port number " + camera.PortNumber + ": " + (camera.IsOpen ? "open" : "not open"));
            if (!camera.IsOpen)
            {
                return 2;
            }

            for (; next < args.Length; next++)
            {
                // Enum.Parse throws on a name that is not a command, which ends the run before
                // Close.
                command = (CameraControl.Command)Enum.Parse(typeof(CameraControl.Command), args[next]);
                camera.SendCommand(command);
                Console.WriteLine("Sent " + command);
            }

            camera.Close();
            Console.WriteLine("Closed");
            return 0;
        }
    }
}
