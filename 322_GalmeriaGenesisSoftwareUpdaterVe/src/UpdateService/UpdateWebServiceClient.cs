namespace Galmeria.Genesis.SoftwareUpdater.VersionManager.UpdateService
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.ServiceModel;

    /// <summary>
    /// The UpdateWebService client
    /// </summary>
    [DebuggerStepThroughAttribute()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class UpdateWebServiceClient : ClientBase<IUpdateWebService>, IUpdateWebService
    {
        /// <summary>
        /// Initializes a new instance of the UpdateWebServiceClient class
        /// </summary>
        public UpdateWebServiceClient()
        {            
        }

        /// <summary>
        /// Initializes a new instance of the UpdateWebServiceClient class
        /// </summary>
        /// <param name="endpointConfigurationName">The endpoint configurationname</param>
        public UpdateWebServiceClient(string endpointConfigurationName)
            : base(endpointConfigurationName)
        {           
        }

        /// <summary>
        /// Initializes a new instance of the UpdateWebServiceClient class
        /// </summary>
        /// <param name="endpointConfigurationName">The endpoint configurationname</param>
        /// <param name="remoteAddress">The remote address</param>
        public UpdateWebServiceClient(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {           
        }

        /// <summary>
        /// Initializes a new instance of the UpdateWebServiceClient class
        /// </summary>
        /// <param name="endpointConfigurationName">The endpoint configurationname</param>
        /// <param name="remoteAddress">The remote address</param>
        public UpdateWebServiceClient(string endpointConfigurationName, EndpointAddress remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {           
        }

        /// <summary>
        /// Initializes a new instance of the UpdateWebServiceClient class
        /// </summary>
        /// <param name="binding">The binding</param>
        /// <param name="remoteAddress">A reference to the remote endpoint</param>
        public UpdateWebServiceClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        /// <summary>
        /// Checks for update
        /// </summary>
        /// <param name="request">The request</param>
        /// <returns>The update manifest if updates were found otherwise string.empty</returns>
        public string CheckForUpdate(Galmeria.Genesis.SoftwareUpdater.Common.UpdateRequest request)
        {
            return this.Channel.CheckForUpdate(request);
        }

        /// <summary>
        /// Inserts statistics
        /// </summary>
        /// <param name="clientId">The client</param>
        /// <param name="collectorDataXml">The statistics</param>
        public void InsertStatistics(Guid clientId, string collectorDataXml)
        {
            this.Channel.InsertStatistics(clientId, collectorDataXml);
        }
    }
}
