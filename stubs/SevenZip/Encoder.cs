// Stand-in for the 7-Zip LZMA SDK encoder (SevenZip.Compression.LZMA.Encoder); hands on to SharpCompress' LZMA encoder.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip
{
    /// <summary>Receives the counts of bytes read and written while coding.</summary>
    public interface ICodeProgress
    {
        void SetProgress(long inSize, long outSize);
    }
}

namespace SevenZip.Compression.LZMA
{
    /// <summary>Raw LZMA encoder: the 5 property bytes come from <see cref="WriteCoderProperties"/>,
    /// the compressed data (no header) from <see cref="Code"/>.</summary>
    public class Encoder
    {
        private readonly LzmaEncoderProperties _properties = new LzmaEncoderProperties();

        public void WriteCoderProperties(Stream outStream)
        {
            using (var probe = new LzmaStream(_properties, false, new KeepOpenStream(Stream.Null)))
            {
                var properties = probe.Properties;
                outStream.Write(properties, 0, properties.Length);
            }
        }

        /// <summary>Compresses <paramref name="inSize"/> bytes of the input (all of it when negative).
        /// The output stream stays open.</summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            var target = new KeepOpenStream(outStream);
            long read = 0;
            using (var lzma = new LzmaStream(_properties, false, target))
            {
                var buffer = new byte[1 << 16];
                while (inSize < 0 || read < inSize)
                {
                    var wanted = inSize < 0 ? buffer.Length : (int)Math.Min(buffer.Length, inSize - read);
                    var count = inStream.Read(buffer, 0, wanted);
                    if (count <= 0)
                        break;
                    lzma.Write(buffer, 0, count);
                    read += count;
                    progress?.SetProgress(read, target.Written);
                }
            }
            progress?.SetProgress(read, target.Written);
        }

        /// <summary>Passes writes on and leaves the wrapped stream open when disposed.</summary>
        private sealed class KeepOpenStream : Stream
        {
            private readonly Stream _inner;

            public KeepOpenStream(Stream inner) => _inner = inner;

            public long Written { get; private set; }

            public override bool CanRead => false;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => Written; set => throw new NotSupportedException(); }
            public override void Flush() => _inner.Flush();
            public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();

            public override void Write(byte[] buffer, int offset, int count)
            {
                _inner.Write(buffer, offset, count);
                Written += count;
            }
        }
    }
}
