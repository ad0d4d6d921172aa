/*
 * Applies a trimmer change for one program and side. The CreateLocator delegate yields locators.
 * For each one, the trimmer engine is asked for matching trimmers, the action delegate turns them
 * into actions, and the engine executes those actions before the next locator is handled. One
 * overload works on scalar trimmers and the other on matrix trimmers. Locators that match no
 * trimmers are skipped, so action delegates never receive an empty trimmer array.
 */
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine;

[Export(typeof(TrimmerExecutor), IsSingleton = true)]
internal class TrimmerExecutor
{
    /// <summary>
    /// Matches the locator methods of TrimmerLocatorActionProvider, such as GetGainAndMPOLocator.
    /// </summary>
    public delegate IEnumerable<TrimmerLocator> CreateLocator(StrictSide side, ProgramSlot programSlot);

    /// <summary>
    /// Matches action builders such as GetPhoneAttenuationToDefaultTrimmerAction, which pair
    /// locator[i] with trimmer[i].
    /// </summary>
    public delegate TrimmerAction[] TrimmerActionDelegate(TrimmerLocator[] locator, Trimmer[] trimmer);

    public delegate MatrixTrimmerAction[] MatrixTrimmerActionDelegate(TrimmerLocator[] locator, MatrixTrimmer[] matrixTrimmer);

    private readonly ITrimmerEngine trimmerEngine;

    [ImportingConstructor]
    public TrimmerExecutor(ITrimmerEngine trimmerEngine)
    {
        this.trimmerEngine = trimmerEngine;
    }

    public void ExecuteChange(ProgramId programId, StrictSide side, TrimmerParameter trimmerParameter, TrimmerActionDelegate trimmerActionDelegate, CreateLocator createLocator)
    {
        // The program id is turned into its standard slot before the locators are built; locators
        // are consumed one at a time as the loop advances.
        foreach (TrimmerLocator trimmerLocator in createLocator(side, programId.ToStandardProgramSlot()))
        {
            Trimmer[] gainTrimmers = this.trimmerEngine.GetTrimmers(trimmerParameter, trimmerLocator: [trimmerLocator]);
            if (gainTrimmers.Length == 0)
            {
                continue;
            }

            // A one-element locator array is passed. If the engine returned more than one trimmer,
            // the lengths differ and the provider's sanity check throws.
            TrimmerAction[] actions = trimmerActionDelegate(locator: [trimmerLocator], trimmer: gainTrimmers);
            // Execution happens per locator, so changes from earlier locators are already applied
            // if a later one throws.
            this.trimmerEngine.Execute(trimmerParameter, actions);
        }
    }

    public void ExecuteChange(ProgramId programId, StrictSide side, TrimmerParameter trimmerParameter, MatrixTrimmerActionDelegate trimmerActionDelegate, CreateLocator createLocator)
    {
        foreach (TrimmerLocator trimmerLocator in createLocator(side, programId.ToStandardProgramSlot()))
        {
            MatrixTrimmer[] gainTrimmers = this.trimmerEngine.GetMatrixTrimmers(trimmerParameter, trimmerLocator: [trimmerLocator]);
            if (gainTrimmers.Length == 0)
            {
                continue;
            }

            MatrixTrimmerAction[] actions = trimmerActionDelegate(locator: [trimmerLocator], matrixTrimmer: gainTrimmers);
            this.trimmerEngine.Execute(trimmerParameter, actions);
        }
    }
}
