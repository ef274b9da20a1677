// Stand-in for UnityEngine.WWWForm: builds a urlencoded body, or a multipart one once binary data is added.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string name, byte[] value, string fileName, string mime)> fields = new List<(string, byte[], string, string)>();
        readonly string boundary = Guid.NewGuid().ToString("N");
        bool multipart;

        public void AddField(string fieldName, string value) => fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, "text/plain; charset=\"utf-8\""));

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            multipart = true;
            fields.Add((fieldName, contents, fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = multipart ? $"multipart/form-data; boundary=\"{boundary}\"" : "application/x-www-form-urlencoded"
        };

        public byte[] data
        {
            get
            {
                var s = new MemoryStream();
                void Put(string text) { var b = Encoding.UTF8.GetBytes(text); s.Write(b, 0, b.Length); }
                if (!multipart)
                {
                    for (int i = 0; i < fields.Count; i++)
                        Put((i > 0 ? "&" : "") + Uri.EscapeDataString(fields[i].name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(fields[i].value)));
                    return s.ToArray();
                }
                foreach (var f in fields)
                {
                    Put($"--{boundary}\r\nContent-Type: {f.mime}\r\nContent-Disposition: form-data; name=\"{f.name}\"");
                    if (f.fileName != null) Put($"; filename=\"{f.fileName}\"");
                    Put("\r\n\r\n");
                    s.Write(f.value, 0, f.value.Length);
                    Put("\r\n");
                }
                Put($"--{boundary}--\r\n");
                return s.ToArray();
            }
        }
    }
}
