/*
 * Stores register requests as one XML file per update uid in a "Requests" folder. The folder sits
 * under the configured common application data directory, or next to the executing assembly when
 * that setting is null or empty. The constructor works out the folder and creates it, so
 * construction can throw, and later calls expect it to exist. Create and Delete map an update id
 * to a file path through GetFilePath. ReadAll deserializes every file in the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.RegisterRequestRetry
{
    [Export(typeof(IRequestFileHandler), IsSingleton = true)]
    internal class RequestFileHandler : IRequestFileHandler, ILoggable
    {
        private const string FolderName = "Requests";

        private readonly IRequestSerializer requestSerializer;

        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public RequestFileHandler(
            IRequestSerializer requestSerializer,
            IUpgraderConfiguration configuration,
            [Instance(IsOptional = true)] ILogging<RequestFileHandler> logging = null)
        {
            this.requestSerializer = requestSerializer;
            Logging = logging;

            // calculate path for request queue folder.
            string comParentDir = configuration.CommonApplicationData;
            // Fallback example: if the assembly is at C:\app\x.dll, requests go to
            // C:\app\Requests.
            if (string.IsNullOrEmpty(comParentDir))
            {
                var assemblyLocation = this.GetType().Assembly.Location;
                var executingDir = Path.GetDirectoryName(assemblyLocation);
                // Path.GetDirectoryName returns null for a root path or a null location, so there
                // is no folder to build from.
                if (executingDir == null)
                {
                    throw new DirectoryNotFoundException(FormattableString.Invariant($"Could not find directory of executing assembly"));
                }

                this.FolderPath = Path.Combine(executingDir, FolderName);
            }
            else
            {
                this.FolderPath = Path.Combine(comParentDir, FolderName);
            }

            // Directory.CreateDirectory also creates any missing parent directories.
            if (!Directory.Exists(FolderPath))
            {
                Directory.CreateDirectory(FolderPath);
            }
        }

        private string FolderPath { get; }

        public void Create(RegisterRequest registerRequest)
        {
            // A request without an update uid cannot be given a file name, so it is not stored and
            // only a warning is logged.
            if (registerRequest.IdentificationData?.UpdateUid == null || string.IsNullOrEmpty(registerRequest.IdentificationData?.UpdateUid))
            {
                this.Log().Warn("RequestQueue.Create: UpdateUid is null or empty");
                return;
            }

            // The uid is the file name, so a request with the same uid uses the same file path.
            string filePath = this.GetFilePath(registerRequest.IdentificationData.UpdateUid);
            this.requestSerializer.Serialize(registerRequest, filePath);
        }

        public void Delete(string updateId)
        {
            string filePath = this.GetFilePath(updateId);
            // A missing file is not an error here; the call logs a warning and returns.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            else
            {
                this.Log().Warn("RequestQueue.Remove: request is not in the queue", updateId);
            }
        }

        public List<RegisterRequest> ReadAll()
        {
            // Every file in the folder is tried, whatever its extension.
            var filesPaths = Directory.GetFiles(this.FolderPath);
            var registerRequests = new List<RegisterRequest>();
            foreach (var request in filesPaths)
            {
                try
                {
                    // Each file is handled on its own, so one unreadable file does not stop the
                    // rest from loading.
                    var registerRequest = requestSerializer.Deserialize(request);
                    registerRequests.Add(registerRequest);
                }
                catch (Exception e)
                {
                    // A file that fails stays in the folder and is tried again on the next
                    // ReadAll.
                    this.Log().Error("Cannot deserialize file: " + request + ". Error message: " + e.Message);
                }
            }

            return registerRequests;
        }

        private string GetFilePath(string updateId)
        {
            // Example: update id "abc" gives FolderPath\abc.xml.
            var fileName = updateId + ".xml";
            return Path.Combine(FolderPath, fileName);
        }
    }
}
