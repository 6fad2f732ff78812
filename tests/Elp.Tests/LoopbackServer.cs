/*
 * Serves files from a temp folder over plain TCP, one request per connection, on a background
 * thread. The constructor starts listening, starts the thread and only then points http_proxy at
 * the server. Dispose restores the old proxy value, stops the listener and deletes the folder.
 * Stopping the listener ends the thread's loop.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Elp.Tests
{
    /// <summary>
    /// An HTTP server on 127.0.0.1 that answers every GET, proxied or not, with the file of the
    /// same name from its folder (404 when missing). While it runs, http_proxy points at it.
    /// (HttpListener can't serve a proxied request for another host while bound to 127.0.0.1.)
    /// </summary>
    internal sealed class LoopbackServer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Captured at construction so Dispose can restore it, including an unset value.
        /// </summary>
        private readonly string oldProxy = Environment.GetEnvironmentVariable("http_proxy");
        public string Folder { get; } = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public LoopbackServer()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            Environment.SetEnvironmentVariable("http_proxy", $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}");
        }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                // After Stop, AcceptTcpClient throws, and returning ends the thread.
                try { client = listener.AcceptTcpClient(); } catch { return; }
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    // The request line is "METHOD target VERSION". A proxied target is an absolute
                    // URL, a direct one a path.
                    string[] request = (reader.ReadLine() ?? "").Split(' ');
                    // Reads and discards the headers up to the blank line that ends them.
                    while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                    string file = request.Length > 1 ? Path.Combine(Folder, Path.GetFileName(new Uri(new Uri("http://localhost/"), request[1]).AbsolutePath)) : "";
                    // A missing file gives an empty body with a 404 status.
                    byte[] body = File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
                    string status = File.Exists(file) ? "200 OK" : "404 Not Found";
                    // Connection: close plus Content-Length tell the client where the body ends.
                    // The socket is closed after one answer.
                    byte[] head = Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(body, 0, body.Length);
                }
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("http_proxy", oldProxy);
            listener.Stop();
            Directory.Delete(Folder, true);
        }
    }
}
