/*
 * Wraps an inner stream for a TcpConnection so that a failure in flush, seek, length change, read,
 * write or position set marks the connection failed and surfaces as a ConnectionException.
 * Capability and length getters pass straight through unprotected. Disposing flushes, closes and
 * drops the inner stream, swallowing errors.
 */
using System;
using System.IO;

namespace PRIVITIA.Welfare.Common.MemoryCache.Client
{
  internal class TcpConnectionStream : Stream
  {
    private readonly TcpConnection _tcpConnection;
    private Stream _stream;

    public DateTime FailedOn { get; set; }

    /// <summary>
    /// Initializes a new instance of the TcpConnectionStream class.
    /// </summary>
    public TcpConnectionStream(TcpConnection tcpConnection, Stream stream)
    {
      _tcpConnection = tcpConnection;
      _stream = stream;
    }

    public override void Flush()
    {
      // Void stream calls return a dummy true so they fit the value-returning RunProtected.
      RunProtected(() => { _stream.Flush(); return true; });
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
      return RunProtected(() => _stream.Seek(offset, origin));
    }

    public override void SetLength(long value)
    {
      RunProtected(() => { _stream.SetLength(value); return true; });
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
      return RunProtected(() => _stream.Read(buffer, offset, count));
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
      RunProtected(() => { _stream.Write(buffer, offset, count); return true; });
    }

    public override bool CanRead { get { return _stream.CanRead; } }

    public override bool CanSeek { get { return _stream.CanSeek; } }

    public override bool CanWrite { get { return _stream.CanWrite; } }

    public override long Length { get { return _stream.Length; } }

    public override long Position { get { return _stream.Position; } set { RunProtected(() => _stream.Position = value); } }

    #region Safety

    private delegate T StreamFunc<out T>();

    /// <summary>
    /// Reports any exception to the owning connection through SetFailed before rethrowing it as
    /// ConnectionException, keeping the original as inner exception.
    /// </summary>
    private T RunProtected<T>(StreamFunc<T> func)
    {
      try
      {
        return func();
      }
      catch (Exception e)
      {
        _tcpConnection.SetFailed(e);
        throw new ConnectionException(e);
      }
    }
    #endregion

    protected override void Dispose(bool disposing) {
      try 
      {
        if (disposing && _stream != null) {
          // The finally closes the stream even if Flush throws, and the outer catch discards
          // either error.
          try 
          {
             _stream.Flush();
          }
          finally
          {
             _stream.Close();
          }
        }
      }
      catch(Exception) { /* no-op */ }
      
      try
      {
        _stream = null;
        base.Dispose(disposing);
      }
      catch(Exception) { /* no-op */ }
    }
  }
}
