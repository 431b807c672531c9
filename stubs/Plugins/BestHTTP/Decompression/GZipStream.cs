// Plug-in replacement for BestHTTP: Decompression.Zlib's gzip stream, handing on to System.IO.Compression.
using System.IO;
using System.Text;

namespace BestHTTP.Decompression.Zlib
{
    public enum CompressionMode
    {
        Compress, Decompress
    }

    public class GZipStream : Stream
    {
        readonly System.IO.Compression.GZipStream m_inner;

        public GZipStream(Stream stream, CompressionMode mode)
            : this(stream, mode, false)
        {
        }

        public GZipStream(Stream stream, CompressionMode mode, bool leaveOpen)
        {
            m_inner = new System.IO.Compression.GZipStream(stream,
                mode == CompressionMode.Compress ? System.IO.Compression.CompressionMode.Compress : System.IO.Compression.CompressionMode.Decompress,
                leaveOpen);
        }

        /// <summary>Gunzips the bytes and reads them as UTF-8 text.</summary>
        public static string UncompressString(byte[] compressed)
        {
            using (MemoryStream input = new MemoryStream(compressed))
            using (GZipStream zip = new GZipStream(input, CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(zip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        public override bool CanRead { get { return m_inner.CanRead; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return m_inner.CanWrite; } }
        public override long Length { get { throw new System.NotSupportedException(); } }
        public override long Position
        {
            // Reading Position throws here, where BestHTTP's GZipStream gives the count of
            // compressed bytes passed so far: those read when decompressing, those written when
            // compressing.
            get { throw new System.NotSupportedException(); }
            set { throw new System.NotSupportedException(); }
        }

        public override int Read(byte[] buffer, int offset, int count) { return m_inner.Read(buffer, offset, count); }
        public override void Write(byte[] buffer, int offset, int count) { m_inner.Write(buffer, offset, count); }
        public override void Flush() { m_inner.Flush(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new System.NotSupportedException(); }
        public override void SetLength(long value) { throw new System.NotSupportedException(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) m_inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
