namespace Galmeria.Genesis.SoftwareUpdater.VersionManager.UpdateService
{
    using System;
    using System.CodeDom.Compiler;
    using System.ServiceModel;

    /// <summary>
    /// Defines a WCF interface to handle creating the self update manifest
    /// </summary>
    [ServiceContractAttribute(ConfigurationName = "UpdateService.IUpdateWebService")]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IUpdateWebService
    {
        /// <summary>
        /// Checks for updates and returns the update manifest if one is found
        /// </summary>
        /// <param name="request">The update request</param>
        /// <returns>Returns the update manifest as string, or empty string if no updates were found</returns>        
        [OperationContractAttribute(
           Action = "http://tempuri.org/IUpdateWebService/CheckForUpdate",
           ReplyAction = "http://tempuri.org/IUpdateWebService/CheckForUpdateResponse")]
        string CheckForUpdate(Galmeria.Genesis.SoftwareUpdater.Common.UpdateRequest request);

        /// <summary>
        /// Inserts collector data into the system for analytics purposes
        /// </summary>
        /// <param name="clientId">The client id</param>
        /// <param name="collectorDataXml">The collector data</param>
        [OperationContractAttribute(
           Action = "http://tempuri.org/IUpdateWebService/InsertStatistics",
           ReplyAction = "http://tempuri.org/IUpdateWebService/InsertStatisticsResponse")]
        void InsertStatistics(System.Guid clientId, string collectorDataXml);
    }
}
