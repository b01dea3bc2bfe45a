// Stand-in plumbing for the engine's web requests (WWW, UnityWebRequest): one request sent with
// HttpClient on the thread pool, counted as the loop's outside work while in flight. The loop
// thread polls it (IsDone, Progress) and, at the start of each frame, applies timeouts and runs
// the Completed callbacks of finished transfers; no engine object is touched off the loop thread.
// The shared client keeps the platform's default proxy (the standard http_proxy / https_proxy /
// no_proxy variables) unless the host sets HostProxy.Url, so a server stand-in on this machine can
// answer for the hosts the game names. file:// URLs are read from disk. Cookies are kept per host in
// the device's data folder (cookies.json), as a phone keeps them across runs of the app.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal sealed class HttpTransfer : IDisposable
    {
        private static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler { UseProxy = true, Proxy = new HostProxy(), UseCookies = false })
        {
            Timeout = System.Threading.Timeout.InfiniteTimeSpan,
        };

        private static readonly List<HttpTransfer> Active = new List<HttpTransfer>();

        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private readonly Task task;
        private readonly int timeoutSeconds;
        private long received;
        private long expected = -1;
        private string timeoutError;

        public HttpTransfer(string method, string url, byte[] body, string contentType,
            IDictionary<string, string> headers, int timeoutSeconds)
        {
            this.timeoutSeconds = timeoutSeconds;
            var headerCopy = headers == null ? new Dictionary<string, string>() : new Dictionary<string, string>(headers);
            if (Active.Count == 0)
            {
                EngineLoop.FrameStarted -= PollAll;
                EngineLoop.FrameStarted += PollAll;
            }
            Active.Add(this);
            EngineLoop.BeginOutsideWork();
            task = Task.Run(async () =>
            {
                try
                {
                    await Run(method, url, body, contentType, headerCopy);
                }
                finally
                {
                    EngineLoop.EndOutsideWork();
                }
            });
        }

        // Runs on the loop thread in the first frame that sees the transfer done.
        public Action Completed { get; set; }

        private static void PollAll()
        {
            foreach (var transfer in Active.ToArray())
            {
                if (!transfer.IsDone) continue;
                Active.Remove(transfer);
                if (transfer.Completed != null) transfer.Completed();
            }
        }

        // Read only once IsDone is true.
        public byte[] Bytes { get; private set; } = new byte[0];
        public string Error { get; private set; }
        public long StatusCode { get; private set; }
        public Dictionary<string, string> ResponseHeaders { get; } = new Dictionary<string, string>();

        // Polled from the loop; a request past its timeout is cancelled here and ends in error.
        public bool IsDone
        {
            get
            {
                if (!task.IsCompleted && timeoutSeconds > 0 && clock.Elapsed.TotalSeconds > timeoutSeconds && timeoutError == null)
                {
                    timeoutError = "Request timeout";
                    cancel.Cancel();
                }
                return task.IsCompleted;
            }
        }

        public float Progress
        {
            get
            {
                if (IsDone) return 1f;
                var total = Interlocked.Read(ref expected);
                return total <= 0 ? 0f : Mathf.Clamp01((float)Interlocked.Read(ref received) / total);
            }
        }

        public void Dispose()
        {
            if (!task.IsCompleted) cancel.Cancel();
        }

        private async Task Run(string method, string url, byte[] body, string contentType, Dictionary<string, string> headers)
        {
            try
            {
                Uri uri;
                if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out uri))
                {
                    Error = "<url> malformed";
                    return;
                }
                if (uri.IsFile)
                {
                    Bytes = await File.ReadAllBytesAsync(uri.LocalPath, cancel.Token);
                    StatusCode = 200;
                    return;
                }
                using (var request = new HttpRequestMessage(new HttpMethod(method), uri))
                {
                    if (body != null)
                    {
                        request.Content = new ByteArrayContent(body);
                        if (!string.IsNullOrEmpty(contentType))
                            request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    }
                    foreach (var header in headers)
                    {
                        if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                        {
                            request.Content.Headers.Remove(header.Key);
                            request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                    string cookies = CookieJar.Header(uri.Host);
                    if (cookies != null) request.Headers.TryAddWithoutValidation("Cookie", cookies);
                    using (var response = await Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                    {
                        if (response.Headers.TryGetValues("Set-Cookie", out var setCookies)) CookieJar.Keep(uri.Host, setCookies);
                        StatusCode = (long)response.StatusCode;
                        foreach (var header in response.Headers) ResponseHeaders[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
                        foreach (var header in response.Content.Headers) ResponseHeaders[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
                        Interlocked.Exchange(ref expected, response.Content.Headers.ContentLength ?? -1);
                        Bytes = await ReadBody(response);
                        if (!response.IsSuccessStatusCode) Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                Error = timeoutError ?? "Request aborted";
            }
            catch (Exception e)
            {
                Error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        private async Task<byte[]> ReadBody(HttpResponseMessage response)
        {
            using (var stream = await response.Content.ReadAsStreamAsync(cancel.Token))
            using (var memory = new MemoryStream())
            {
                var buffer = new byte[16384];
                int read;
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
                {
                    memory.Write(buffer, 0, read);
                    Interlocked.Add(ref received, read);
                }
                return memory.ToArray();
            }
        }
    }

    /// <summary>The device's cookies, name and value per host, in its data folder.</summary>
    internal static class CookieJar
    {
        private static readonly object Gate = new object();

        private static string FilePath => Path.Combine(Application.persistentDataPath, "cookies.json");

        private static Dictionary<string, Dictionary<string, string>> Load() => File.Exists(FilePath)
            ? Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(FilePath))
            : new Dictionary<string, Dictionary<string, string>>();

        public static string Header(string host)
        {
            lock (Gate)
            {
                return Load().TryGetValue(host, out var jar) && jar.Count > 0
                    ? string.Join("; ", jar.Select(c => c.Key + "=" + c.Value)) : null;
            }
        }

        // Each Set-Cookie's first part, name=value (its attributes are not kept).
        public static void Keep(string host, IEnumerable<string> setCookies)
        {
            lock (Gate)
            {
                var all = Load();
                if (!all.TryGetValue(host, out var jar)) all[host] = jar = new Dictionary<string, string>();
                foreach (string cookie in setCookies)
                {
                    string pair = cookie.Split(';')[0];
                    int eq = pair.IndexOf('=');
                    if (eq > 0) jar[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
                }
                File.WriteAllText(FilePath, Newtonsoft.Json.JsonConvert.SerializeObject(all));
            }
        }
    }

    /// <summary>
    /// The proxy every engine request goes through: the standard proxy variables, or the URL a host
    /// sets (a test points it at its own server stand-in, as run.sh does with http_proxy).
    /// </summary>
    public sealed class HostProxy : IWebProxy
    {
        public static string Url { get; set; }

        IWebProxy Current => string.IsNullOrEmpty(Url) ? HttpClient.DefaultProxy : new WebProxy(Url);

        public ICredentials Credentials { get; set; }

        public Uri GetProxy(Uri destination) => Current.GetProxy(destination);

        public bool IsBypassed(Uri host) => Current.IsBypassed(host);
    }
}
