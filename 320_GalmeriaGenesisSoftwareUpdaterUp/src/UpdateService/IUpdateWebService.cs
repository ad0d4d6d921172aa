#pragma warning disable 1591

namespace Galmeria.Genesis.SoftwareUpdater.UpdateController.UpdateService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="UpdateService.IUpdateWebService")]
    public interface IUpdateWebService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUpdateWebService/CheckForUpdate", ReplyAction="http://tempuri.org/IUpdateWebService/CheckForUpdateResponse")]
        string CheckForUpdate(Galmeria.Genesis.SoftwareUpdater.Common.UpdateRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IUpdateWebService/CheckForUpdate", ReplyAction="http://tempuri.org/IUpdateWebService/CheckForUpdateResponse")]
        System.IAsyncResult BeginCheckForUpdate(Galmeria.Genesis.SoftwareUpdater.Common.UpdateRequest request, System.AsyncCallback callback, object asyncState);
        
        string EndCheckForUpdate(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IUpdateWebService/InsertStatistics", ReplyAction="http://tempuri.org/IUpdateWebService/InsertStatisticsResponse")]
        void InsertStatistics(System.Guid clientId, string collectorDataXml);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IUpdateWebService/InsertStatistics", ReplyAction="http://tempuri.org/IUpdateWebService/InsertStatisticsResponse")]
        System.IAsyncResult BeginInsertStatistics(System.Guid clientId, string collectorDataXml, System.AsyncCallback callback, object asyncState);
        
        void EndInsertStatistics(System.IAsyncResult result);
    }
}

#pragma warning restore 1591
