namespace Syrora.OneApp.Module.HearingFitness.Storage.Contracts {
    public class Resource : _Microsoft.Android.Resource.Designer.Resource {}
}
