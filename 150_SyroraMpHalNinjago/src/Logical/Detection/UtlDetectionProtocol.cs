/*
 * Runs detect info commands against a device, either through a detection service for wireless
 * connections or through the programming protocol for wired ones. GetDetectInfoAsync first checks
 * that the device's major version is supported. It then runs the chosen command, decodes the
 * returned bytes, and returns an empty DetectInformation on NinjagoException or MediumException.
 * Command execution retries on ATT error responses. The wireless path builds a UTL operation, logs
 * it through OperationsLogger, and decodes the response back into the command, so results are read
 * from the command itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.MetaxRuntimeModel.Cbor;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.Ninjago.DetectionHelper;
using Syrora.MpHal.Ninjago.Logging;
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.Ninjago.Logical.Command;
using Syrora.MpHal.Ninjago.Protocol.UTL;

namespace Syrora.MpHal.Ninjago.Logical.Detection
{
    internal class UtlDetectionProtocol : DetectionProtocol, IDetectionProtocol
    {
        private readonly IHiidFactory hiidFactory;
        private readonly bool isWireless;
        private readonly IMediumService mediumService;
        private readonly string connectionId;
        private readonly string port;
        private readonly ProgrammingProtocol programmingProtocol;
        private readonly IHICommandEventFactory detectInfoCommandFactory;
        private readonly IDetectInfoService detectInfoService;
        private readonly CborSerializer cborSerializer;
        private readonly DetectInfoDecoder detectInfoDecoder;

        public UtlDetectionProtocol(string connectionId, string port, IMediumService mediumService, ProgrammingProtocol programmingProtocol, IHiidFactory hiidFactory, IHICommandEventFactoryProvider commandEventFactoryProvider, bool isWireless)
            : base(connectionId, port, mediumService)
        {
            this.connectionId = connectionId;
            this.port = port;
            this.mediumService = mediumService;
            this.programmingProtocol = programmingProtocol;
            this.hiidFactory = hiidFactory;
            this.isWireless = isWireless;

            // Casting the provider throws InvalidCastException if it does not implement
            // IUtlServiceContractsFactory. The resulting factory creates every detect info command
            // used below.
            detectInfoCommandFactory = ((IUtlServiceContractsFactory)commandEventFactoryProvider).GetUtlServiceContractsFactory(DetectInfo.ServiceID, DetectInfo.DefaultServiceVersion);

            detectInfoService = new DetectInfoService(this.mediumService.Gatt, this.connectionId, this.port); // Default timeout 5s

            // Assigns the logger used throughout. It stays null when no provider instance exists,
            // which is why every call uses ?. here.
            logger = LoggerProvider.Instance?.GetLogger<UtlDetectionProtocol>();
            cborSerializer = new CborSerializer();

            // The decoder shares this CborSerializer and the hiid factory.
            detectInfoDecoder = new DetectInfoDecoder(cborSerializer, this.hiidFactory);
        }

        public async Task<DetectInformation> GetDetectInfoAsync(int detectInfo)
        {
            using (logger?.CreatePerformanceSensor("Ninjago", nameof(GetDetectInfoAsync)))
            {
                try
                {
                    //Check if the version is supported
                    await VerifyVersionAsync().ConfigureAwait(false);

                    // VerifyVersionAsync runs first, so an unsupported major version throws before
                    // this command is created.
                    var detectInfoCommand = detectInfoCommandFactory.CreateCommand(DetectInfo.ToHiCommandName(detectInfo));

                    await ExecuteDetectHICommandAsync(detectInfoCommand).ConfigureAwait(false);

                    var output = detectInfoCommand.GetResult<byte[]>(ProtocolStrings.data);

                    // The raw bytes are decoded for the requested id, and the decoded result is
                    // then passed through DecorateDetectInformation.
                    return await DecorateDetectInformation(await detectInfoDecoder.DecodeDetectInformation(output, detectInfo).ConfigureAwait(false)).ConfigureAwait(false);
                }
                catch (NinjagoException ex)
                {
                    logger?.Debug(() => $"Detection failed with exception: {ex}", caller: nameof(GetDetectInfoAsync));
                    return new DetectInformation();
                }
                catch(MediumException ex) 
                {
                    logger?.Debug(() => $"Detection failed with exception: {ex}", caller: nameof(GetDetectInfoAsync));
                    return new DetectInformation();
                }

            }
        }

        /// <summary>
        /// Verifies that a device supports the detection methods that we know.
        /// If wireless it is based on the detection service. If wired it is based
        /// on the version returned from the get version command.
        /// </summary>
        /// <exception cref="NinjagoException">Thrown if the version is not supported.</exception>
        private async Task VerifyVersionAsync()
        {
            Version version;

            if (isWireless)
            {
                version = await detectInfoService.GetServiceVersion().ConfigureAwait(false);

                //We currently don't support differentiating between the minor versions. Addition of methods will only increase the minor version, which does not require any change in our code.
            }
            else
            {
                var detectInfoVersionCommand = detectInfoCommandFactory.CreateCommand(DetectInfo.ToHiCommandName(DetectInfo.GetVersion));

                await ExecuteDetectHICommandAsync(detectInfoVersionCommand).ConfigureAwait(false);

                var output = detectInfoVersionCommand.GetResult<byte[]>(ProtocolStrings.data);

                var dictOutput = await cborSerializer.DeserializeAsync(output).ConfigureAwait(false);

                // Expects the first CBOR value to be an array of at least two numbers holding
                // major and minor, for example [1, 3] gives version 1.3.
                object[] firstValueAsObjArr = (object[])dictOutput.Values.First();
                int major = Convert.ToInt32(firstValueAsObjArr[0]);
                int minor = Convert.ToInt32(firstValueAsObjArr[1]);
                version = new Version(major, minor);
            }

            // Only the major version is compared: 1.3 passes, while 2.0 throws.
            if (version.Major > DetectInfo.DefaultServiceVersion.Major)
            {
                throw new NinjagoException($"Invalid detect info version {version}");
            }
        }

        /// <summary>
        /// Executes the detect command, retrying on ATT error responses.
        /// </summary>
        /// <param name="command">The detect command.</param>
        /// <returns>
        /// If successful, return the updated input command, where the result can be queried directly.
        /// </returns>
        public async Task<IHICommand> ExecuteDetectHICommandAsync(IHICommand command)
        {
            // Up to 50 attempts with a 100 ms pause after each ATT error, which adds up to about 5
            // seconds of waiting.
            var retryCount = 50;
            Exception lastException = null;

            var count = 0;
            while (count < retryCount)
            {
                logger?.Debug(() => $"{nameof(ExecuteDetectHICommandAsync)}: attempt {count} out of {retryCount}", caller: nameof(ExecuteDetectHICommandAsync));
                try
                {
                    // Cleared before each attempt so that only the error from the latest failed
                    // attempt can be rethrown.
                    lastException = null;
                    return await ExecuteDetectHICommandInternalAsync(command).ConfigureAwait(false);               
                }
                catch (MediumException ex)
                {
                    // ATT errors are recognised by the inner exception's type name. Any other
                    // MediumException is rethrown at once, without a retry.
                    if (ex.InnerException != null && ex.InnerException.GetType().ToString().Contains("AttErrorResponseException"))
                    {
                        lastException = ex;
                        await Task.Delay(100).ConfigureAwait(false);
                    }
                    else
                    {
                        throw;
                    }
                }
                count++;
            }

            if (lastException != null)
                throw lastException;

            return command;
        }
        private async Task<IHICommand> ExecuteDetectHICommandInternalAsync(IHICommand command)
        {
            if (isWireless)
            {
                var detectOperation = CustomCommandFactory.Create<IUtlOperation>(command);

                OperationsLogger.LogOperationsStart(logger, port, detectOperation);

                // The operation code is narrowed to a byte and sent together with the encoded
                // operation payload.
                byte[] output = await detectInfoService.ExecuteDetectHIOperationAsync((byte)detectOperation.Code, detectOperation.Encode()).ConfigureAwait(false);

                // The result status is set to OK before decoding, because the service call
                // returned bytes rather than an execution status.
                detectOperation.Result = new UtlExecutionResult(ResponseStatus.CreateCode(SuccessDetail.Ok));
                // Decoding writes the response into the command, and the caller then reads it with
                // GetResult.
                detectOperation.Decode(output);

                OperationsLogger.LogOperationsEnd(logger, port, eventDecoderInfo: null, detectOperation);
            }
            else
            {
                // On the wired path the programming protocol runs the command in place and fills
                // in its result.
                await programmingProtocol.ExecuteHiCommandsAsync(null, null, command).ConfigureAwait(false);
            }

            return command;
        }

        /// <summary>
        /// Gets the Detect Info service version.
        /// If wireless it is read from the detection service; if wired it is taken from the
        /// service discovery, or an empty version if the service is not found.
        /// </summary>
        public async Task<Version> GetDetectInfoServiceVersion()
        {
            if (isWireless)
            {
                return await detectInfoService.GetServiceVersion().ConfigureAwait(false);
            }

            var serviceList = await programmingProtocol.ServiceDiscoveryAsync().ConfigureAwait(false);

            // SingleOrDefault throws if more than one discovered service has the detect info id.
            var foundService = serviceList.SingleOrDefault(s => s.Id == DetectInfo.ServiceID);

            // A missing service yields version 0.0.
            return foundService != null ? foundService.Version : new Version();
        }

        /// <summary>
        /// Flattens the structure of a structure of potential nested dictionaries
        /// </summary>
        private Dictionary<string, object> FlattenStructure(Dictionary<string, object> additionalDetectInfo, string prefix = null)
        {
            if (additionalDetectInfo == null)
            {
                return null;
            }

            Dictionary<string, object> additionalDetectInfoFlat = new Dictionary<string, object>();

            void AddProperty(IReadOnlyDictionary<string, object> properties, string previousKey)
            {
                foreach (var property in properties)
                {
                    var key = string.IsNullOrEmpty(previousKey) ? property.Key : previousKey + "." + property.Key;

                    if (property.Value is IReadOnlyDictionary<string, object> nestedProperties)
                    {
                        AddProperty(nestedProperties, key);
                    }
                    else
                    {
                        // Add throws ArgumentException if two paths flatten to the same key.
                        additionalDetectInfoFlat.Add(key, property.Value);
                    }
                }
            }

            AddProperty(additionalDetectInfo, prefix);

            return additionalDetectInfoFlat;
        }
    }
}
