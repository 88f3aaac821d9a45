// Stand-in for the zoo's GPX server (http://gpx.example/zoo/...), which can't be had here: a small static
// HTTP server on 127.0.0.1 that serves the sample files under zoo/ beside it. The app's URLs stay as
// they are: the phone reaches this server as its HTTP proxy (http_proxy=http://127.0.0.1:PORT).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace ZooServer
{
    public sealed class Server : IDisposable
    {
        private readonly TcpListener listener;
        private readonly string root;

        public Server(int port, string root = null)
        {
            this.root = root ?? AppContext.BaseDirectory;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(Accept);
        }

        public void Dispose() => listener.Stop();

        private async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                var request = (reader.ReadLine() ?? "").Split(' ');
                while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                // Asked as a proxy, the request line names the whole URL; asked directly, only its path.
                var path = request.Length < 2 ? "" : new Uri(new Uri("http://gpx.example"), request[1]).AbsolutePath;
                var file = Path.Combine(root, Uri.UnescapeDataString(path).TrimStart('/'));
                var found = request[0] == "GET" && path.StartsWith("/zoo/") && File.Exists(file);
                var body = found ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("Not found");
                var head = $"HTTP/1.1 {(found ? "200 OK" : "404 Not Found")}\r\nContent-Type: {(found ? "application/gpx+xml" : "text/plain")}\r\n"
                    + $"Content-Length: {body.Length}\r\nConnection: close\r\n\r\n";
                stream.Write(Encoding.ASCII.GetBytes(head));
                stream.Write(body);
            }
        }
    }
}
