/*
 * A write-only Stream that turns each written chunk into one trace line at Verbose level. Every
 * read, seek and length member throws NotSupportedException.
 */
using System;
using System.IO;
using System.Text;
using Trace = Evdador.Diagnostics.Trace;

namespace Evdador.Podium.Config.Interface
{
	/// <summary>
	/// A write-only stream that puts the text written to it in the trace log, e.g. an FTP
	/// conversation.
	/// </summary>
	public class FtpLogStream : Stream
	{
		public override bool CanRead
		{
			get { return false; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			get { return true; }
		}

		public override long Length
		{
			get { throw new NotSupportedException(); }
		}

		public override long Position
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			// The bytes are decoded as UTF-8 and trailing whitespace is trimmed, so "220
			// Ready\r\n" is logged as "220 Ready".
			Trace.WriteLine(Encoding.UTF8.GetString(buffer, offset, count).TrimEnd());
		}

		public override void Flush()
		{
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}
	}
}
