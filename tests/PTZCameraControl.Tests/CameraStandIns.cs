/*
 * Provides three fake camera endpoints on the local machine: a serial line made by running socat
 * to join two pseudo-terminals, a UDP socket and a small HTTP server. Each is set up in its
 * constructor and gives the code under test somewhere to send to, as a device path, a port or an
 * address. The test then reads back what was sent, and Dispose tears the endpoint down. Reads
 * block with a limit: up to three seconds per serial read and ten seconds for UDP. HTTP requests
 * wait in a queue that a background thread fills, and NextRequest waits up to three seconds for
 * each.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PTZCameraControl.Tests
{
    /// <summary>
    /// A serial cable stand-in: a socat pseudo-terminal pair. The camera class opens CameraEnd;
    /// the test reads what arrives at the other end. Needs stubs/serial's library in LD_PRELOAD.
    /// </summary>
    internal sealed class SerialPair : IDisposable
    {
        /// <summary>
        /// The socat process that joins the two pseudo-terminals; Dispose kills it.
        /// </summary>
        private readonly Process socat;
        private readonly SerialPort reader;
        private readonly string folder;

        public SerialPair()
        {
            // A new folder for each instance holds the two links socat creates, so pairs don't
            // collide and Dispose can remove both by deleting the folder.
            folder = Path.Combine(Path.GetTempPath(), "serialpair-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            CameraEnd = Path.Combine(folder, "camera");
            var readerEnd = Path.Combine(folder, "reader");
            // socat makes two raw pseudo-terminals without echo and links them at the two paths,
            // so bytes written to one come out of the other.
            socat = Process.Start(new ProcessStartInfo("socat",
                "pty,raw,echo=0,link=" + CameraEnd + " pty,raw,echo=0,link=" + readerEnd) { UseShellExecute = false });
            // socat creates the links asynchronously, so this polls up to 100 times at 50 ms
            // (about five seconds) until both exist. If they never appear, the loop just ends and
            // the code goes on to open the port anyway.
            for (int i = 0; i < 100 && !(File.Exists(CameraEnd) && File.Exists(readerEnd)); i++)
            {
                Thread.Sleep(50);
            }
            // Each Read on this end waits at most 3000 ms before SerialPort throws
            // TimeoutException, so a test fails instead of hanging when nothing is sent.
            reader = new SerialPort(readerEnd, 9600, Parity.None, 8, StopBits.One) { ReadTimeout = 3000 };
            reader.Open();
        }

        public string CameraEnd { get; private set; }

        public byte[] Read(int count)
        {
            var buffer = new byte[count];
            int read = 0;
            // A serial Read can return fewer bytes than asked for, so this keeps filling the rest
            // of the buffer until exactly count bytes are in. For example, a count of 5 might
            // arrive as 3 and then 2.
            while (read < count)
            {
                read += reader.Read(buffer, read, count - read);
            }
            return buffer;
        }

        /// <summary>
        /// Waits a moment, then gives whatever has arrived.
        /// </summary>
        public byte[] ReadPending()
        {
            // Half a second gives the camera side time to finish writing before BytesToRead is
            // sampled; bytes that arrive later stay for the next read.
            Thread.Sleep(500);
            var buffer = new byte[reader.BytesToRead];
            return buffer.Length == 0 ? buffer : Read(buffer.Length);
        }

        public void Dispose()
        {
            // Closes this end first, then waits for socat to exit before the folder holding its
            // links is deleted.
            reader.Close();
            if (!socat.HasExited)
            {
                socat.Kill();
            }
            socat.WaitForExit();
            Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// A UDP camera stand-in on 127.0.0.1 that records each datagram.
    /// </summary>
    internal sealed class UdpStandIn : IDisposable
    {
        /// <summary>
        /// Port 0 asks the operating system for any free loopback port; Port reads back which one
        /// it picked.
        /// </summary>
        private readonly UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));

        public UdpStandIn()
        {
            // Receive throws a SocketException if no datagram arrives within ten seconds, instead
            // of blocking forever.
            udp.Client.ReceiveTimeout = 10000;
        }

        public int Port { get { return ((IPEndPoint)udp.Client.LocalEndPoint).Port; } }

        public byte[] Receive()
        {
            // Receive fills in the sender's endpoint, which is not kept.
            IPEndPoint from = null;
            return udp.Receive(ref from);
        }

        public void Dispose()
        {
            udp.Close();
        }
    }

    /// <summary>
    /// An HTTP camera stand-in on 127.0.0.1: records each request (head and body) and answers
    /// 200 with an empty body, then closes the connection.
    /// </summary>
    internal sealed class HttpStandIn : IDisposable
    {
        /// <summary>
        /// Bound to port 0 like the UDP socket, so the operating system picks a free port.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// The serving thread fills this and NextRequest drains it; the blocking collection handles
        /// the hand-over between the two threads.
        /// </summary>
        private readonly BlockingCollection<string> requests = new BlockingCollection<string>();

        public HttpStandIn()
        {
            // The listener starts before the thread, so Port and Address are valid as soon as the
            // constructor returns.
            listener.Start();
            new Thread(serve) { IsBackground = true }.Start();
        }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public string Address { get { return "127.0.0.1:" + Port; } }

        /// <summary>
        /// The next request, or null when none arrives within three seconds.
        /// </summary>
        public string NextRequest()
        {
            string request;
            return requests.TryTake(out request, 3000) ? request : null;
        }

        private void serve()
        {
            // Any exception ends this loop and the thread for good, whether Stop interrupts
            // AcceptTcpClient or a header value fails to parse.
            try
            {
                while (true)
                {
                    // Connections are handled one at a time, and each is closed after its single
                    // request and answer.
                    using (var client = listener.AcceptTcpClient())
                    using (var stream = client.GetStream())
                    {
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        var request = new StringBuilder();
                        int length = 0;
                        string line;
                        // Header lines are read up to the blank line that ends them, or to the end
                        // of the stream, and kept with CRLF endings.
                        while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                        {
                            request.Append(line).Append("\r\n");
                            if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                            {
                                // "Content-Length:" is 15 characters, so Substring(15) leaves the
                                // number: "Content-Length: 12" gives 12. Without that header the
                                // body length stays 0.
                                length = int.Parse(line.Substring(15).Trim());
                            }
                        }
                        var body = new char[length];
                        // Read may return fewer characters than asked for, so this loops until the
                        // whole body is in.
                        for (int read = 0; read < length;)
                        {
                            read += reader.Read(body, read, length - read);
                        }
                        // The recorded text is the head, a blank line, then the body.
                        request.Append("\r\n").Append(body);
                        var answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                        stream.Write(answer, 0, answer.Length);
                        // The request is queued only after the answer is written; the three-second
                        // wait in NextRequest covers that gap.
                        requests.Add(request.ToString());
                    }
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
