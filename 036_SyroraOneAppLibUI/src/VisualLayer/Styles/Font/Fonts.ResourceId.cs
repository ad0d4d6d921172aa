// The app merges the fonts dictionary by this path (App.xaml); its compiled class is Fonts.
[assembly: Microsoft.Maui.Controls.Xaml.XamlResourceId("src/VisualLayer/Styles/Font/Fonts.xaml", "src/VisualLayer/Styles/Font/Fonts.xaml", typeof(Syrora.OneApp.Lib.UI.VisualLayer.Styles.Font.Fonts))]
// The image keys (ListElementStyles and the pages read them) by the path of their compiled class CommonImages.
[assembly: Microsoft.Maui.Controls.Xaml.XamlResourceId("src/VisualLayer/Styles/CommonImages.xaml", "src/VisualLayer/Styles/CommonImages.xaml", typeof(Syrora.OneApp.Lib.UI.VisualLayer.Images.CommonImages))]
