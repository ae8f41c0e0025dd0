/*
 * Sends requests to a TSS service over a single lazily opened TCP connection and reads back the
 * matching responses. A simple request wraps the serialized message with the service name and
 * three integer fields, then goes out as a header plus data, with a key derived from the message
 * length and the current time. Reading a response checks the header ID before reading the body
 * with the header's key. Each send is followed by a read on the same stream, so calls must not
 * interleave.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Velletec.TSS.Client.Abstractions;
using Velletec.TSS.Client.MessageProtocol;

namespace Velletec.TSS.Client
{
    internal class Connection : IConnection, IDisposable
    {
        protected const string CmpVersion = "5.00.000";

        /// <summary>
        /// Created on first use of the stream, so constructing a Connection opens no socket and
        /// connection errors surface from the first send or read.
        /// </summary>
        private readonly AsyncLazy<TcpClient> _client;
        private readonly string _serviceName;
        private bool _disposed;
        protected readonly string HostName;


        protected Connection(ITcpClientFactory tcpClientFactory, string hostName, int port, string serviceName)
        {
            if (tcpClientFactory == null)
            {
                throw new ArgumentNullException(nameof(tcpClientFactory));
            }
            _client = new AsyncLazy<TcpClient>(() => CreateClientAsync(tcpClientFactory, hostName, port));
            _serviceName = serviceName ?? throw new ArgumentNullException(nameof(serviceName));
            HostName = hostName;
        }
  


        /// <summary>
        /// The header key comes from the raw message length, not the length of the wrapped payload
        /// sent after it; inner fields are written with key 0.
        /// </summary>
        public async Task<SimpleMessageResponse> SendSimpleRequestAsync(MessageRequest request)
        {
            byte[] messageData = request.GetBytes();
            uint key = GenerateCryptoKey((uint)messageData.Length);

            using (MemoryStream dataStream = new MemoryStream())
            {
                MessageStream messageStream = new MessageStream(dataStream);
                messageStream.WriteLengthString(_serviceName, 0u);
                messageStream.WriteInt32(1, 0u);
                // Fixed 8192 (8 * 1024) written ahead of the message length.
                messageStream.WriteInt32(1024 * 8, 0u);
                messageStream.WriteInt32(messageData.Length, 0u);
                await messageStream.WriteDataAsync(messageData, 0);

                await SendDataAsync(ControlType.SimpleRequest, dataStream.ToArray(), key);
                // The reply is read from the same stream right after the flush, so a second
                // request sent before this read finishes could take this reply.
                return await ReadSimpleResponseAsync();            
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // Checking IsStarted avoids opening a connection just to close it; GetResult
                // blocks until a pending connect finishes and rethrows its failure.
                if (_client.IsStarted)
                {
                    _client.Task.GetAwaiter().GetResult().Dispose();
                }
            }

            _disposed = true;
        }

        protected async Task<(MessageHeader Header, byte[] Data)> ReadResponseAsync()
        {
            var stream = await GetClientStreamAsync();
            MessageStream responseStream = new MessageStream(stream);

            MessageHeader responseHeader = await responseStream.ReadHeaderAsync();
            // Any other ID throws before the body is read, leaving those bytes unread on the
            // stream.
            if (responseHeader.Id != 3141592653u)
            {
                throw new TssException($"Expected header ID {3141592653u}. Got header ID {responseHeader.Id}");
            }

            byte[] data = await responseStream.ReadDataAsync(responseHeader.Length, responseHeader.Key);
            return (responseHeader, data);
        }

        protected async Task SendDataAsync(ControlType controlType, byte[] messageData, uint key)
        {
            MessageHeader messageHeader = new MessageHeader
            {
                Control = (uint)controlType,
                Length = (uint)messageData.Length,
                Key = key
            };

            Stream stream = await GetClientStreamAsync();
            // Buffering lets header and data go out together; without FlushAsync they could stay
            // in the buffer and never reach the service.
            MessageStream requestStream = new MessageStream(new BufferedStream(stream));
            await requestStream.WriteHeaderAsync(messageHeader);
            await requestStream.WriteDataAsync(messageData, key);
            await requestStream.FlushAsync();
        }

        private static Task<TcpClient> CreateClientAsync(ITcpClientFactory tcpClientFactory, string hostName, int port)
        {
            return tcpClientFactory.CreateAsync(hostName, port);
        }

        /// <summary>
        /// For length 100 and 1,000,000 seconds since the Unix epoch, the key is 1,000,100;
        /// wraparound on overflow follows unchecked uint arithmetic.
        /// </summary>
        private static uint GenerateCryptoKey(uint length)
        {
            uint key;
            do
            {
                key = length + (uint)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
                // The key is encrypted in network byte order only to test it; the unencrypted key
                // is what gets returned.
                byte[] keyBytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)key));
                Crypt crypt = new Crypt(Crypt.TssKey);
                crypt.Encrypt(keyBytes, keyBytes.Length, 0);
                var cryptedKey = BitConverter.ToUInt32(keyBytes, 0);
                
                // A key whose encrypted form is zero is rejected, and the loop retries with a
                // fresh time until it gets a nonzero result.
                if (cryptedKey != 0)
                {
                    break;
                }
            } while (true);

            return key;
        }
        

        private async Task<Stream> GetClientStreamAsync()
        {
            var client = await _client.Task;
            return client.GetStream();
        }

                

        private async Task<SimpleMessageResponse> ReadSimpleResponseAsync()
        {
            var response = await ReadResponseAsync();
            MessageHeader responseHeader = response.Header;
            byte[] data = response.Data;

            return new SimpleMessageResponse(responseHeader, data);
        }
    }
}
