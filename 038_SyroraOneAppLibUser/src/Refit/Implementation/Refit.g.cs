#nullable disable
#pragma warning disable
namespace Refit.Implementation
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Dynamic;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Text.Json;
    using System.Threading.Tasks;


    using global::Syrora.OneApp.Lib.UserRefitInternalGenerated;

    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    [global::Syrora.OneApp.Lib.UserRefitInternalGenerated.Preserve]
    internal static partial class Generated
    {
        [global::System.Runtime.CompilerServices.ModuleInitializer]
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.All, typeof(global::Refit.Implementation.Generated))]
        public static void Initialize() { }

        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Syrora.OneApp.Lib.UserRefitInternalGenerated.Preserve]
        class SyroraOneAppLibUserAuthenticationOneCustomerApiIOneCustomerServiceApi : global::Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api.IOneCustomerServiceApi
        {
            readonly IRequestBuilder requestBuilder;

            public System.Net.Http.HttpClient Client { get; }

            public SyroraOneAppLibUserAuthenticationOneCustomerApiIOneCustomerServiceApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            static readonly System.Type[] ______typeParameters = new System.Type[] { typeof(global::Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api.SendUserInvitationRequestDto) };
            public async Task<global::Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api.OneCustomerDto> SendUserInvitation(global::Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api.SendUserInvitationRequestDto sendUserInvitationRequestParams)
            {
                var arguments = new object[] { sendUserInvitationRequestParams };
                var func = requestBuilder.BuildRestResultFuncForMethod("SendUserInvitation", ______typeParameters );
                try
                {
                    var task = (Task<global::Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api.OneCustomerDto>)func(Client, arguments);
                    var resultTask = await task.ConfigureAwait(false);
                    return resultTask;
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            static readonly System.Type[] ______typeParameters0 = new System.Type[] { typeof(global::Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api.SendUserPasswordResetRequestDto) };
            public async Task<global::Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api.OneCustomerDto> SendUserResetPassword(global::Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api.SendUserPasswordResetRequestDto sendUserInvitationRequestParams)
            {
                var arguments = new object[] { sendUserInvitationRequestParams };
                var func = requestBuilder.BuildRestResultFuncForMethod("SendUserResetPassword", ______typeParameters0 );
                try
                {
                    var task = (Task<global::Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api.OneCustomerDto>)func(Client, arguments);
                    var resultTask = await task.ConfigureAwait(false);
                    return resultTask;
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            static readonly System.Type[] ______typeParameters1 = new System.Type[] { typeof(string), typeof(global::System.Net.Http.Headers.AuthenticationHeaderValue) };
            public async Task DeleteAccountAsync(string oid, global::System.Net.Http.Headers.AuthenticationHeaderValue authenticationHeaderValue)
            {
                var arguments = new object[] { oid, authenticationHeaderValue };
                var func = requestBuilder.BuildRestResultFuncForMethod("DeleteAccountAsync", ______typeParameters1 );
                try
                {
                    var task = (Task)func(Client, arguments);
                    await task.ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            static readonly System.Type[] ______typeParameters2 = new System.Type[] { typeof(global::Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api.SendUserInvitationRequestDto) };
            async Task<global::Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api.OneCustomerDto> global::Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api.IOneCustomerServiceApi.SendUserInvitation(global::Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api.SendUserInvitationRequestDto sendUserInvitationRequestParams)
            {
                var arguments = new object[] { sendUserInvitationRequestParams };
                var func = requestBuilder.BuildRestResultFuncForMethod("SendUserInvitation", ______typeParameters2 );
                try
                {
                    var task = (Task<global::Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api.OneCustomerDto>)func(Client, arguments);
                    var resultTask = await task.ConfigureAwait(false);
                    return resultTask;
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            static readonly System.Type[] ______typeParameters3 = new System.Type[] { typeof(global::Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api.SendUserPasswordResetRequestDto) };
            async Task<global::Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api.OneCustomerDto> global::Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api.IOneCustomerServiceApi.SendUserResetPassword(global::Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api.SendUserPasswordResetRequestDto sendUserInvitationRequestParams)
            {
                var arguments = new object[] { sendUserInvitationRequestParams };
                var func = requestBuilder.BuildRestResultFuncForMethod("SendUserResetPassword", ______typeParameters3 );
                try
                {
                    var task = (Task<global::Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api.OneCustomerDto>)func(Client, arguments);
                    var resultTask = await task.ConfigureAwait(false);
                    return resultTask;
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            static readonly System.Type[] ______typeParameters4 = new System.Type[] { typeof(string), typeof(global::System.Net.Http.Headers.AuthenticationHeaderValue) };
            async Task global::Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api.IOneCustomerServiceApi.DeleteAccountAsync(string oid, global::System.Net.Http.Headers.AuthenticationHeaderValue authenticationHeaderValue)
            {
                var arguments = new object[] { oid, authenticationHeaderValue };
                var func = requestBuilder.BuildRestResultFuncForMethod("DeleteAccountAsync", ______typeParameters4 );
                try
                {
                    var task = (Task)func(Client, arguments);
                    await task.ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
        }

        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Syrora.OneApp.Lib.UserRefitInternalGenerated.Preserve]
        class SyroraOneAppLibUserConsentApiIConsentClientApi : global::Syrora.OneApp.Lib.User.Consent.Api.IConsentClientApi
        {
            readonly IRequestBuilder requestBuilder;

            public System.Net.Http.HttpClient Client { get; }

            public SyroraOneAppLibUserConsentApiIConsentClientApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            static readonly System.Type[] ______typeParameters = new System.Type[] { typeof(global::Syrora.OneApp.Lib.User.Consent.Api.Dto.ConsentRequestDto), typeof(global::System.Net.Http.Headers.AuthenticationHeaderValue) };
            public async Task<global::Syrora.OneApp.Lib.User.Consent.Api.Dto.ReadConsentResponseDto> ReadConsentAsync(global::Syrora.OneApp.Lib.User.Consent.Api.Dto.ConsentRequestDto capabilityRequestParams, global::System.Net.Http.Headers.AuthenticationHeaderValue authorization)
            {
                var arguments = new object[] { capabilityRequestParams, authorization };
                var func = requestBuilder.BuildRestResultFuncForMethod("ReadConsentAsync", ______typeParameters );
                try
                {
                    var task = (Task<global::Syrora.OneApp.Lib.User.Consent.Api.Dto.ReadConsentResponseDto>)func(Client, arguments);
                    var resultTask = await task.ConfigureAwait(false);
                    return resultTask;
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            static readonly System.Type[] ______typeParameters0 = new System.Type[] { typeof(global::Syrora.OneApp.Lib.User.Consent.Api.Dto.ConsentRequestDto), typeof(global::System.Net.Http.Headers.AuthenticationHeaderValue) };
            public async Task GrantConsentAsync(global::Syrora.OneApp.Lib.User.Consent.Api.Dto.ConsentRequestDto capabilityRequestParams, global::System.Net.Http.Headers.AuthenticationHeaderValue authorization)
            {
                var arguments = new object[] { capabilityRequestParams, authorization };
                var func = requestBuilder.BuildRestResultFuncForMethod("GrantConsentAsync", ______typeParameters0 );
                try
                {
                    var task = (Task)func(Client, arguments);
                    await task.ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            static readonly System.Type[] ______typeParameters1 = new System.Type[] { typeof(global::Syrora.OneApp.Lib.User.Consent.Api.Dto.ConsentRequestDto), typeof(global::System.Net.Http.Headers.AuthenticationHeaderValue) };
            public async Task WithdrawConsentAsync(global::Syrora.OneApp.Lib.User.Consent.Api.Dto.ConsentRequestDto capabilityRequestParams, global::System.Net.Http.Headers.AuthenticationHeaderValue authorization)
            {
                var arguments = new object[] { capabilityRequestParams, authorization };
                var func = requestBuilder.BuildRestResultFuncForMethod("WithdrawConsentAsync", ______typeParameters1 );
                try
                {
                    var task = (Task)func(Client, arguments);
                    await task.ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            static readonly System.Type[] ______typeParameters2 = new System.Type[] { typeof(global::Syrora.OneApp.Lib.User.Consent.Api.Dto.ConsentRequestDto), typeof(global::System.Net.Http.Headers.AuthenticationHeaderValue) };
            public async Task RejectConsentAsync(global::Syrora.OneApp.Lib.User.Consent.Api.Dto.ConsentRequestDto capabilityRequestParams, global::System.Net.Http.Headers.AuthenticationHeaderValue authorization)
            {
                var arguments = new object[] { capabilityRequestParams, authorization };
                var func = requestBuilder.BuildRestResultFuncForMethod("RejectConsentAsync", ______typeParameters2 );
                try
                {
                    var task = (Task)func(Client, arguments);
                    await task.ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            static readonly System.Type[] ______typeParameters3 = new System.Type[] { typeof(global::Syrora.OneApp.Lib.User.Consent.Api.Dto.SetCountryRequestDto), typeof(global::System.Net.Http.Headers.AuthenticationHeaderValue) };
            public async Task<global::Refit.ApiResponse<global::Syrora.OneApp.Lib.User.Consent.Api.Dto.SetUserCountryResponseDto>> SetUserCountryAsync(global::Syrora.OneApp.Lib.User.Consent.Api.Dto.SetCountryRequestDto dto, global::System.Net.Http.Headers.AuthenticationHeaderValue header)
            {
                var arguments = new object[] { dto, header };
                var func = requestBuilder.BuildRestResultFuncForMethod("SetUserCountryAsync", ______typeParameters3 );
                try
                {
                    var task = (Task<global::Refit.ApiResponse<global::Syrora.OneApp.Lib.User.Consent.Api.Dto.SetUserCountryResponseDto>>)func(Client, arguments);
                    var resultTask = await task.ConfigureAwait(false);
                    return resultTask;
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            static readonly System.Type[] ______typeParameters4 = new System.Type[] { typeof(global::System.Guid), typeof(global::System.Net.Http.Headers.AuthenticationHeaderValue) };
            public async Task<global::Syrora.OneApp.Lib.User.Consent.Api.Dto.GetMigrationStatusResponseDto> GetMigrationStatusAsync(global::System.Guid migrationId, global::System.Net.Http.Headers.AuthenticationHeaderValue header)
            {
                var arguments = new object[] { migrationId, header };
                var func = requestBuilder.BuildRestResultFuncForMethod("GetMigrationStatusAsync", ______typeParameters4 );
                try
                {
                    var task = (Task<global::Syrora.OneApp.Lib.User.Consent.Api.Dto.GetMigrationStatusResponseDto>)func(Client, arguments);
                    var resultTask = await task.ConfigureAwait(false);
                    return resultTask;
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            static readonly System.Type[] ______typeParameters5 = new System.Type[] { typeof(global::System.Net.Http.Headers.AuthenticationHeaderValue) };
            public async Task<global::Syrora.OneApp.Lib.User.Consent.Api.Dto.CanSetUserCountryResponseDto> CanSetUserCountryAsync(global::System.Net.Http.Headers.AuthenticationHeaderValue header)
            {
                var arguments = new object[] { header };
                var func = requestBuilder.BuildRestResultFuncForMethod("CanSetUserCountryAsync", ______typeParameters5 );
                try
                {
                    var task = (Task<global::Syrora.OneApp.Lib.User.Consent.Api.Dto.CanSetUserCountryResponseDto>)func(Client, arguments);
                    var resultTask = await task.ConfigureAwait(false);
                    return resultTask;
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            static readonly System.Type[] ______typeParameters6 = new System.Type[] { typeof(global::Syrora.OneApp.Lib.User.Consent.Api.Dto.ConsentRequestDto), typeof(global::System.Net.Http.Headers.AuthenticationHeaderValue) };
            async Task<global::Syrora.OneApp.Lib.User.Consent.Api.Dto.ReadConsentResponseDto> global::Syrora.OneApp.Lib.User.Consent.Api.IConsentClientApi.ReadConsentAsync(global::Syrora.OneApp.Lib.User.Consent.Api.Dto.ConsentRequestDto capabilityRequestParams, global::System.Net.Http.Headers.AuthenticationHeaderValue authorization)
            {
                var arguments = new object[] { capabilityRequestParams, authorization };
                var func = requestBuilder.BuildRestResultFuncForMethod("ReadConsentAsync", ______typeParameters6 );
                try
                {
                    var task = (Task<global::Syrora.OneApp.Lib.User.Consent.Api.Dto.ReadConsentResponseDto>)func(Client, arguments);
                    var resultTask = await task.ConfigureAwait(false);
                    return resultTask;
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            static readonly System.Type[] ______typeParameters7 = new System.Type[] { typeof(global::Syrora.OneApp.Lib.User.Consent.Api.Dto.ConsentRequestDto), typeof(global::System.Net.Http.Headers.AuthenticationHeaderValue) };
            async Task global::Syrora.OneApp.Lib.User.Consent.Api.IConsentClientApi.GrantConsentAsync(global::Syrora.OneApp.Lib.User.Consent.Api.Dto.ConsentRequestDto capabilityRequestParams, global::System.Net.Http.Headers.AuthenticationHeaderValue authorization)
            {
                var arguments = new object[] { capabilityRequestParams, authorization };
                var func = requestBuilder.BuildRestResultFuncForMethod("GrantConsentAsync", ______typeParameters7 );
                try
                {
                    var task = (Task)func(Client, arguments);
                    await task.ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            static readonly System.Type[] ______typeParameters8 = new System.Type[] { typeof(global::Syrora.OneApp.Lib.User.Consent.Api.Dto.ConsentRequestDto), typeof(global::System.Net.Http.Headers.AuthenticationHeaderValue) };
            async Task global::Syrora.OneApp.Lib.User.Consent.Api.IConsentClientApi.WithdrawConsentAsync(global::Syrora.OneApp.Lib.User.Consent.Api.Dto.ConsentRequestDto capabilityRequestParams, global::System.Net.Http.Headers.AuthenticationHeaderValue authorization)
            {
                var arguments = new object[] { capabilityRequestParams, authorization };
                var func = requestBuilder.BuildRestResultFuncForMethod("WithdrawConsentAsync", ______typeParameters8 );
                try
                {
                    var task = (Task)func(Client, arguments);
                    await task.ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            static readonly System.Type[] ______typeParameters9 = new System.Type[] { typeof(global::Syrora.OneApp.Lib.User.Consent.Api.Dto.ConsentRequestDto), typeof(global::System.Net.Http.Headers.AuthenticationHeaderValue) };
            async Task global::Syrora.OneApp.Lib.User.Consent.Api.IConsentClientApi.RejectConsentAsync(global::Syrora.OneApp.Lib.User.Consent.Api.Dto.ConsentRequestDto capabilityRequestParams, global::System.Net.Http.Headers.AuthenticationHeaderValue authorization)
            {
                var arguments = new object[] { capabilityRequestParams, authorization };
                var func = requestBuilder.BuildRestResultFuncForMethod("RejectConsentAsync", ______typeParameters9 );
                try
                {
                    var task = (Task)func(Client, arguments);
                    await task.ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            static readonly System.Type[] ______typeParameters10 = new System.Type[] { typeof(global::Syrora.OneApp.Lib.User.Consent.Api.Dto.SetCountryRequestDto), typeof(global::System.Net.Http.Headers.AuthenticationHeaderValue) };
            async Task<global::Refit.ApiResponse<global::Syrora.OneApp.Lib.User.Consent.Api.Dto.SetUserCountryResponseDto>> global::Syrora.OneApp.Lib.User.Consent.Api.IConsentClientApi.SetUserCountryAsync(global::Syrora.OneApp.Lib.User.Consent.Api.Dto.SetCountryRequestDto dto, global::System.Net.Http.Headers.AuthenticationHeaderValue header)
            {
                var arguments = new object[] { dto, header };
                var func = requestBuilder.BuildRestResultFuncForMethod("SetUserCountryAsync", ______typeParameters10 );
                try
                {
                    var task = (Task<global::Refit.ApiResponse<global::Syrora.OneApp.Lib.User.Consent.Api.Dto.SetUserCountryResponseDto>>)func(Client, arguments);
                    var resultTask = await task.ConfigureAwait(false);
                    return resultTask;
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            static readonly System.Type[] ______typeParameters11 = new System.Type[] { typeof(global::System.Guid), typeof(global::System.Net.Http.Headers.AuthenticationHeaderValue) };
            async Task<global::Syrora.OneApp.Lib.User.Consent.Api.Dto.GetMigrationStatusResponseDto> global::Syrora.OneApp.Lib.User.Consent.Api.IConsentClientApi.GetMigrationStatusAsync(global::System.Guid migrationId, global::System.Net.Http.Headers.AuthenticationHeaderValue header)
            {
                var arguments = new object[] { migrationId, header };
                var func = requestBuilder.BuildRestResultFuncForMethod("GetMigrationStatusAsync", ______typeParameters11 );
                try
                {
                    var task = (Task<global::Syrora.OneApp.Lib.User.Consent.Api.Dto.GetMigrationStatusResponseDto>)func(Client, arguments);
                    var resultTask = await task.ConfigureAwait(false);
                    return resultTask;
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }

            static readonly System.Type[] ______typeParameters12 = new System.Type[] { typeof(global::System.Net.Http.Headers.AuthenticationHeaderValue) };
            async Task<global::Syrora.OneApp.Lib.User.Consent.Api.Dto.CanSetUserCountryResponseDto> global::Syrora.OneApp.Lib.User.Consent.Api.IConsentClientApi.CanSetUserCountryAsync(global::System.Net.Http.Headers.AuthenticationHeaderValue header)
            {
                var arguments = new object[] { header };
                var func = requestBuilder.BuildRestResultFuncForMethod("CanSetUserCountryAsync", ______typeParameters12 );
                try
                {
                    var task = (Task<global::Syrora.OneApp.Lib.User.Consent.Api.Dto.CanSetUserCountryResponseDto>)func(Client, arguments);
                    var resultTask = await task.ConfigureAwait(false);
                    return resultTask;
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
#nullable restore
