using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.ModuleApi;

namespace Galmeria.Office.Noah4
{
    /// <summary>
    /// Noah4ModuleForImc is a IOfficeImcAccessor that provides the IModuleApi IMC functionality needed
    /// by the generic OfficeImcAccessor.
    /// </summary>
    internal class Noah4ModuleForImc : IOfficeImcAccessor, ILoggable
    {
        private readonly IModuleApi moduleApi;
        private IModule remModule;
        /// <summary>
        /// Bounds each wait on the module API; when the wait runs out the calling code carries on
        /// without the result.
        /// </summary>
        private static readonly TimeSpan ImcWaitTimeout = TimeSpan.FromMinutes(2);

        internal Noah4ModuleForImc(IModuleApi moduleApi, ILogging logging)
        {
            this.moduleApi = moduleApi;
            Logging = logging;
        }

        public ILogging Logging
        {
            get;
        }

        public void CloseImcModule()
        {
            if (remModule != null)
            {
                moduleApi.CloseIMC(remModule).Wait(ImcWaitTimeout);
            }
        }

        /// <summary>
        /// Needs a current patient, otherwise the IMC launch fails; returns an empty result when
        /// none can be obtained.
        /// </summary>
        public ResolvedModule InitializeModuleForImc(int moduleId)
        {
            //IMC KA says we need the patient id to be set here
            //see PXNOAH-33288
            var currentPatient = moduleApi.GetCurrentPatient().Result;
            //GetCurrentPatient can be null if there is no patient on screen.
            if(currentPatient == null)
            {
                //this set patient by info does nothing but trigger an update of the current patient
                moduleApi.SetPatientByInfo(null).Wait(ImcWaitTimeout);
                // Asks again because SetPatientByInfo(null) only triggers a refresh of the current
                // patient.
                var currentPatientNow = moduleApi.GetCurrentPatient().Result;
                if (currentPatientNow == null)
                {
                    //Still no patient. IMC will fail to launch, so don't bother loading a module, just return.
                    return new ResolvedModule();
                }
            }

            IModule module = null;
            // find the proper module by module id
            var moduleInfoList = moduleApi.GetModules().Result;
            foreach (var moduleInfo in moduleInfoList)
            {
                if (moduleInfo.ModuleId == moduleId)
                {
                    module = moduleInfo;
                    break;
                }
            }

            // A match replaces any earlier resolved module; when nothing matches, the previously
            // resolved module stays and is still reported.
            if (module != null)
            {
                if(remModule != null)
                {
                    this.Log().Debug("Multiple modules found!");
                }
                remModule = module;
            }

            return new ResolvedModule { ModuleName = remModule?.Name, Exists = remModule != null };
        }

        public ImcLaunchStatus LaunchImcModule(object clientCallbackObject)
        {
            if (remModule == null)
            {
                return ImcLaunchStatus.ModuleNotResolved;
            }

            try
            {
                // A timeout does not throw, so OK can be returned while the launch is still
                // running.
                moduleApi.LaunchIMC(remModule, clientCallbackObject).Wait(ImcWaitTimeout);
                return ImcLaunchStatus.OK;
            }
            catch (Exception ex)
            {
                // The failure reason is only known from the exception text, so each enum name is
                // searched for in the message.
                foreach (ImcConnectRes code in Enum.GetValues(typeof(ImcConnectRes)))
                {
                    if (ex.Message.Contains(code.ToString()))
                    {
                        this.Log().Error($"Error occurred when launching IMC: {code}", ex);
                        switch (code)
                        {

                            // Ignoring here does not return OK; the loop goes on and ends at the
                            // generic process start error.
                            case ImcConnectRes.IGNORED_MODULE_ALREADY_RUNNING:
                                //ignore
                                break;
                            case ImcConnectRes.ERR_MODULE_NOT_FOUND:
                                return ImcLaunchStatus.NoSuitableModuleFound;
                            case ImcConnectRes.ERR_SOFTWARE_ALREADY_RUNNING:
                            case ImcConnectRes.ERR_OPEN_PROCESS:
                            case ImcConnectRes.ERR_CREATE_PROCESS:
                                return ImcLaunchStatus.ErrorDuringProcessStart;
                        }
                    }
                }
                return ImcLaunchStatus.ErrorDuringProcessStart;                
            }
        }
    }
}
