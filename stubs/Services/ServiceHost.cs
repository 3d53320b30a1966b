// Stand-in for the update web service and the licence server: one small HTTP server on this machine.
// Started with `dotnet run --project stubs/Services -- <port> <data folder> [<api key>]`; tests start it in-process.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Services
{
    public sealed class ServiceHost : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Thread _thread;

        public ServiceHost(int port, string dataFolder, string apiKey = null)
        {
            Port = port;
            DataFolder = dataFolder;
            ApiKey = apiKey;
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            _thread = new Thread(Loop) { IsBackground = true };
            _thread.Start();
        }

        public int Port { get; }
        public string DataFolder { get; }
        /// <summary>The update service's api-key; with none, every update request is refused.</summary>
        public string ApiKey { get; }
        public string BaseUrl => "http://127.0.0.1:" + Port + "/";

        public static void Main(string[] args)
        {
            using (var host = new ServiceHost(int.Parse(args[0]), args.Length > 1 ? args[1] : ".", args.Length > 2 ? args[2] : null))
            {
                Console.WriteLine("Services on " + host.BaseUrl);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        private void Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                var path = context.Request.Url.AbsolutePath.Trim('/');
                if (path == "test")
                    Write(context, 200, "application/json", "{\"value\":\"" + WebUtility.UrlDecode(ReadForm(context.Request, "value")) + "\"}");
                else if (!LicenceService.TryHandle(this, context, path) && !UpdateService.TryHandle(this, context, path))
                    Write(context, 404, "text/plain", "not found");
            }
            catch (Exception e)
            {
                Write(context, 500, "text/plain", e.Message);
            }
        }

        public static string ReadBody(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
                return reader.ReadToEnd();
        }

        /// <summary>The raw value of one field of a form-encoded body (or query string).</summary>
        public static string ReadForm(HttpListenerRequest request, string name)
        {
            var pairs = (request.HttpMethod == "GET" ? request.Url.Query.TrimStart('?') : ReadBody(request)).Split('&');
            foreach (var pair in pairs)
            {
                var parts = pair.Split(new[] { '=' }, 2);
                if (parts[0] == name) return parts.Length > 1 ? parts[1].Replace('+', ' ') : "";
            }
            return null;
        }

        public static void Write(HttpListenerContext context, int status, string contentType, string body)
        {
            Write(context, status, contentType, Encoding.UTF8.GetBytes(body));
        }

        public static void Write(HttpListenerContext context, int status, string contentType, byte[] body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
