// Stand-in for the itch.io "wharf/latest" endpoint that VersionNumberManager asks for the game's latest version.
// Not itch.io: a tiny HTTP server on 127.0.0.1 (a free port) that answers every GET with exactly {"latest":"x.y.z"}
// (no trailing newline: the game cuts the version out by length). It never calls any outside address.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Stubs
{
    public sealed class UpdateServer : IDisposable
    {
        private readonly HttpListener _listener;
        private int _requests;

        public string Latest { get; set; }
        public string Url { get; }
        public int Requests { get { return Volatile.Read(ref _requests); } }

        public UpdateServer(string latestVersion)
        {
            Latest = latestVersion;
            for (int attempt = 0; ; attempt++)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                string prefix = "http://127.0.0.1:" + port + "/";
                HttpListener listener = new HttpListener();
                listener.Prefixes.Add(prefix);
                try { listener.Start(); }
                catch (HttpListenerException) when (attempt < 10) { listener.Close(); continue; }
                _listener = listener;
                Url = prefix;
                break;
            }
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                try
                {
                    Interlocked.Increment(ref _requests);
                    HttpListenerResponse res = ctx.Response;
                    if (ctx.Request.HttpMethod != "GET") { res.StatusCode = 405; res.Close(); continue; }
                    byte[] body = Encoding.UTF8.GetBytes("{\"latest\":\"" + Latest + "\"}");
                    res.StatusCode = 200;
                    res.ContentType = "application/json";
                    res.ContentLength64 = body.Length;
                    res.OutputStream.Write(body, 0, body.Length);
                    res.Close();
                }
                catch (Exception) { }
            }
        }

        public void Dispose()
        {
            try { _listener.Stop(); _listener.Close(); } catch (ObjectDisposedException) { }
        }
    }
}
