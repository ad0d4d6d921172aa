/*
 * Holds the program setups as a required serialized array. An indexer finds or replaces a setup by
 * program id, and Copy deep-copies the array entry by entry. The setter only overwrites an
 * existing slot and never grows the array, so every program must already have a placeholder entry.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    [DataDictionary.DataDictionary(Type = "Data", Service = "Godzilla", DataSensitivity = DataDictionary.Sensitivity.Indifferent)]
    [SessionDataContract]
    public class ProgramConfiguration
    {
        [DataMember(Order = 10, IsRequired = true)]
        [DataDictionary.DataDictionary(ValidFrom = "20.2")]
        public ProgramSetup[] ProgramSetups { get; set; }

        [DataDictionary.DataDictionaryValidateIgnore("Indexer, has array property defined")]
        public ProgramSetup this[ProgramId programId]
        {
            // Null entries are skipped by the null-conditional check; no match returns null, and
            // two entries with the same id make SingleOrDefault throw.
            get => ProgramSetups.SingleOrDefault(e => e?.ProgramId == programId);
            set
            {
                // The indexer key and the assigned setup's own id must agree.
                if (programId != value.ProgramId)
                    throw new ArgumentException("Invalid program. Mismatch in program id");

                var index = Array.FindIndex(ProgramSetups, e => e.ProgramId == programId);
                if (index < 0)
                    throw new ArgumentException("Invalid program. No placeholder is available for " + programId);

                ProgramSetups[index] = value;
            }
        }

        public ProgramConfiguration Copy()
        {
            // If the source array is null, the copy's array also stays null.
            ProgramConfiguration copy = new ProgramConfiguration();
            // ProgramSetups
            if (this.ProgramSetups != null)
            {
                if (this.ProgramSetups.Rank == 1)
                {
                    copy.ProgramSetups = new ProgramSetup[this.ProgramSetups.Length];
                    for (int i = 0; i < this.ProgramSetups.Length; i++)
                    {
                        // Null entries stay null in the copy, so every setup keeps its original
                        // index.
                        if(ProgramSetups[i] != null)
                            copy.ProgramSetups.SetValue(this.ProgramSetups[i].Copy(), i);
                    }
                }
                else
                    throw new NotImplementedException("DeepCopy implementation does not support more than one array dimension here!");
            }
            return copy;
        }
    }
}
