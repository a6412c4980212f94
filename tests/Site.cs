/*
 * Test helper: the site folder, and one xsp4 server (the stand-in in stubs/xsp4) over it on a free 127.0.0.1 port, started
 * with MONO_IOMAP=all as the README starts it, and stopped when the tests end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Samples.Precompiled.Tests
{
    /// <summary>
    /// Through the collection fixture below, one instance serves every test class in the "site"
    /// collection. Its constructor starts the server once, and Dispose stops it after the last of
    /// those tests, so those tests share both the server and LastContentType.
    /// </summary>
    public class Site : IDisposable
    {
        /// <summary>
        /// Computed once per test run, from the folder of the test binaries.
        /// </summary>
        public static readonly string Root = FindRoot();

        private readonly Process xsp;
        public readonly string BaseUrl;

        public Site()
        {
            // Port 0 makes the system pick a free loopback port. The listener is stopped straight
            // away so that the port is free for xsp4 to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            BaseUrl = "http://127.0.0.1:" + port;

            // The server lives in stubs/xsp4, beside the site folder, so the path starts from
            // Root's parent.
            string xsp4 = Path.Combine(Path.GetDirectoryName(Root), "stubs", "xsp4", "xsp4");
            // "--applications" maps the virtual root "/" onto the site folder.
            var start = new ProcessStartInfo(xsp4, "--address 127.0.0.1 --port " + port + " --nonstop --applications \"/:" + Root + "\"");
            start.UseShellExecute = false;
            // Standard output is redirected and drained by the empty handler below. This keeps the
            // server's log out of the test output, and the running reader keeps the pipe from
            // filling.
            start.RedirectStandardOutput = true;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            xsp = Process.Start(start);
            xsp.OutputDataReceived += (s, e) => { };
            xsp.BeginOutputReadLine();

            // Polls a static image up to 120 times, 500 ms apart, which is about a minute. Only a
            // WebException leads to another try; any other exception ends the constructor.
            for (int i = 0; i < 120; i++)
            {
                try { Get("/images/pix.gif"); return; }
                catch (WebException) { Thread.Sleep(500); }
            }
            // Reached only if no poll got a successful answer.
            throw new InvalidOperationException("xsp4 did not answer on " + BaseUrl);
        }

        private static string FindRoot()
        {
            // Climbs from the binary folder until a folder holds the project file, and returns the
            // site folder beside it. BaseDirectory ends in a separator, so it is trimmed first, or
            // GetDirectoryName would return the same folder, e.g. "/r/tests/bin/" is trimmed to
            // "/r/tests/bin" and climbs to "/r/tests".
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Samples.Precompiled.csproj")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return Path.Combine(dir, "site");
        }

        /// <summary>
        /// Requests a path and returns the body; a host or cookie, when given, goes in its header.
        /// Fails on any status but 200.
        /// </summary>
        public string Get(string path, string host = null, string cookie = null)
        {
            return Send(path, null, host, cookie);
        }

        /// <summary>
        /// The form must already be URL-encoded, and a non-null form is what makes Send post.
        /// </summary>
        public string Post(string path, string form, string cookie = null)
        {
            return Send(path, form, null, cookie);
        }

        private string Send(string path, string form, string host, string cookie)
        {
            var request = (HttpWebRequest)WebRequest.Create(BaseUrl + path);
            // 120000 ms, matching the minute-long start-up wait in case the first page compiles
            // slowly.
            request.Timeout = 120000;
            // Overriding the Host header makes the site see another host name while the connection
            // still goes to 127.0.0.1.
            if (host != null) request.Host = host;
            if (cookie != null) request.Headers[HttpRequestHeader.Cookie] = cookie;
            if (form != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] body = Encoding.UTF8.GetBytes(form);
                using (Stream s = request.GetRequestStream()) s.Write(body, 0, body.Length);
            }
            // GetResponse throws WebException on an error status, which is what the constructor's
            // wait loop catches.
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                // Set before the body is read. It describes only the latest request, so a test
                // reads it straight after the call it cares about.
                LastContentType = response.ContentType;
                return reader.ReadToEnd();
            }
        }

        public string LastContentType;

        public void Dispose()
        {
            // Kill runs only if the server is still running, but the wait always runs, so the
            // process has ended before the fixture is gone.
            if (!xsp.HasExited) xsp.Kill();
            xsp.WaitForExit();
        }
    }

    /// <summary>
    /// The name must match the [Collection("site")] on the test classes.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<Site>
    {
    }
}
