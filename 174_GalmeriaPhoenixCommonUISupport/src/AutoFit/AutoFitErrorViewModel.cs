using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit;

/// <summary>
/// ViewModel for the fitting to REM error message dialog.
/// </summary>
[Export(typeof(AutoFitErrorViewModel), IsSingleton = false)]
public class AutoFitErrorViewModel : PhoenixViewModelBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AutoFitErrorViewModel"/> class.
    /// </summary>
    /// <param name="viewModelSupport">The parent ViewModel.</param>
    [ImportingConstructor]
    public AutoFitErrorViewModel(IViewModelSupport viewModelSupport)
        : base(viewModelSupport)
    {
    }

    /// <summary>
    /// Gets or sets the error message.
    /// </summary>
    public string ErrorMessage { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the OK command is the preferred command on the dialog.
    /// </summary>
    public bool ShouldOkCommandBePreferred { get; set; }

    /// <inheritdoc />
    public override void Initialize(object state)
    {
        base.Initialize(state);
        // The dialog state has to be the message string; any other non-null type throws an
        // InvalidCastException here.
        this.ErrorMessage = (string)state;
    }

    /// <inheritdoc />
    protected override void AddCommands()
    {
        base.AddCommands();
        // The command has no can-execute delegate, and choosing it closes the dialog with a true
        // result.
        this.Commands.Add(new UICommand(() => { this.DialogResult = true; }, null)
        {
            Id = "Ok",
            LabelKey = "String.Common.Command.Ok.Label",
            IsPreferred = this.ShouldOkCommandBePreferred,
        });
    }
}
