/*
 * Stream that hands every call on to the stream it wraps. A BitmapImage keeps a reference to its
 * StreamSource after it has decoded the image; disposing the wrapper disposes and drops the
 * wrapped stream, so the image's bytes are freed while the image itself is still in use.
 */
using System;
using System.IO;

namespace Elp.Util
{
    /// <summary>
    /// ストリームのラッパー（Dispose時に内部ストリームを解放する）
    /// </summary>
    public class StreamWrapper : Stream
    {
        private Stream stream;

        public StreamWrapper(Stream stream)
        {
            this.stream = stream;
        }

        private Stream Inner
        {
            get
            {
                if (stream == null)
                {
                    throw new ObjectDisposedException(nameof(StreamWrapper));
                }
                return stream;
            }
        }

        public override bool CanRead => stream != null && stream.CanRead;
        public override bool CanSeek => stream != null && stream.CanSeek;
        public override bool CanWrite => stream != null && stream.CanWrite;
        public override long Length => Inner.Length;
        public override long Position { get => Inner.Position; set => Inner.Position = value; }

        public override void Flush() => Inner.Flush();
        public override int Read(byte[] buffer, int offset, int count) => Inner.Read(buffer, offset, count);
        public override long Seek(long offset, SeekOrigin origin) => Inner.Seek(offset, origin);
        public override void SetLength(long value) => Inner.SetLength(value);
        public override void Write(byte[] buffer, int offset, int count) => Inner.Write(buffer, offset, count);

        protected override void Dispose(bool disposing)
        {
            if (disposing && stream != null)
            {
                stream.Dispose();
                stream = null;
            }
            base.Dispose(disposing);
        }
    }
}
