/*
 * Lists the modules known to a module API that support protocol number 2 and have an IMC server.
 * It also forwards IMC initialize, launch and close calls to a Noah4ModuleForImc built over the
 * same API and logger. The manager disposes the module API it was given. Dispose releases it once
 * and nulls the field, so a second call does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Office.DataProvider;
using Galmeria.Office.Noah4;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.ModuleApi;

namespace Galmeria.Office.Noah4DataAccessor
{
    public sealed class Noah4ModuleManager : IOasModuleManager, IOfficeImcAccessor, IDisposable
    {
        public Noah4ModuleManager(IModuleApi moduleApi, ILogging logging)
        {
            this.moduleApi = moduleApi;
            this.imcAccessor = new Noah4ModuleForImc(this.moduleApi, logging);
        }

        public IEnumerable<IOasModule> AvailableModules
        {
            get
            {
                // Result blocks the calling thread until the module list task completes.
                var modules = moduleApi.GetModules().Result;

                // For example, a module listing protocols 1 and 2 with a non-null IMCServer is
                // kept, while one with only protocol 1, or with no IMC server, is dropped. ToList
                // fills a new list, so each read of this property queries the API again.
                return modules
                    .Where(m =>
                        // Noah only
                        m.Protocols
                            .Any(p => p.Number == 2) &&
                        m.IMCServer != null)
                    .Select(x => new Noah4Module(x.Name, x.ModuleId))
                    .ToList();
            }
        }
        
        public void Dispose()
        {
            if (moduleApi != null)
            {
                moduleApi.Dispose();
                moduleApi = null;
            }
        }

        public ResolvedModule InitializeModuleForImc(int moduleId)
        {
            return imcAccessor.InitializeModuleForImc(moduleId);
        }

        public ImcLaunchStatus LaunchImcModule(object clientCallbackObject)
        {
            return imcAccessor.LaunchImcModule(clientCallbackObject);
        }

        public void CloseImcModule()
        {
            imcAccessor.CloseImcModule();
        }

        private IModuleApi moduleApi;
        private readonly Galmeria.Phoenix.BusinessLogic.Office.IOfficeImcAccessor imcAccessor;
    }
}
