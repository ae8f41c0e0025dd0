/*
 * Raises MaxItemsInObjectGraph on each operation's DataContractSerializer behavior so every
 * operation on the endpoint can serialize object graphs of any size; operations without that
 * behavior are left alone.
 */
namespace PRIVITIA.Welfare.Common.ServiceModel.IntranetProfile
{
	public static class EndpointController
	{
		public static void IncreaseOperationQuotas(System.ServiceModel.Description.ServiceEndpoint endpoint)
		{
			foreach (var operation in endpoint.Contract.Operations)
			{
				System.ServiceModel.Description.DataContractSerializerOperationBehavior behavior
					= operation.Behaviors.Find<System.ServiceModel.Description.DataContractSerializerOperationBehavior>();

				if (behavior != null)
				{
					behavior.MaxItemsInObjectGraph = int.MaxValue;
				}
			}
		}
	}
}
