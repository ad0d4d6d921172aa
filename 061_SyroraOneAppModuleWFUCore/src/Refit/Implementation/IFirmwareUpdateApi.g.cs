using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

using Syrora.OneApp.Module.WFU.Core.Networking.Request;
using Syrora.OneApp.Module.WFU.Core.Telemetry.Model;
using Refit;
using Refit.Implementation;
using Syrora.OneApp.Module.WFU.CoreRefitInternalGenerated;

#pragma warning disable
namespace Refit.Implementation
{
    [ExcludeFromCodeCoverage]
    [DebuggerNonUserCode]
    [Preserve]
    [System.Reflection.Obfuscation(Exclude=true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal static class Generated
    {
    [ModuleInitializer]
    [DynamicDependency(DynamicallyAccessedMemberTypes.All, typeof(Generated))]
    public static void Initialize()
    {
    }

        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [Preserve]
        [System.Reflection.Obfuscation(Exclude=true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        class SyroraOneAppModuleWFUCoreNetworkingApiIFirmwareUpdateApi
            : global::Syrora.OneApp.Module.WFU.Core.Networking.Api.IFirmwareUpdateApi
        {
            /// <inheritdoc />
            public HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public SyroraOneAppModuleWFUCoreNetworkingApiIFirmwareUpdateApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            private static readonly Type[] ______typeParameters = new Type[] { typeof(global::Syrora.OneApp.Module.WFU.Core.Networking.Request.AvailableUpdatePackageRequest) };

            /// <inheritdoc />
            public async Task<global::Syrora.OneApp.Module.WFU.Core.Networking.Api.AvailableUpdatePackageResponseDto> GetAvailableUpdatePackageAsync(global::Syrora.OneApp.Module.WFU.Core.Networking.Request.AvailableUpdatePackageRequest request)
            {
                var arguments = new object[] { request };
                var func = requestBuilder.BuildRestResultFuncForMethod("GetAvailableUpdatePackageAsync", ______typeParameters);
                try
                {
                    return await ((Task<global::Syrora.OneApp.Module.WFU.Core.Networking.Api.AvailableUpdatePackageResponseDto>)func(Client, arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            private static readonly Type[] ______typeParameters0 = new Type[] { typeof(global::Syrora.OneApp.Module.WFU.Core.Networking.Request.WfuConsentRequest) };

            /// <inheritdoc />
            public async Task RegisterConsentForFirmwareUpdate(global::Syrora.OneApp.Module.WFU.Core.Networking.Request.WfuConsentRequest request)
            {
                var arguments = new object[] { request };
                var func = requestBuilder.BuildRestResultFuncForMethod("RegisterConsentForFirmwareUpdate", ______typeParameters0);
                try
                {
                    await ((Task)func(Client, arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            private static readonly Type[] ______typeParameters1 = new Type[] { typeof(global::Syrora.OneApp.Module.WFU.Core.Telemetry.Model.UpdateTelemetryRequest) };

            /// <inheritdoc />
            public async Task RegisterUpdateStarted(global::Syrora.OneApp.Module.WFU.Core.Telemetry.Model.UpdateTelemetryRequest request)
            {
                var arguments = new object[] { request };
                var func = requestBuilder.BuildRestResultFuncForMethod("RegisterUpdateStarted", ______typeParameters1);
                try
                {
                    await ((Task)func(Client, arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            private static readonly Type[] ______typeParameters2 = new Type[] { typeof(global::Syrora.OneApp.Module.WFU.Core.Telemetry.Model.UpdateTelemetryRequest) };

            /// <inheritdoc />
            public async Task RegisterUpdateEnded(global::Syrora.OneApp.Module.WFU.Core.Telemetry.Model.UpdateTelemetryRequest request)
            {
                var arguments = new object[] { request };
                var func = requestBuilder.BuildRestResultFuncForMethod("RegisterUpdateEnded", ______typeParameters2);
                try
                {
                    await ((Task)func(Client, arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            private static readonly Type[] ______typeParameters3 = new Type[] { typeof(global::Syrora.OneApp.Module.WFU.Core.Telemetry.Model.UpdateTelemetryRequest) };

            /// <inheritdoc />
            public async Task RegisterUpdateFailed(global::Syrora.OneApp.Module.WFU.Core.Telemetry.Model.UpdateTelemetryRequest request)
            {
                var arguments = new object[] { request };
                var func = requestBuilder.BuildRestResultFuncForMethod("RegisterUpdateFailed", ______typeParameters3);
                try
                {
                    await ((Task)func(Client, arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            private static readonly Type[] ______typeParameters4 = new Type[] { typeof(global::Syrora.OneApp.Module.WFU.Core.Networking.Request.AvailableUpdatePackageRequest) };

            /// <inheritdoc />
            async Task<global::Syrora.OneApp.Module.WFU.Core.Networking.Api.AvailableUpdatePackageResponseDto> global::Syrora.OneApp.Module.WFU.Core.Networking.Api.IFirmwareUpdateApi.GetAvailableUpdatePackageAsync(global::Syrora.OneApp.Module.WFU.Core.Networking.Request.AvailableUpdatePackageRequest request)
            {
                var arguments = new object[] { request };
                var func = requestBuilder.BuildRestResultFuncForMethod("GetAvailableUpdatePackageAsync", ______typeParameters4);
                try
                {
                    return await ((Task<global::Syrora.OneApp.Module.WFU.Core.Networking.Api.AvailableUpdatePackageResponseDto>)func(Client, arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            private static readonly Type[] ______typeParameters5 = new Type[] { typeof(global::Syrora.OneApp.Module.WFU.Core.Networking.Request.WfuConsentRequest) };

            /// <inheritdoc />
            async Task global::Syrora.OneApp.Module.WFU.Core.Networking.Api.IFirmwareUpdateApi.RegisterConsentForFirmwareUpdate(global::Syrora.OneApp.Module.WFU.Core.Networking.Request.WfuConsentRequest request)
            {
                var arguments = new object[] { request };
                var func = requestBuilder.BuildRestResultFuncForMethod("RegisterConsentForFirmwareUpdate", ______typeParameters5);
                try
                {
                    await ((Task)func(Client, arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            private static readonly Type[] ______typeParameters6 = new Type[] { typeof(global::Syrora.OneApp.Module.WFU.Core.Telemetry.Model.UpdateTelemetryRequest) };

            /// <inheritdoc />
            async Task global::Syrora.OneApp.Module.WFU.Core.Networking.Api.IFirmwareUpdateApi.RegisterUpdateStarted(global::Syrora.OneApp.Module.WFU.Core.Telemetry.Model.UpdateTelemetryRequest request)
            {
                var arguments = new object[] { request };
                var func = requestBuilder.BuildRestResultFuncForMethod("RegisterUpdateStarted", ______typeParameters6);
                try
                {
                    await ((Task)func(Client, arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            private static readonly Type[] ______typeParameters7 = new Type[] { typeof(global::Syrora.OneApp.Module.WFU.Core.Telemetry.Model.UpdateTelemetryRequest) };

            /// <inheritdoc />
            async Task global::Syrora.OneApp.Module.WFU.Core.Networking.Api.IFirmwareUpdateApi.RegisterUpdateEnded(global::Syrora.OneApp.Module.WFU.Core.Telemetry.Model.UpdateTelemetryRequest request)
            {
                var arguments = new object[] { request };
                var func = requestBuilder.BuildRestResultFuncForMethod("RegisterUpdateEnded", ______typeParameters7);
                try
                {
                    await ((Task)func(Client, arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            private static readonly Type[] ______typeParameters8 = new Type[] { typeof(global::Syrora.OneApp.Module.WFU.Core.Telemetry.Model.UpdateTelemetryRequest) };

            /// <inheritdoc />
            async Task global::Syrora.OneApp.Module.WFU.Core.Networking.Api.IFirmwareUpdateApi.RegisterUpdateFailed(global::Syrora.OneApp.Module.WFU.Core.Telemetry.Model.UpdateTelemetryRequest request)
            {
                var arguments = new object[] { request };
                var func = requestBuilder.BuildRestResultFuncForMethod("RegisterUpdateFailed", ______typeParameters8);
                try
                {
                    await ((Task)func(Client, arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
        }

        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [Preserve]
        [System.Reflection.Obfuscation(Exclude=true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        class SyroraOneAppModuleWFUCoreNetworkingApiIFirmwareUpdateDownloadApi
            : global::Syrora.OneApp.Module.WFU.Core.Networking.Api.IFirmwareUpdateDownloadApi
        {
            /// <inheritdoc />
            public HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public SyroraOneAppModuleWFUCoreNetworkingApiIFirmwareUpdateDownloadApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public async Task<HttpContent> DownloadUpdatePackageContentAsync()
            {
                var arguments = new object[] {  };
                var func = requestBuilder.BuildRestResultFuncForMethod("DownloadUpdatePackageContentAsync", global::System.Array.Empty<Type>());
                try
                {
                    return await ((Task<HttpContent>)func(Client, arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            /// <inheritdoc />
            async Task<HttpContent> global::Syrora.OneApp.Module.WFU.Core.Networking.Api.IFirmwareUpdateDownloadApi.DownloadUpdatePackageContentAsync()
            {
                var arguments = new object[] {  };
                var func = requestBuilder.BuildRestResultFuncForMethod("DownloadUpdatePackageContentAsync", global::System.Array.Empty<Type>());
                try
                {
                    return await ((Task<HttpContent>)func(Client, arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
        }
    }
}
#pragma warning restore
#pragma warning restore
