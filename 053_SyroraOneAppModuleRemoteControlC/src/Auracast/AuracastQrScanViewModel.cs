/*
 * Backs the QR scanner page. The camera is switched on when the page is shown and off before
 * leaving it. Each detected barcode is converted into an Auracast source that opens the join page,
 * or opens the invalid-code page when conversion fails.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.RemoteControl.Core.Auracast.Uri;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.RemoteControl.Core.Auracast;

public sealed class AuracastQrScanViewModel : OneAppViewModel, INavigationAware
{
    private readonly IAuracastJoinFlow _auracastJoinFlow;
    private readonly IAppLogger<AuracastQrScanViewModel> _logger;
    private readonly IAuracastUriConverter _auracastUriConverter;

    public ICommand GoBackCommand { get; }
    /// <summary>
    /// Receives the scanned text as its string parameter.
    /// </summary>
    public ICommand? BarcodeDetectedCommand { get; set; }

    [Reactive]
    public bool CameraEnabled { get; set; }

    public AuracastQrScanViewModel(
        IAuracastJoinFlow auracastJoinFlow,
        IAppLogger<AuracastQrScanViewModel> logger,
        IAuracastUriConverter auracastUriConverter)
    {
        _auracastJoinFlow = auracastJoinFlow;
        _logger = logger;
        _auracastUriConverter = auracastUriConverter;
        GoBackCommand = ReactiveCommand.CreateFromTask(auracastJoinFlow.GoBackAsync).WithExecutionBlocker(this);
        BarcodeDetectedCommand = ReactiveCommand.CreateFromTask<string>(OnBarcodeDetected).WithExecutionBlocker(this);
    }

    public void OnNavigatedTo()
    {
        CameraEnabled = true;
    }

    public void BeforeNavigatedFrom()
    {
        CameraEnabled = false;
    }

    /// <summary>
    /// Only UriConverterException is caught: it is logged and the invalid-code page is opened. Any
    /// other failure from the conversion or the navigation propagates out of the command.
    /// </summary>
    private async Task OnBarcodeDetected(string barcodeValue)
    {
        try
        {
            var auracastSource = _auracastUriConverter.ConvertToAuracastSource(barcodeValue);
            await _auracastJoinFlow.OpenJoinPageAsync(auracastSource);
        }
        catch (UriConverterException e)
        {
            _logger.Error(e, "Failed to convert uri to Auracast stream");
            await _auracastJoinFlow.OpenInvalidCodePageAsync();
        }
    }
}
