// Stand-in for the Kingdee Order100 client SDK: Kingdee.Order100.SDK.Unit (HTTP form posts, file uploads).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Kingdee.Order100.SDK.Unit
{
    public class KisDictionary : Dictionary<string, string>
    {
    }

    public class FileItem
    {
        public string FileName { get; private set; }
        public byte[] Content { get; private set; }

        public FileItem(string filePath) : this(Path.GetFileName(filePath), File.ReadAllBytes(filePath)) { }

        public FileItem(string fileName, byte[] content)
        {
            FileName = fileName;
            Content = content;
        }
    }

    public static class WebUtils
    {
        public static string DoPost(string url, IDictionary<string, string> parameters)
        {
            return DoPost(url, parameters, null, 100000, false);
        }

        // application/x-www-form-urlencoded (UTF-8), or multipart/form-data when there are files; returns the answer text.
        internal static string DoPost(string url, IDictionary<string, string> text, IDictionary<string, FileItem> files, int timeout, bool gzip)
        {
            var req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.Timeout = req.ReadWriteTimeout = timeout;
            if (gzip) req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            byte[] data;
            if (files == null || files.Count == 0)
            {
                req.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
                data = Encoding.UTF8.GetBytes(string.Join("&", text.Where(kv => kv.Value != null)
                    .Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value))));
            }
            else
            {
                string boundary = "----kis" + DateTime.Now.Ticks.ToString("x");
                req.ContentType = "multipart/form-data;charset=utf-8;boundary=" + boundary;
                var ms = new MemoryStream();
                Action<string> write = s => { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
                foreach (var kv in text.Where(kv => kv.Value != null))
                    write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + kv.Key + "\"\r\n\r\n" + kv.Value + "\r\n");
                foreach (var kv in files)
                {
                    write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + kv.Key + "\"; filename=\"" + kv.Value.FileName
                        + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                    ms.Write(kv.Value.Content, 0, kv.Value.Content.Length);
                    write("\r\n");
                }
                write("--" + boundary + "--\r\n");
                data = ms.ToArray();
            }
            using (var s = req.GetRequestStream()) s.Write(data, 0, data.Length);
            HttpWebResponse rsp;
            try { rsp = (HttpWebResponse)req.GetResponse(); }
            catch (WebException e) when (e.Response != null) { rsp = (HttpWebResponse)e.Response; }
            using (rsp)
            using (var reader = new StreamReader(rsp.GetResponseStream(), Encoding.UTF8))
            {
                string body = reader.ReadToEnd();
                if ((int)rsp.StatusCode >= 500) throw new WebException("HTTP " + (int)rsp.StatusCode + ": " + body);
                return body;
            }
        }
    }
}
