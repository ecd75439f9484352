/*
 * Serves canned HTTP responses from a loopback HttpListener so tests can point Ditto's clients at
 * it. The constructor claims a free port and starts an accept loop. Each request is handled on its
 * own task, recorded in Requests and Bodies, and answered by the handler registered under its
 * method and path. When no handler matches, it gets a 404 with "{}". A handler returns a status,
 * body text and an optional object whose public properties become response headers. Tests register
 * routes with On, Json or File before making calls, then read the queues afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Veldalin.Ditto.Tests
{
    /// <summary>One loopback HTTP listener playing the platform API, the PDF service and the file host.</summary>
    public sealed class FakePlatform : IDisposable
    {
        /// <summary>
        /// Property names are snake-cased, so new { Id = 1 } is sent as {"id":1}.
        /// </summary>
        private static readonly JsonSerializerSettings Snake = new JsonSerializerSettings
            { ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() } };

        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Keyed by method and path only, for example "GET /rest/v1.0/me"; the headers element of
        /// the result may be null.
        /// </summary>
        private readonly Dictionary<string, Func<HttpListenerRequest, string, (int status, string body, object headers)>> _routes =
            new Dictionary<string, Func<HttpListenerRequest, string, (int, string, object)>>();

        public FakePlatform()
        {
            // Port 0 lets the OS choose a free port; the probe is stopped at once so the
            // HttpListener can bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            _listener.Start();
            // The accept loop is not awaited; it ends by itself when the listener stops.
            Task.Run(_LoopAsync);
        }

        public int Port { get; }
        public string Url => $"http://127.0.0.1:{Port}";
        /// <summary>
        /// Holds each request's key plus its query string, in arrival order; Bodies holds the
        /// matching request bodies in the same order.
        /// </summary>
        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();
        public ConcurrentQueue<string> Bodies { get; } = new ConcurrentQueue<string>();

        /// <summary>Routes on "METHOD /path" (query ignored); the last one set wins.</summary>
        public void On(string route, Func<HttpListenerRequest, string, (int, string, object)> handler) => _routes[route] = handler;

        /// <summary>
        /// Headers passed in win over total; with neither, no extra headers are sent. For example,
        /// total 5 with no headers gives a "Total: 5" header.
        /// </summary>
        public void Json(string route, object body, int total = -1, object headers = null) =>
            On(route, (r, b) => (200, JsonConvert.SerializeObject(body, Snake), headers ?? (total >= 0 ? new { Total = total } : null)));

        public void File(string route, string content) => On("GET " + route, (r, b) => (200, content, null));

        private async Task _LoopAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // GetContextAsync throws once Dispose stops the listener, and returning here ends
                // the loop.
                try { context = await _listener.GetContextAsync().ConfigureAwait(false); }
                catch { return; }
                _ = Task.Run(() => _Handle(context));
            }
        }

        private void _Handle(HttpListenerContext context)
        {
            var request = context.Request;
            // The body is read in full before routing, so it can both be recorded and be passed to
            // the handler.
            var body = new StreamReader(request.InputStream).ReadToEnd();
            var key = request.HttpMethod + " " + request.Url.AbsolutePath;
            Requests.Enqueue(key + request.Url.Query);
            Bodies.Enqueue(body);
            var (status, text, headers) = _routes.TryGetValue(key, out var handler) ? handler(request, body) : (404, "{}", null);
            context.Response.StatusCode = status;
            // Each property of the headers object becomes a header with underscores turned into
            // hyphens, so X_Rate_Limit_Remaining = 5 is sent as "X-Rate-Limit-Remaining: 5".
            foreach (var property in headers?.GetType().GetProperties() ?? new System.Reflection.PropertyInfo[0])
                context.Response.Headers[property.Name.Replace('_', '-')] = Convert.ToString(property.GetValue(headers));
            // A null body is sent as zero bytes.
            var bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
