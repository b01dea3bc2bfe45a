// Stand-in for the engine's UnityEngine.WWWForm: form fields encoded as
// application/x-www-form-urlencoded, or as multipart/form-data once binary data is added.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, byte[]>> fields = new List<KeyValuePair<string, byte[]>>();
        private readonly List<string> fileNames = new List<string>();
        private readonly List<string> mimeTypes = new List<string>();
        private readonly string boundary = "----stand-in-" + Guid.NewGuid().ToString("N");
        private bool multipart;

        public void AddField(string fieldName, string value)
        {
            Add(fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null);
        }

        public void AddField(string fieldName, int value)
        {
            AddField(fieldName, value.ToString());
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            multipart = true;
            Add(fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream");
        }

        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { "Content-Type", multipart ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded" },
                };
            }
        }

        public byte[] data
        {
            get { return multipart ? Multipart() : UrlEncoded(); }
        }

        private void Add(string name, byte[] value, string fileName, string mimeType)
        {
            fields.Add(new KeyValuePair<string, byte[]>(name, value));
            fileNames.Add(fileName);
            mimeTypes.Add(mimeType);
        }

        private byte[] UrlEncoded()
        {
            var parts = new List<string>();
            foreach (var field in fields)
                parts.Add(Uri.EscapeDataString(field.Key) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(field.Value)));
            return Encoding.UTF8.GetBytes(string.Join("&", parts));
        }

        private byte[] Multipart()
        {
            using (var body = new MemoryStream())
            {
                for (var i = 0; i < fields.Count; i++)
                {
                    var head = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + fields[i].Key + "\"";
                    if (fileNames[i] != null) head += "; filename=\"" + fileNames[i] + "\"\r\nContent-Type: " + mimeTypes[i];
                    else head += "\r\nContent-Type: text/plain; charset=utf-8";
                    Write(body, head + "\r\n\r\n");
                    body.Write(fields[i].Value, 0, fields[i].Value.Length);
                    Write(body, "\r\n");
                }
                Write(body, "--" + boundary + "--\r\n");
                return body.ToArray();
            }
        }

        private static void Write(Stream stream, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
