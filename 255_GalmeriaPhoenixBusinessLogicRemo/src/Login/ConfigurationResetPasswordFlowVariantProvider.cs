/*
 * Reads the reset-password flow variant from the "ResetPassword" document in the
 * "RemoteAssistanceManager" component configuration, then caches it. Any read or parse failure is
 * logged and replaced by Customized. Callers such as CloudTransportLoginDelegate read the variant
 * through the property, so every read after the first comes from the cache.
 */
using System;
using System.Runtime.Serialization;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Login
{
    [Export(typeof(IResetPasswordFlowVariantProvider), IsSingleton = true)]
    public class ConfigurationResetPasswordFlowVariantProvider : IResetPasswordFlowVariantProvider, ILoggable
    {
        private readonly Lazy<IQueryComponentConfiguration> componentConfiguration;
        /// <summary>
        /// Stays null until the first resolution, then holds either the configured variant or the
        /// fallback. No lock is taken, so two first calls at the same time may both read the
        /// configuration.
        /// </summary>
        private ResetPasswordFlowVariant? resetPasswordFlowVariant;

        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public ConfigurationResetPasswordFlowVariantProvider(Lazy<IQueryComponentConfiguration> componentConfiguration, ILogging<ConfigurationResetPasswordFlowVariantProvider> logging)
        {
            // Only componentConfiguration is checked for null. logging is stored as given.
            this.componentConfiguration = componentConfiguration ?? throw new ArgumentNullException(nameof(componentConfiguration));
            this.Logging = logging;
        }

        public ResetPasswordFlowVariant ResetPasswordFlowVariant { get => ResolveResetPasswordFlowVariant(); }
        
        private ResetPasswordFlowVariant ResolveResetPasswordFlowVariant()
        {
            // A cached value, including a cached fallback, is returned without reading the
            // configuration again.
            if (this.resetPasswordFlowVariant != null)
            {
                return this.resetPasswordFlowVariant.Value;
            }

            try
            {
                var assemblyConfigXml = componentConfiguration.Value.GetConfigurationDocument(
                    "RemoteAssistanceManager",
                    "ResetPassword");
                // DataContract deserialization expects a ResetPassword element in no namespace,
                // holding a Variant element.
                var resetPassword = Serialization.FromXml<ResetPassword>(assemblyConfigXml.CreateReader());

                this.resetPasswordFlowVariant = resetPassword.Variant;
            }
            catch (Exception ex)
            {
                this.Log().Error("Failed to read reset password policy from configuration file.", ex);

                // The fallback is cached too, so a broken configuration is logged once rather than
                // on every access. Customized is not Default, so the login delegate reports
                // ResetPasswordRequired instead of starting the reset flow.
                this.resetPasswordFlowVariant = ResetPasswordFlowVariant.Customized;
            }

            return this.resetPasswordFlowVariant.Value;
        }

        [DataContract(Name = "ResetPassword", Namespace = "")]
        class ResetPassword
        {
            [DataMember(Name = "Variant")]
            public ResetPasswordFlowVariant Variant { get; set; }
        }
    }
}
