/*
 * Composes the start's container and writes one session whose left instrument has a single
 * program, which is also the active program, with an AntiFeedback Mode of "Default". It then
 * queries the trimmer manager with the ActiveProgram slot. The test expects the slot resolved to
 * the concrete program and the value read back. The service locator is cleared in finally whatever
 * the outcome.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using DryIoc;

namespace Phoenix.Application.Tests;

/// <summary>Shares the program-wide service locator with the other start tests: they run one at a time.</summary>
[Collection("Start")]
public class ActiveProgramTrimmerTests
{
    [Theory]
    [InlineData(ProgramId.P1)]
    [InlineData(ProgramId.P4)]
    public void ATrimmerQueryOfTheActiveProgramThroughTheCachedTrimmerManagerFindsTheProgramsTrimmer(ProgramId activeProgram)
    {
        var container = StartComposition.Compose();
        try
        {
            // The write session must be created. The using block disposes it after Commit has
            // stored the session.
            Assert.True(container.Resolve<ISessionStorage>().TryGetOrCreateSessionForWrite("session-1", out var create));
            using (create)
            {
                create.Session.SessionId = "session-1";
                create.Session.InstrumentSelection = new Sideable<InstrumentSelectionData> { Left = new InstrumentSelectionData
                {
                    Programs = new ProgramConfiguration { ProgramSetups = new[] { new ProgramSetup { ProgramId = activeProgram, ProgramTemplate = "PTM.ProgramTemplate.General", RationaleName = "FVM.FittingRationale.VACPlus" } } },
                } };
                create.Session.FittingControlState = new FittingControlState { ActiveProgram = activeProgram };
                // GenerateLocators runs on the built configuration before it is assigned to the
                // session.
                create.Session.HISystemConfiguration = new SystemProdRegs
                {
                    BinauralUnits = Array.Empty<ProdRegsUnit>(),
                    HIProdRegs = new Sideable<HIProdRegs> { Left = new HIProdRegs
                    {
                        GeneralUnits = Array.Empty<ProdRegsUnit>(),
                        ProgramUnits = new[] { new ProgramProdRegs
                        {
                            // The same id as the program setup and the active program, so the
                            // active slot leads to these units.
                            ProgramId = activeProgram,
                            ProgramUnits = new[] { new ProdRegsUnit { Name = "AntiFeedback", StringValue = new[] { new StringProdRegs { Name = "Mode", Value = "Default" } } } },
                        } },
                    } },
                }.GenerateLocators();
                create.Commit();
            }

            // The UI's trimmer manager: usage logging over the application cache (170) over the business logic's.
            var trimmers = container.Resolve<ITrimmerManager>();
            const string query = @"SystemPart=HearingInstrument\Side=Left\ProgramSlot=ActiveProgram\Unit=AntiFeedback\Name=AntiFeedbackLimitGainMode";

            // Exactly one path is expected for the active-program query.
            var path = Assert.Single(trimmers.QueryTrimmerPaths("session-1", query));
            Assert.Equal("Default", Assert.Single(trimmers.GetTrimmers("session-1", new[] { query })).Value);
            // The resolved path numbers the slot as the enum value plus one: a value of 0 would
            // give Program1.
            Assert.Contains(@"ProgramSlot=Program" + ((int)activeProgram + 1), path);
        }
        finally
        {
            // Runs even when an assertion fails, so the locator set during composition does not
            // carry into the next start test.
            ServiceLocator.SetLocatorProvider(null);
        }
    }
}
