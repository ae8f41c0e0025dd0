/*
 * Three versions of the artifact service contract. Each version inherits all operations of the one
 * before and adds its own under a new contract name in the same namespace. Every operation
 * declares ArtifactServiceFault as its typed fault. All three carry the same
 * ApplicationAuthorization key.
 */
using PRIVITIA.Welfare.Common.ServiceModel.V1.FaultContracts;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    /// <summary>
    /// Namespace and Name fix the contract's identity on the wire, so renaming the interface leaves
    /// the contract unchanged for clients.
    /// </summary>
    [ServiceContract(Namespace = "urn:PRIVITIA.Welfare.Common.ServiceModel.V1", Name = "ArtifactService"),
     ApplicationAuthorization(AuthorizationKey = "PRIVITIA.Welfare.Common.ArtifactService")]
    public interface IArtifactService
    {
        /// <summary>
        /// The typed fault lets clients catch FaultException&lt;ArtifactServiceFault&gt; from this
        /// call instead of a general fault.
        /// </summary>
        [OperationContract,
         FaultContract(typeof(ArtifactServiceFault))]
        CreateArtifactResponse CreateArtifact(CreateArtifactRequest request);

        [OperationContract,
        FaultContract(typeof(ArtifactServiceFault))]
        ResolveArtifactResponse ResolveArtifact(ResolveArtifactRequest request);
    }

    /// <summary>
    /// ArtifactService2.CreateArtifacts contract is an extension of IArtifactService.CreateArtifact.
    /// </summary>
    [ServiceContract(Namespace = "urn:PRIVITIA.Welfare.Common.ServiceModel.V1", Name = "ArtifactService2"),
     ApplicationAuthorization(AuthorizationKey = "PRIVITIA.Welfare.Common.ArtifactService")]
    public interface IArtifactService2 : IArtifactService
    {
        /// <summary>
        /// Batch form of artifact creation. An endpoint exposing ArtifactService2 also serves
        /// CreateArtifact and ResolveArtifact through inheritance.
        /// </summary>
        [OperationContract, FaultContract(typeof(ArtifactServiceFault))]
        CreateArtifactsResponse CreateArtifacts(CreateArtifactsRequest request);
    }

    /// <summary>ArtifactService3 contract is an extension of IArtifactService2.CreateArtifacts.</summary>
    [ServiceContract(Namespace = "urn:PRIVITIA.Welfare.Common.ServiceModel.V1", Name = "ArtifactService3"),
     ApplicationAuthorization(AuthorizationKey = "PRIVITIA.Welfare.Common.ArtifactService")]
    public interface IArtifactService3 : IArtifactService2
    {
        /// <summary>
        /// Returns the same CreateArtifactsResponse type as CreateArtifacts but takes its own
        /// request type.
        /// </summary>
        [OperationContract, FaultContract(typeof(ArtifactServiceFault))]
        CreateArtifactsResponse CreateShortLivedArtifacts(CreateShortLivedArtifactsRequest request);
    }
}
