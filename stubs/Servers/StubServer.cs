// Base of the two replacement servers: answers each request on 127.0.0.1 with JSON.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;

namespace Servers
{
    public abstract class StubServer
    {
        private readonly HttpListener _listener = new HttpListener();

        protected StubServer(int port)
        {
            Address = "http://127.0.0.1:" + (port == 0 ? FreePort() : port) + "/";
            _listener.Prefixes.Add(Address);
            _listener.Start();
            Task.Run(Listen);
        }

        public string Address { get; private set; }

        /// <summary>
        /// The answer to a path and its query and form fields; an UnauthorizedAccessException answers 401,
        /// any other exception 404.
        /// </summary>
        protected abstract object Answer(string path, NameValueCollection fields);

        private async Task Listen()
        {
            while (true)
            {
                var context = await _listener.GetContextAsync();
                _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            var fields = HttpUtility.ParseQueryString(context.Request.Url.Query);
            using (var reader = new StreamReader(context.Request.InputStream))
                fields.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));

            object answer = null;
            try
            {
                answer = Answer(context.Request.Url.AbsolutePath, fields);
            }
            catch (UnauthorizedAccessException)
            {
                context.Response.StatusCode = 401;
            }
            catch (Exception)
            {
                context.Response.StatusCode = 404;
            }

            var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
