/*
 * Serves the cache over TCP: the constructor resolves the listen address and builds the listener,
 * Start launches an accept thread, and each accepted client gets its own background thread. That
 * thread loops read, execute and reply until no command is read, a quit, a protocol error or an
 * I/O failure. All connection threads share the one cache context and result writer. Dispose stops
 * the listener, which ends the accept loop.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PRIVITIA.Welfare.Common.MemoryCache.Command;
using PRIVITIA.Welfare.Common.MemoryCache.Protocol;

namespace PRIVITIA.Welfare.Common.MemoryCache.Service
{
    /// <summary>
    /// Listens on the configured Listen address and Port and serves each connection on its own
    /// thread: reads a command with TextCommandReader, executes it against the cache context and
    /// answers with TextResultWriter (nothing for noreply, and quit closes the connection).
    /// Restricted commands are served to local clients only.
    /// </summary>
    public class CacheServer : IDisposable
    {
        private readonly ICacheContext _cacheContext;
        private readonly TcpListener _listener;
        private readonly IResultWriter _resultWriter = new TextResultWriter();

        public CacheServer(ICacheContext cacheContext)
        {
            _cacheContext = cacheContext;
            var address = ListenAddress(cacheContext.Configuration.Listen);
            _listener = new TcpListener(address, cacheContext.Configuration.Port);
            // DualMode is set here, before Start binds the socket, and only for the IPv6 wildcard;
            // a specific address keeps its own family.
            if (address.Equals(IPAddress.IPv6Any))
            {
                // "::" takes IPv4 clients as well
                _listener.Server.DualMode = true;
            }
        }

        /// <summary>
        /// Meaningful after Start, when it shows the bound address and port, such as the port the
        /// system chose when Port is 0.
        /// </summary>
        public IPEndPoint LocalEndpoint => (IPEndPoint)_listener.LocalEndpoint;

        public void Start()
        {
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "MemoryCache accept" }.Start();
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        private static IPAddress ListenAddress(string listen)
        {
            IPAddress address;
            if (string.IsNullOrEmpty(listen))
                return IPAddress.IPv6Any;
            // Null or empty means the IPv6 wildcard, and a literal address is used as given. Any
            // other text is resolved by DNS, and only the first address returned is used.
            return IPAddress.TryParse(listen, out address) ? address : Dns.GetHostAddresses(listen).First();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    // Stopping the listener makes the blocked accept throw one of these, which
                    // ends the loop and the accept thread.
                    return;
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            _cacheContext.Statistics.IncConnections();
            var reader = new TextCommandReader(_cacheContext);
            // The loopback test on the client's address decides whether restricted commands are
            // allowed.
            var isLocal = IPAddress.IsLoopback(((IPEndPoint)client.Client.RemoteEndPoint).Address);
            try
            {
                using (client)
                using (var stream = new BufferedStream(client.GetStream()))
                {
                    var close = false;
                    while (!close)
                    {
                        ICommand command;
                        try
                        {
                            command = reader.ReadCommand(stream);
                        }
                        catch (MemoryCacheException e)
                        {
                            // the stream is out of step with the protocol: answer and hang up
                            command = new ErrorResultCommand(e.Message);
                            close = true;
                        }
                        if (command == null)
                            break;
                        // A refused command is swapped for an error result, so it is still counted
                        // as a command and still gets a reply.
                        if (command.RestrictedCommand && !isLocal)
                            command = new ErrorResultCommand("restricted command");

                        _cacheContext.Statistics.IncCommands();
                        var result = Execute(command);
                        if (result.Status == Constants.StatusQuit)
                            break;
                        // Only CommandBase instances carry NoReply, so any other command is
                        // answered. The flush pushes the buffered reply out before the next read
                        // waits for input.
                        if ((command as CommandBase)?.NoReply != true)
                        {
                            _resultWriter.Write(stream, result);
                            stream.Flush();
                        }
                    }
                }
            }
            catch (IOException)
            {
                // the client went away
            }
            finally
            {
                _cacheContext.Statistics.DecConnections();
            }
        }

        private static Result Execute(ICommand command)
        {
            try
            {
                return command.Execute();
            }
            catch (Exception e)
            {
                // Any exception from a command becomes a server-error result carrying its message,
                // so one failing command does not end the connection.
                return new Result(string.Format("{0} {1}", Constants.StatusServerError, e.Message));
            }
        }
    }
}
