/*
 * Tracks, for one side, each program setup of the instrument selection, whether it was selected,
 * and whether it has been represcribed. The constructor takes a snapshot of the setups. Lookups by
 * program id then report selection status, template and rationale. SetReprescribed marks programs
 * that GetReprescribedPrograms later lists. With no instrument selection, every lookup behaves as
 * if the program were absent.
 */
namespace Galmeria.Phoenix.BusinessLogic.ReprescribeEngine
{
    using System.Linq;


    internal class SideProgramInfo : ISideProgramInfo
    {
        /// <summary>
        /// Null when the side has no instrument selection; otherwise it holds one entry per program
        /// setup, in setup order.
        /// </summary>
        private readonly SingleProgramInfo[] info;


        /// <summary>
        /// Ids that are not found are ignored; with duplicate ids, only the first matching entry is
        /// marked.
        /// </summary>
        public void SetReprescribed(ProgramId programId)
        {
            var programInfo = Locate(programId);
            if (programInfo != null)
            {
                programInfo.IsReprescribed = true;
            }
        }

        public SideProgramInfo(ProgramId[] isSelected, InstrumentSelectionData instrumentSelection)
        {
            if (instrumentSelection == null)
            {
                this.info = null;
                return;
            }

            var allSetupsForSide = instrumentSelection.Programs.ProgramSetups;
            int infoLength = allSetupsForSide.Length;
            this.info = new SingleProgramInfo[infoLength];
            for (int index = 0; index < infoLength; index++)
            {
                // A setup counts as selected when its id appears anywhere in isSelected.
                // isSelected must not be null here, because Any throws on null.
                this.info[index] = new SingleProgramInfo(allSetupsForSide[index], isSelected.Any(p => p == allSetupsForSide[index].ProgramId));
            }
        }

        /// <summary>
        /// Missing covers both a side with no selection and an id that is not among its setups.
        /// </summary>
        public ProgramSelection SelectionStatus(ProgramId programId)
        {
            var searchResult = Locate(programId);
            if (searchResult == null)
            {
                return ProgramSelection.Missing;
            }
            else if (searchResult.IsSelected == false)
            {
                return ProgramSelection.Skipped;
            }
            else
            {
                return ProgramSelection.Selected;
            }
        }

        public string ProgramTemplate(ProgramId programId)
        {
            return Locate(programId)?.ProgramTemplate;
        }

        public string Rationale(ProgramId programId)
        {
            return Locate(programId)?.RationaleName;
        }

        public ProgramId[] GetReprescribedPrograms()
        {
            if (this.info == null)
            {
                return new ProgramId[0];
            }
            // The returned ids keep setup order.
            return this.info.Where(p => p.IsReprescribed).Select(p => p.ProgramId).ToArray();
        }

        private SingleProgramInfo Locate(ProgramId programId)
        {
            if (this.info == null)
            {
                return null;
            }
            return this.info.FirstOrDefault(i => i.ProgramId == programId);
        }

        /// <summary>
        /// Pairs a setup with a selection flag that is fixed at construction and a represcribed
        /// flag that can change.
        /// </summary>
        private class SingleProgramInfo
        {
            public string ProgramTemplate => this.setup.ProgramTemplate;
            public string RationaleName => this.setup.RationaleName;
            public bool IsSelected { get; }
            public ProgramId ProgramId => this.setup.ProgramId;
            public bool IsReprescribed { get; set; }

            private readonly ProgramSetup setup;
            public SingleProgramInfo(ProgramSetup program, bool selected)
            {
                this.setup = program;
                IsSelected = selected;
            }
        }
    }
}
