/*
 * Narrows fine-tuning complaints to the solutions that match the earpiece chosen on each side. A
 * matching solution collects the sides it applies to, and any solution still without a side list
 * is removed. The input list is changed in place and also returned.
 */
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    internal static class FilterComplaint
    {
        private const string EarpieceOpen = "Open";
        private const string EarpieceVented = "Vented";

        internal static IList<FineTuningAssistantComplaint> FilterForEarpiece(
            Sideable<EarpieceOption?> earpieceOptions,
            IList<FineTuningAssistantComplaint> fineTuningAssistantComplaints)
        {
            foreach (var side in earpieceOptions.StrictSides())
            {
                var earpieceSelected = earpieceOptions.Value(side);

                foreach (var complaint in fineTuningAssistantComplaints)
                {
                    foreach (var solution in complaint.Solutions)
                    {
                        // Any selection other than Vented, including a null one, matches solutions
                        // tagged Open.
                        if (solution.EarpieceOption == (earpieceSelected == EarpieceOption.Vented ? EarpieceVented : EarpieceOpen))
                        {
                            solution.Sides ??= new List<StrictSide>();

                            solution.Sides.Add(side);
                        }
                    }
                }
            }

            foreach (var complaint in fineTuningAssistantComplaints)
            {
                // This runs only after every side is processed, so a solution that matches just
                // one side keeps it.
                complaint.Solutions.RemoveAll(f => f.Sides == null);
            }

            return fineTuningAssistantComplaints;
        }
    }
}
