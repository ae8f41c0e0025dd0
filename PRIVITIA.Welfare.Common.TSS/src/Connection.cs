/*
 * Frames requests as a header plus payload on one stream and reads the matching reply.
 * SendSimpleRequest wraps the request with the service name and fixed fields, while SendRpcRequest
 * sends it bare. Both derive a per-message key from the request length and the current time, hand
 * the bytes to SendData, then block in ReadRespone on the same stream. Replies are matched to
 * requests only by order, so calls on one instance must not overlap. Dispose and Close both end by
 * closing the stream.
 */
using System;
using System.IO;
using System.Net;
using PRIVITIA.Welfare.Common.TSS.Exceptions;
using PRIVITIA.Welfare.Common.TSS.MessageProtocol;


namespace PRIVITIA.Welfare.Common.TSS
{
    internal class Connection : IConnection, IDisposable
    {
        // ReSharper disable InconsistentNaming
        protected const string CmpVersion = "5.00.000";
        // ReSharper restore InconsistentNaming
        private const uint ResponseHeaderId = 3141592653u;
        private readonly string _hostname;
        private readonly Stream _stream;
        private readonly string _serviceName;

        public Connection(string hostname, Stream stream, string serviceName)
        {
            _hostname = hostname;
            _stream = stream;
            _serviceName = serviceName;
        }

        public virtual void Close() => _stream.Close();

        /// <summary>
        /// Sends an simple request and gets a simple response
        /// </summary>
        /// <param name="request">The variable data part of the request</param>
        /// <returns>response</returns>
        public SimpleMessageResponse SendSimpleRequest(MessageRequest request)
        {
            byte[] requestvalue = request.GetBytes();
            // The key is computed from the request length alone, not from the length of the
            // header-wrapped payload built below.
            uint key = GenerateCryptedKey((uint)requestvalue.Length);
            var header = new MemoryStream();
            var headerstream = new MessageStream(header);
            // Payload layout: the length-prefixed service name, the values 1 and 8192, the request
            // length, then the request bytes.
            headerstream.WriteLengthString(_serviceName);
            headerstream.WriteInt32(1);
            headerstream.WriteInt32(8192);
            headerstream.WriteInt32(requestvalue.Length);
            headerstream.WriteData(requestvalue);
            SendData(ControlType.SimpleRequest, header.ToArray(), key);
            return ReadSimpleResponse();
        }

        /// <summary>
        /// Reads simple response
        /// </summary>
        /// <returns>SimpleMessageResponse</returns>
        protected SimpleMessageResponse ReadSimpleResponse()
        {
            ReadRespone(out MessageHeader header, out byte[] data);
            return new SimpleMessageResponse(header, data);
        }

        /// <summary>
        /// Sends an rpc request and gets a rpc response
        /// </summary>
        /// <param name="request">The variable data part of the request</param>
        /// <returns>RpcResponse</returns>
        public RpcResponse SendRpcRequest(MessageRequest request)
        {
            byte[] requestvalue = request.GetBytes();
            uint key = GenerateCryptedKey((uint)requestvalue.Length);
            // Unlike the simple form, the request bytes are sent without the service-name wrapper
            // and are tagged ControlType.StreamDone.
            SendData(ControlType.StreamDone, requestvalue, key);
            return ReadRpcResponse();
        }

        /// <summary>
        /// reads Rpc response
        /// </summary>
        /// <returns>RpcResponse</returns>
        private RpcResponse ReadRpcResponse()
        {
            ReadRespone(out MessageHeader header, out byte[] data);
            return new RpcResponse(header, data);
        }

        /// <summary>
        /// Reads response
        /// </summary>
        /// <param name="header"></param>
        /// <param name="data"></param>
        protected void ReadRespone(out MessageHeader header, out byte[] data)
        {
            var stream = new MessageStream(_stream);
            header = stream.ReadHeader();

            if (header.Id != ResponseHeaderId)
            {
                throw new TssException($"expected header Id {ResponseHeaderId}. got header Id {header.Id}");
            }

            // The reply's header.Length and header.Key decide how many bytes are read and how they
            // are decoded.
            data = stream.ReadData(header.Length, header.Key);
        }

        /// <summary>
        /// Sends the data of the request by prepending an pre-calculated header with length information
        /// </summary>
        /// <param name="controlType"></param>
        /// <param name="messageData"></param>
        protected void SendData(ControlType controlType, byte[] messageData, uint key)
        {
            var header = new MessageHeader
            {
                Control = (uint)controlType,
                Length = (uint)messageData.Length,
                Key = key
            };

            // Header and data are written through a BufferedStream over the shared stream, scoped
            // to this one message. The same key goes into the header and is passed to WriteData.
            using (var packetEncode = new MessageStream(new BufferedStream(_stream)))
            {
                packetEncode.WriteHeader(header);
                packetEncode.WriteData(messageData, key);
            }
        }

        private static uint GenerateCryptedKey(uint length)
        {
            uint timestamp;
            uint cryptedKey;

            do
            {
                // Example: a 40-byte request at 1,000,000 seconds after the Unix epoch gives
                // 1,000,040.
                timestamp = length + (uint)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
                // The value is put in network byte order and encrypted with a new Crypt seeded
                // with TssKey, so the result depends only on the timestamp.
                byte[] timestampBytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)timestamp));
                var crypt = new Crypt(Crypt.TssKey);
                crypt.Encrypt(timestampBytes, timestampBytes.Length);
                cryptedKey = BitConverter.ToUInt32(timestampBytes, 0);
            }
            while (cryptedKey == 0);

            // The plain timestamp is returned; the encrypted value is used only for the zero
            // check.
            return timestamp;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The stream is closed only on the disposing path; there is no finalizer here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
        }

    }
}
