#pragma warning disable 1591
namespace Galmeria.Genesis.SoftwareUpdater.UpdateController.UpdateService {
    using System;
    using System.ComponentModel;
    using System.ServiceModel;

    /// <summary>
    /// Client of the update web service; the statistics are sent with the event-based asynchronous
    /// call so the update check never waits for them.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class UpdateWebServiceClient : ClientBase<IUpdateWebService>, IUpdateWebService {

        private BeginOperationDelegate onBeginInsertStatisticsDelegate;
        private EndOperationDelegate onEndInsertStatisticsDelegate;
        private System.Threading.SendOrPostCallback onInsertStatisticsCompletedDelegate;

        public UpdateWebServiceClient() {
        }

        public UpdateWebServiceClient(string endpointConfigurationName) :
                base(endpointConfigurationName) {
        }

        public UpdateWebServiceClient(string endpointConfigurationName, string remoteAddress) :
                base(endpointConfigurationName, remoteAddress) {
        }

        public UpdateWebServiceClient(string endpointConfigurationName, EndpointAddress remoteAddress) :
                base(endpointConfigurationName, remoteAddress) {
        }

        public UpdateWebServiceClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) :
                base(binding, remoteAddress) {
        }

        public event EventHandler<AsyncCompletedEventArgs> InsertStatisticsCompleted;

        public string CheckForUpdate(Galmeria.Genesis.SoftwareUpdater.Common.UpdateRequest request) {
            return base.Channel.CheckForUpdate(request);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public IAsyncResult BeginCheckForUpdate(Galmeria.Genesis.SoftwareUpdater.Common.UpdateRequest request, AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCheckForUpdate(request, callback, asyncState);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string EndCheckForUpdate(IAsyncResult result) {
            return base.Channel.EndCheckForUpdate(result);
        }

        public void InsertStatistics(Guid clientId, string collectorDataXml) {
            base.Channel.InsertStatistics(clientId, collectorDataXml);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public IAsyncResult BeginInsertStatistics(Guid clientId, string collectorDataXml, AsyncCallback callback, object asyncState) {
            return base.Channel.BeginInsertStatistics(clientId, collectorDataXml, callback, asyncState);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void EndInsertStatistics(IAsyncResult result) {
            base.Channel.EndInsertStatistics(result);
        }

        private IAsyncResult OnBeginInsertStatistics(object[] inValues, AsyncCallback callback, object asyncState) {
            Guid clientId = (Guid)inValues[0];
            string collectorDataXml = (string)inValues[1];
            return this.BeginInsertStatistics(clientId, collectorDataXml, callback, asyncState);
        }

        private object[] OnEndInsertStatistics(IAsyncResult result) {
            this.EndInsertStatistics(result);
            return null;
        }

        private void OnInsertStatisticsCompleted(object state) {
            if (this.InsertStatisticsCompleted != null) {
                InvokeAsyncCompletedEventArgs e = (InvokeAsyncCompletedEventArgs)state;
                this.InsertStatisticsCompleted(this, new AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }

        public void InsertStatisticsAsync(Guid clientId, string collectorDataXml) {
            this.InsertStatisticsAsync(clientId, collectorDataXml, null);
        }

        public void InsertStatisticsAsync(Guid clientId, string collectorDataXml, object userState) {
            if (this.onBeginInsertStatisticsDelegate == null) {
                this.onBeginInsertStatisticsDelegate = new BeginOperationDelegate(this.OnBeginInsertStatistics);
            }
            if (this.onEndInsertStatisticsDelegate == null) {
                this.onEndInsertStatisticsDelegate = new EndOperationDelegate(this.OnEndInsertStatistics);
            }
            if (this.onInsertStatisticsCompletedDelegate == null) {
                this.onInsertStatisticsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnInsertStatisticsCompleted);
            }
            base.InvokeAsync(this.onBeginInsertStatisticsDelegate, new object[] {
                        clientId,
                        collectorDataXml}, this.onEndInsertStatisticsDelegate, this.onInsertStatisticsCompletedDelegate, userState);
        }
    }
}
#pragma warning restore 1591
