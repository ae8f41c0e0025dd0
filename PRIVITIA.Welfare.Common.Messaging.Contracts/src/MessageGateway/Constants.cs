/*
 * Holds the message gateway service namespace string as a compile-time constant.
 */
namespace PRIVITIA.Welfare.Common.MessageGateway
{
    public class Constants
    {
        public const string MessageGatewayServiceNamespace = "http://messaging.example/";
    }
}
