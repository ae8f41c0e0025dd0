/*
 * Classifies a host address as outside (1) or inside (2) a set of trusted network segments. An
 * empty address is rejected, and an empty segment list is replaced with a default.
 */
using System;
using PRIVITIA.Welfare.Common.Net;
using PRIVITIA.Welfare.Common.Configuration;
namespace PRIVITIA.Welfare.Common.Web.Security
{
    public class NetType
    {
        public int GetNetTypeId(string userHostAddress, string trustedNets)
        {

            if (string.IsNullOrEmpty(userHostAddress))
                throw new ArgumentException("You must specify UserHostAddress!");
            if (string.IsNullOrEmpty(trustedNets))
                trustedNets = "0.0.0.0/32";   //wan

            NetworkSegments networkSegment = new NetworkSegments(trustedNets);
            if (!networkSegment.Exists(userHostAddress))
                return 1;//wan       
            else
                return 2;//lan

        }
    }
}
