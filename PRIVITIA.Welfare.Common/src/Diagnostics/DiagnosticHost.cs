/*
 * One diagnostic host name with its endpoint address.
 */
namespace PRIVITIA.Welfare.Common.Diagnostics
{
    public class DiagnosticHost
    {
        public string Name { get; set; }
        public string EndpointAddress { get; set; }
    }
}
