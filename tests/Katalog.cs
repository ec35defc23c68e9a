/*
 * Starts the catalogue server, Katalog.dll, as a separate dotnet process on a loopback port chosen
 * when the instance is created. The constructor blocks until the child writes its first output
 * line and then drains the rest of its output. Dispose kills the process and waits for it to exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace ZendaRia.Tests
{
    /// <summary>
    /// The catalogue replacement of stubs/katalog, started on a free port of 127.0.0.1.
    /// </summary>
    public sealed class Katalog : IDisposable
    {
        readonly Process process;

        /// <summary>
        /// Computed once per instance, so the port passed to the child and the address tests use
        /// are the same.
        /// </summary>
        public string Url { get; } = "http://127.0.0.1:" + FreePort();

        public Katalog()
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(System.AppContext.BaseDirectory, "Katalog.dll") + " " + new Uri(Url).Port)
            {
                RedirectStandardOutput = true
            };
            process = Process.Start(start);
            // Blocks until the child prints its first line, which the constructor treats as the
            // sign that the server is up.
            process.StandardOutput.ReadLine();
            // Left unawaited; it keeps reading the redirected output so the pipe cannot fill and
            // stall the child.
            process.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
        }

        public static int FreePort()
        {
            // Port 0 makes the operating system pick an unused port, which is read back and
            // released.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }
}
