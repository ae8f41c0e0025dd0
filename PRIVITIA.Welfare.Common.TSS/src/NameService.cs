/*
 * Queries a name service over RPC for servers of a given type, trying each configured address in
 * order until one answers. The public Lookup loops over Addresses and hands each one to the
 * private static Lookup. That method opens a connection, writes a versioned request and parses the
 * reply through ReadTnsServerInfo and ReadTnsServerAddress in wire order. The reply header and
 * every address record carry a version that must equal NameServiceProxyVersion.
 */
namespace PRIVITIA.Welfare.Common.TSS;

using System;
using System.Collections.Generic;
using System.Linq;

using PRIVITIA.Welfare.Common.TSS.Entities;
using PRIVITIA.Welfare.Common.TSS.Exceptions;
using PRIVITIA.Welfare.Common.TSS.MessageProtocol;

public class NameService : INameService
{
    /// <summary>
    /// Protocol version written first in each request and expected at the head of the reply and of
    /// every address record.
    /// </summary>
    public const int NameServiceProxyVersion = 1;

    public List<TnsServerAddress> Addresses { get; private set; }

    public NameService(IEnumerable<TnsServerAddress> addresses)
    {
        // An address without a colon gets the default port appended, and the replacement is a new
        // object holding only that Address text; addresses that already contain a colon pass
        // through unchanged.
        Addresses = [.. addresses.Select((address) => {
                if (!address.Address.Contains(":")) {
                return new TnsServerAddress { Address = $"{address.Address}:{30710}" };
                }

                return address;
            })];

        // Checked after the projection, so an empty input sequence is rejected at construction.
        if (Addresses.Count == 0)
        {
            throw new ArgumentException("no address provided");
        }
    }

    public IEnumerable<TnsServerInfo> Lookup(string type) => Lookup(type, string.Empty);

    public IEnumerable<TnsServerInfo> Lookup(string type, string filter)
    {

        // Keeps the most recent failure, so the caller sees the last address's error once every
        // address has failed.
        Exception lastEx = null;

        foreach (var address in Addresses) {
            try {
                // Only an exception moves on to the next address; a reply with a non-success
                // result returns an empty list at once.
                return Lookup(address, type, filter);
            }
            catch(Exception ex) {
                lastEx = ex;
            }
        }

        // Reached only when Addresses held no entries at call time.
        if (lastEx == null) {
            throw new InvalidOperationException("no addresses set");
        }

        throw lastEx;
    }

    private static IEnumerable<TnsServerInfo> Lookup(TnsServerAddress tnsAddress, string type, string filter)
    {
        // The using block disposes the connection on every path; results are gathered into a list
        // first, so nothing is read after it closes.
        using (var connection = new ConnectionFactory().ConnectTns(tnsAddress.Host, tnsAddress.Port))
        {
            // Request layout: version, the operation name, the type, then the filter, each string
            // length-prefixed.
            var request = new MessageRequest()
                .AppendInt32(NameServiceProxyVersion)
                .AppendLengthString("Lookup")
                .AppendLengthString($"{type}")
                .AppendLengthString(filter);
            var response = connection.SendRpcRequest(request);

            var result = response.ReadRpcResult();
            if (result == RpcResult.Success)
            {
                List<TnsServerInfo> servers = [];

                {
                    var version = response.ReadInt32();
                    if (version != NameServiceProxyVersion)
                    {
                        throw new ProtocolVersionException(NameServiceProxyVersion, version);
                    }
                }

                // After the version, the reply holds a server count, then for each server its info
                // fields, an address count and that many address records; a count of zero or less
                // yields no entries.
                var count = response.ReadInt32();
                while (count-- > 0)
                {
                    var tnsServerInfo = ReadTnsServerInfo(response);
                    servers.Add(tnsServerInfo);
                    var addrCount = response.ReadInt32();
                    while (addrCount-- > 0)
                    {
                        var serverAddress = ReadTnsServerAddress(response);
                        tnsServerInfo.Addresses.Add(serverAddress);
                    }
                }

                return servers;
            }

            return [];
        }
    }

    private static TnsServerInfo ReadTnsServerInfo(MessageResponse response)
    {
        // Initializer order is the wire read order: enabled flag, type, name, filter.
        return new TnsServerInfo
        {
            Enabled = response.ReadBool(),
            Type = response.ReadLengthString(),
            Name = response.ReadLengthString(),
            Filter = response.ReadLengthString()
        };
    }

    private static TnsServerAddress ReadTnsServerAddress(MessageResponse response)
    {
        {
            // Each address record opens with its own version field, checked like the reply header.
            var version = response.ReadInt32();
            if (version != NameServiceProxyVersion)
            {
                throw new ProtocolVersionException(NameServiceProxyVersion, version);
            }
        }

        return new TnsServerAddress
        {
            Address = response.ReadLengthString(),
            Transport = response.ReadTransportType(),
            ListenerType = response.ReadLengthString(),
            Proxy = response.ReadLengthString()
        };
    }
}
