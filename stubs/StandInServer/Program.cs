// Stands in for the outside servers that cannot be reached here: aviationweather.gov's data API,
// the update server, the licence server (which refuses every activation and deactivation) and the
// crash-report endpoint. Run as: mono StandInServer.exe <port> <dataDir>
using System;
using System.IO;
using System.Net;

namespace StandInServer
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            string dataDir = args[1];

            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"Stand-in server on http://127.0.0.1:{port}/ serving {dataDir}");

            while (true)
            {
                var context = listener.GetContext();
                var request = context.Request;
                int status = Handle(request, context.Response, dataDir);
                Console.WriteLine($"{request.HttpMethod} {request.Url.PathAndQuery} {status}");
                context.Response.Close();
            }
        }

        private static int Handle(HttpListenerRequest request, HttpListenerResponse response, string dataDir)
        {
            string path = request.Url.AbsolutePath;

            // The query string is ignored here, and each feed is answered with one stored file
            // named after the last path segment. aviationweather.gov filters and formats its
            // answer by those parameters.
            if (request.HttpMethod == "GET" && path.StartsWith("/api/data/"))
                return Send(response, Path.Combine(dataDir, Path.GetFileName(path) + ".json"));

            if (request.HttpMethod == "GET" && path.StartsWith("/files/"))
                return Send(response, Path.Combine(dataDir, "files", Path.GetFileName(path)));

            if (request.HttpMethod == "POST" && (path == "/api/activate" || path == "/api/deactivate"))
                return response.StatusCode = 403;

            if (request.HttpMethod == "POST" && path == "/api/crash")
            {
                var reportDir = Path.Combine(dataDir, "crash-reports");
                Directory.CreateDirectory(reportDir);
                using (var file = File.Create(Path.Combine(reportDir, $"{DateTime.UtcNow:yyyyMMdd-HHmmss}-{Guid.NewGuid():N}.txt")))
                    request.InputStream.CopyTo(file);
                return response.StatusCode = 200;
            }

            return response.StatusCode = 404;
        }

        private static int Send(HttpListenerResponse response, string file)
        {
            if (!File.Exists(file))
                return response.StatusCode = 404;

            var bytes = File.ReadAllBytes(file);
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            return response.StatusCode;
        }
    }
}
