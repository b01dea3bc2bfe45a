// Stand-in for the engine's UnityEngine.Experimental.Networking (5.x): UnityWebRequest with its
// download and upload handlers, over HttpClient (see Networking/HttpTransfer.cs). Send() hands
// back an AsyncOperation that the loop marks done once the reply is in; the reply fields are
// read from the loop thread.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Experimental.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        private readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        private HttpTransfer transfer;
        private bool finished;

        public UnityWebRequest() { }

        public UnityWebRequest(string url, string method = kHttpVerbGET)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
            : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data));
            foreach (var header in formData.headers) request.SetRequestHeader(header.Key, header.Value);
            return request;
        }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public bool isDone
        {
            get { return Poll(); }
        }

        public bool isError
        {
            get { return Poll() && transfer.Error != null && transfer.StatusCode == 0; }
        }

        public bool isHttpError
        {
            get { return Poll() && transfer.StatusCode >= 400; }
        }

        public string error
        {
            get { return Poll() && transfer.StatusCode == 0 ? transfer.Error : null; }
        }

        public long responseCode
        {
            get { return Poll() ? transfer.StatusCode : 0; }
        }

        public float downloadProgress
        {
            get { return transfer == null ? 0f : transfer.Progress; }
        }

        public void SetRequestHeader(string name, string value)
        {
            requestHeaders[name] = value;
        }

        public string GetResponseHeader(string name)
        {
            string value;
            return Poll() && transfer.ResponseHeaders.TryGetValue(name.ToUpperInvariant(), out value) ? value : null;
        }

        public AsyncOperation Send()
        {
            if (transfer != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
            var body = uploadHandler == null ? null : uploadHandler.data;
            var contentType = uploadHandler == null ? null : uploadHandler.contentType;
            transfer = new HttpTransfer(method, url, body, contentType, requestHeaders, timeout);
            var operation = new AsyncOperation();
            transfer.Completed = () =>
            {
                Poll();
                operation.isDone = true;
            };
            return operation;
        }

        public void Dispose()
        {
            if (transfer != null) transfer.Dispose();
        }

        // Hands the reply to the download handler the first time the transfer is seen done.
        private bool Poll()
        {
            if (transfer == null || !transfer.IsDone) return false;
            if (!finished)
            {
                finished = true;
                if (downloadHandler != null) downloadHandler.Receive(transfer.Bytes);
            }
            return true;
        }
    }

    public abstract class DownloadHandler : IDisposable
    {
        private byte[] received = new byte[0];

        public bool isDone { get; private set; }

        public byte[] data
        {
            get { return received; }
        }

        public string text
        {
            // The bytes are always decoded as UTF-8 here, whatever charset the reply's
            // Content-Type names; Unity picks the encoding from that header.
            get { return Encoding.UTF8.GetString(received); }
        }

        internal void Receive(byte[] bytes)
        {
            received = bytes ?? new byte[0];
            isDone = true;
        }

        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }

        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
            contentType = "application/octet-stream";
        }
    }
}
