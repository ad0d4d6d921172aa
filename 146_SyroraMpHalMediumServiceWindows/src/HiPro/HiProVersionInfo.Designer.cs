namespace Syrora.MpHal.MediumService.Windows.HiPro
{
    /// <summary>
    ///   En stærkt typet ressourceklasse til opslag af strenge, der blandt andet er lokaliseret.
    /// </summary>
    // Denne klasse er automatisk oprettet af StronglyTypedResourceBuilder
    // klassen via et værktøj som ResGen eller Visual Studio.
    // For at tilføje eller fjerne et medlem skal du redigere .ResX-filen og derefter køre ResGen
    // med /str-indstillingen eller genbygge dit VS-projekt.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class HiProVersionInfo {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal HiProVersionInfo() {
        }
        
        /// <summary>
        ///   Returnerer den cachelagrede ResourceManager-instans, der bruges af denne klasse.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Syrora.MpHal.MediumService.Windows.HiPro.HiProVersionInfo", typeof(HiProVersionInfo).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Tilsidesætter den aktuelle tråds CurrentUICulture-egenskab for alle
        ///   ressourceopslag, der bruger denne stærkt typede ressourceklasse.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string DllVersion
        {
            get
            {
                return ResourceManager.GetString("DllVersion", resourceCulture);
            }
        }
        
        internal static string FirmwareVersion
        {
            get
            {
                return ResourceManager.GetString("FirmwareVersion", resourceCulture);
            }
        }
    }
}
