namespace PRIVITIA.Welfare.Common.SysLogClient
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class SysLogWSClient : System.ServiceModel.ClientBase<SysLogWS>, SysLogWS
    {
        public SysLogWSClient()
        {
        }

        public SysLogWSClient(string endpointConfigurationName) :
                base(endpointConfigurationName)
        {
        }

        public SysLogWSClient(string endpointConfigurationName, string remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public SysLogWSClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public SysLogWSClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        public SysLogResult WriteLogItems(SysLogItem[] logItems)
        {
            return base.Channel.WriteLogItems(logItems);
        }
    }
}
