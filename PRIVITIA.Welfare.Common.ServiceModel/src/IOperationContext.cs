using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public interface IOperationContext
    {
        #region Properties

        /// <summary>Gets the communication channel that receives method calls from a service.</summary>
        /// <returns>The communication channel.</returns>
        IContextChannel Channel { get; }

        /// <summary>Gets an <see cref="T:System.ServiceModel.IExtensionCollection`1" /> for the current <see cref="T:System.ServiceModel.OperationContext" />.</summary>
        /// <returns>A collection of <see cref="T:System.ServiceModel.OperationContext" /> extensions.</returns>
        IExtensionCollection<OperationContext> Extensions { get; }

        /// <summary>Gets a value indicating whether the <see cref="T:System.ServiceModel.OperationContext" /> has associated supporting tokens.</summary>
        /// <returns>true if the context has supporting tokens; otherwise, false.</returns>
        bool HasSupportingTokens { get; }

        /// <summary>Gets the service host that invokes the service method on the channel provided in the <see cref="T:System.Security.Principal.WindowsIdentity" />.</summary>
        /// <returns>The service host responsible for invoking service methods.</returns>
        ServiceHostBase Host { get; }

        /// <summary>Gets the message headers for messages of the current <see cref="T:System.ServiceModel.OperationContext" />.</summary>
        /// <returns>The message headers.</returns>
        MessageHeaders IncomingMessageHeaders { get; }

        /// <summary>Gets collection of <see cref="T:System.ServiceModel.Channels.MessageProperties" />-derived classes that contain protocol-specific properties for incoming messages for the current <see cref="T:System.ServiceModel.OperationContext" />.</summary>
        /// <returns>Message property collection.</returns>
        MessageProperties IncomingMessageProperties { get; }

        /// <summary>Gets the version of the incoming message for the current <see cref="T:System.ServiceModel.OperationContext" />.</summary>
        /// <returns>The <see cref="T:System.ServiceModel.Channels.MessageVersion" /> used for the message.</returns>
        MessageVersion IncomingMessageVersion { get; }

        /// <summary>Gets the <see cref="T:System.ServiceModel.InstanceContext" /> object.</summary>
        /// <returns>The <see cref="T:System.ServiceModel.InstanceContext" /> of the current <see cref="T:System.ServiceModel.OperationContext" />.</returns>
        InstanceContext InstanceContext { get; }

        /// <summary>Checks Access controls about a user context token.</summary>
        /// <returns>A boolean value.  true = yes, user context was passed, false = no, user context was NOT passed).</returns>
        bool IsUserContext { get; }

        /// <summary>Gets message headers sent by the service in reply to an incoming message for the current <see cref="T:System.ServiceModel.OperationContext" />.</summary>
        /// <returns>The message header collection.</returns>
        MessageHeaders OutgoingMessageHeaders { get; }

        /// <summary>Gets the message properties sent by the service in reply to an incoming message for the current <see cref="T:System.ServiceModel.OperationContext" />.</summary>
        /// <returns>Outgoing message properties.</returns>
        MessageProperties OutgoingMessageProperties { get; }

        /// <summary>Gets the <see cref="T:System.ServiceModel.Channels.RequestContext" /> for the <see cref="T:System.ServiceModel.OperationContext" />.</summary>
        /// <returns>The request context. </returns>
        RequestContext RequestContext { get; set; }

        /// <summary>Gets a unique identifier for a session.</summary>
        /// <returns>The string identifier.</returns>
        string SessionId { get; }

        /// <summary>Gets a collection that contains the supporting tokens specified for the <see cref="T:System.ServiceModel.OperationContext" />.</summary>
        /// <returns>A collection of <see cref="T:System.ServiceModel.Security.SupportingTokenSpecification" /> instances for each token that was passed in the message.</returns>
        ICollection<SupportingTokenSpecification> SupportingTokens { get; }
        #endregion

        #region Methods

        /// <summary>Allows a service or context to get the strongly typed version of the operation context instance.</summary>
        /// <typeparam name="T">The type of callback channel. The type must be one of the duplex callback channel types attributed in a service contract's <see cref="T:System.ServiceModel.ServiceContractAttribute" />.</typeparam>
        /// <returns>An endpoint for a duplex callback. </returns>
        T GetCallbackChannel<T>();

        /// <summary>Signals a service that an operation can be considered complete even though the session has not been closed.</summary>
        /// <exception cref="T:System.InvalidOperationException">The binding channel does not support an implicit close.  Or, the binding channel does not support a transaction flow between a service and client.</exception>
        void SetTransactionComplete();

        #endregion
    }
}
