namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation;

using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation;

/// <summary>
/// This class contains the source and target values for trimmer validation.
/// <para>
/// The <see cref="TrimmerArgumentsBase.AccessibleProdRegs"/> inital value is overriden by the custom
/// <see cref="TrimmerValidateArguments(List{ProdRegsValue})"/> constructor.
/// </para>
/// </summary>
internal class TrimmerValidateArguments : TrimmerArgumentsBase
{
    /// <summary>
    /// Set through SetPreviousTrimmerValueProvider; reading PreviousTrimmerValue before that throws
    /// a NullReferenceException.
    /// </summary>
    private Lazy<TrimmerState> previousTrimmerState;

    /// <summary>
    /// Passing null keeps the accessible prod regs the base class set up.
    /// </summary>
    public TrimmerValidateArguments(List<ProdRegsValue> accessibleProdRegs = null)
    {
        if (accessibleProdRegs != null)
        {
            // override the default initalization from base class
            this.AccessibleProdRegs = accessibleProdRegs;
        }
    }

    /// <summary>
    /// Gets or sets the change action, it can be either trimmer action or matrix trimmer action.
    /// </summary>
    /// <value>
    /// The change action.
    /// </value>
    public object ChangeAction { get; set; }

    /// <summary>
    /// Gets or sets the production registers. The values could be a new value from a successful action,
    /// the old value if there were no trimmer action or a mix where some have been validated.
    /// </summary>
    /// <value>
    /// The prod regs.
    /// </value>
    public SystemProdRegs ProdRegs { get; set; }

    /// <summary>
    /// Gets or sets the trimmers to (optionally) validate.
    /// </summary>
    /// <value>
    /// The trimmers to validate.
    /// </value>
    public TrimmerLocator[] TrimmersToValidate { get; set; }

    /// <summary>
    /// Gets or sets the legalized trimmers.
    /// </summary>
    /// <value>
    /// The prod regs to legalize.
    /// </value>
    public HiProdRegsLocator[] ProdRegsToLegalize { get; set; }

    /// <summary>
    /// Gets the value of the trimmer before an action is done.
    /// </summary>
    /// <value>
    /// The value of the trimmer before an action is done.
    /// </value>
    public TrimmerState PreviousTrimmerValue => this.previousTrimmerState.Value;

    /// <summary>
    /// Gets or sets the instrument selection data. This data is used by trimmer validators to
    /// determine allowed values depending on the accessory and program switch enabled.
    /// </summary>
    /// <value>
    /// The manual object.
    /// </value>
    public Sideable<InstrumentSelectionData> InstrumentSelectionData { get; set; }

    /// <summary>
    /// Gets or sets the client data.
    /// </summary>
    /// <value>
    /// The client data.
    /// </value>
    public ClientData ClientData { get; set; }

    /// <summary>
    /// Passed through unchanged; nothing in these files reads it.
    /// </summary>
    public GenericSystemData TemporaryData { get; set; }

    /// <summary>
    /// The provider runs at most once, on first read, and the result is cached; calling this again
    /// replaces the cache.
    /// </summary>
    public void SetPreviousTrimmerValueProvider(Func<TrimmerState> provider)
        => this.previousTrimmerState = new Lazy<TrimmerState>(provider);
}
