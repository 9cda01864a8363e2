// Stands in for Java.Lang, Java.IO and Java.Net of Mono.Android: the HTTP download that DownloadImageTask makes, and the file that ShareFile shares.
using System;
using System.IO;
using System.Net.Http;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        /// <summary>
        /// Does nothing here; in Mono.Android, Dispose releases the Java peer.
        /// </summary>
        public void Dispose() { }
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
    }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Throwable
    {
        public IOException(string message) : base(message) { }
    }

    public class File : Java.Lang.Object
    {
        public File(string pathname) { Path = pathname; }

        public string Path { get; }
    }

    public abstract class InputStream : Java.Lang.Object
    {
        /// <summary>Bytes read into b, or -1 at the end of the stream.</summary>
        public abstract int Read(byte[] b);
        public abstract void Close();
    }

    public class FilterInputStream : InputStream
    {
        protected readonly Stream @in;

        public FilterInputStream(Stream @in) { this.@in = @in; }

        public override int Read(byte[] b)
        {
            if (b.Length == 0) return 0;
            var n = @in.Read(b, 0, b.Length);
            return n == 0 ? -1 : n;
        }

        public override void Close() => @in.Dispose();
    }

    public class BufferedInputStream : FilterInputStream
    {
        public BufferedInputStream(Stream @in, int size) : base(new BufferedStream(@in, size > 0 ? size : throw new ArgumentException("Buffer size <= 0"))) { }
    }

    public abstract class OutputStream : Java.Lang.Object
    {
        public abstract void Write(byte[] b, int off, int len);
        public virtual void Flush() { }
        public virtual void Close() { }
    }

    public class ByteArrayOutputStream : OutputStream
    {
        readonly MemoryStream buffer = new MemoryStream();

        public override void Write(byte[] b, int off, int len) => buffer.Write(b, off, len);
        public virtual byte[] ToByteArray() => buffer.ToArray();
    }
}

namespace Java.Net
{
    public sealed class URL : Java.Lang.Object
    {
        internal static readonly HttpClient Http = new HttpClient();
        internal readonly Uri Uri;

        public URL(string spec)
        {
            if (!System.Uri.TryCreate(spec, UriKind.Absolute, out Uri)) throw new MalformedURLException(spec);
        }

        public URLConnection OpenConnection() => new HttpURLConnection(this);

        /// <summary>A new GET of its own, as openConnection().getInputStream().</summary>
        public Stream OpenStream()
        {
            var connection = new HttpURLConnection(this);
            connection.Connect();
            return connection.Response.Content.ReadAsStream();
        }
    }

    public class MalformedURLException : Java.IO.IOException
    {
        public MalformedURLException(string spec) : base("no protocol: " + spec) { }
    }

    public abstract class URLConnection : Java.Lang.Object
    {
        public abstract void Connect();
        public abstract int ContentLength { get; }
    }

    sealed class HttpURLConnection : URLConnection
    {
        readonly URL url;
        internal HttpResponseMessage Response;

        internal HttpURLConnection(URL url) { this.url = url; }

        public override void Connect()
        {
            if (Response != null) return;
            Response = URL.Http.Send(new HttpRequestMessage(HttpMethod.Get, url.Uri), HttpCompletionOption.ResponseHeadersRead);
            // Java's connect() and getContentLength() do not throw on an error status; only
            // getInputStream() does. Here both throw at 400 and above.
            if ((int)Response.StatusCode >= 400) throw new Java.IO.IOException($"Server returned HTTP response code: {(int)Response.StatusCode} for URL: {url.Uri}");
        }

        public override int ContentLength
        {
            get
            {
                Connect();
                var length = Response.Content.Headers.ContentLength;
                return length == null || length > int.MaxValue ? -1 : (int)length;
            }
        }
    }
}
