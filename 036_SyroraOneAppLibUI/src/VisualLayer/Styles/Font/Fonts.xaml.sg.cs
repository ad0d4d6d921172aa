/*
 * Builds a MAUI resource dictionary that maps three fixed keys to font-family name strings, so
 * styles can look the fonts up by key. Constructing the dictionary fills it at once through
 * InitializeComponent.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Devices;
using System.ComponentModel;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Internals;
namespace Syrora.OneApp.Lib.UI.VisualLayer.Styles.Font {
    [global::Microsoft.Maui.Controls.Xaml.XamlFilePathAttribute("VisualLayer/Styles/Font/Fonts.xaml")]
    [global::Microsoft.Maui.Controls.Xaml.XamlCompilationAttribute(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public class Fonts : global::Microsoft.Maui.Controls.ResourceDictionary {
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
        public Fonts() {
            this.InitializeComponent();
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
        private void InitializeComponent() {
            string __property_1 = @"BrandFont-Bold";
            string __property_2 = @"BrandFont-SemiBold";
            string __property_3 = @"BrandFont-Regular";
            global::Syrora.OneApp.Lib.UI.VisualLayer.Styles.Font.Fonts __fieldValue = this;
            global::Microsoft.Maui.Controls.Internals.NameScope nameScope = new global::Microsoft.Maui.Controls.Internals.NameScope();
            this.Add("PrimaryBrandFontBold", __property_1);
            this.Add("PrimaryBrandFontSemiBold", __property_2);
            this.Add("PrimaryBrandFont", __property_3);
        }
    }
}
