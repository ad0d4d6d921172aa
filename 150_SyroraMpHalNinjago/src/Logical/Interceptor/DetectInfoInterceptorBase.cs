/*
 * Rewrites the result of a detect-info command. The raw bytes in the "data" output are decoded
 * with an operation code chosen by the command name. "data" is then replaced by a dictionary
 * holding the decoded HIID version, target UID, variables and additional information. Subclasses
 * supply only the command name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.MetaxRuntimeModel.Util;
using Syrora.MpHal.Ninjago.DetectionHelper;

namespace Syrora.MpHal.Ninjago.Logical.Interceptor
{
    public abstract class DetectInfoInterceptorBase : IHICommandResultDecodingInterceptor
    {
        private readonly IDetectInfoDecoder detectInfoDecoder;
        private readonly int operationCode;

        protected DetectInfoInterceptorBase(IDetectInfoDecoder detectInfoDecoder, string commandName)
        {
            this.detectInfoDecoder = detectInfoDecoder;
            this.CommandName = commandName;

            // The code is computed once here, so an unsupported command name throws
            // ArgumentException at construction rather than during Execute.
            this.operationCode = this.OperationCode(this.CommandName);
        }

        public string CommandName { get; }

        public async Task Execute(IHICommand command)
        {
            // If "data" is not a byte array, the `as` cast passes null to the decoder.
            var detectInformation = await this.detectInfoDecoder.DecodeDetectInformation(command.Output["data"] as byte[], this.operationCode).ConfigureAwait(false);

            var data = new Dictionary<string, object>()
            {
                { "HiidVersion", detectInformation.HiidVersion },
                { "EsPlatformTargetUid", detectInformation.EsPlatformTargetUid },
                { "Variables", detectInformation.Variables.ConvertToDictionary() },
                { "AdditionalDetectInformation", detectInformation.AdditionalDetectInformation },
            };

            command.SetOutput("data", data);
        }

        /// <summary>
        /// Maps each of the five detect_info command names to codes 0 through 4; for example
        /// "detect_info.get_hiid" gives 3.
        /// </summary>
        private int OperationCode(string commandName)
        {
            switch (commandName)
            {
                case "detect_info.get_detect_info":
                    return 0;
                case "detect_info.get_version":
                    return 1;
                case "detect_info.get_ssm_info":
                    return 2;
                case "detect_info.get_hiid":
                    return 3;
                case "detect_info.get_app_state":
                    return 4;
                default:
                    throw new ArgumentException($"Operation code is not defined for {commandName}", nameof(commandName));
            }
        }
    }
}
