using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Module.WatchIntegration.Core.Program
{
    /// <summary>
    /// Data class used to carry information about a list of <see cref="WatchProgramInfo"/>
    /// objects.
    /// </summary>
    public class WatchProgramsState
    {
        /// <summary>
        /// Initializes a new instance of a <see cref="WatchProgramsState"/> class.
        /// </summary>
        /// <param name="availablePrograms">A collection of <see cref="WatchProgramInfo"/>
        /// objects that are available.</param>
        /// <param name="selectedProgram"><see cref="WatchProgramInfo"/> object, which
        /// describes the currently selected hearing program.</param>
        /// <param name="selectedProgramOptions"><see cref="WatchProgramOptions"/> object, which
        /// describes the options for the currently selected hearing program.</param>
        public WatchProgramsState(IEnumerable<WatchProgramInfo> availablePrograms,
                                  WatchProgramInfo selectedProgram, 
                                  WatchProgramOptions selectedProgramOptions)
        {
            // The sequence is stored as given, not copied. A lazy or mutable source can therefore
            // change what Equals, GetHashCode and serialization see later.
            AvailablePrograms = availablePrograms;
            SelectedProgram = selectedProgram;
            SelectedProgramOptions = selectedProgramOptions;
        }

        /// <summary>
        /// A collection of <see cref="WatchProgramInfo"/> objects that are available.
        /// </summary>
        [JsonPropertyName("availablePrograms")]
        public IEnumerable<WatchProgramInfo> AvailablePrograms { get; }

        /// <summary>
        /// <see cref="WatchProgramInfo"/> object, which describes the currently
        /// selected hearing program.
        /// </summary>
        [JsonPropertyName("selectedProgram")]
        public WatchProgramInfo SelectedProgram { get; }

        /// <summary>
        /// <see cref="WatchProgramOptions"/> object, which
        /// describes the options for the currently selected hearing program.
        /// </summary>
        [JsonPropertyName("selectedProgramOptions")]
        public WatchProgramOptions SelectedProgramOptions { get; }

        /// <summary>
        /// Creates a hashcode based on the hash created by the collection of <see cref="WatchProgramInfo"/>
        /// objects, <see cref="WatchProgramInfo"/> object and <see cref="WatchProgramOptions"/>.
        /// </summary>
        /// <returns>Hashcode of this instance.</returns>
        public override int GetHashCode()
        {
            var hash = new System.HashCode();

            // A null program list adds nothing to the hash, and neither does an empty one. Both
            // therefore hash the same way as a state with no programs.
            if(AvailablePrograms != null)
            {
                // Items are added in order, which matches SequenceEqual in Equals: the same
                // programs in a different order give a different hash and are not equal.
                foreach (var item in AvailablePrograms)
                {
                    hash.Add(item);
                }
            }
            
            hash.Add(SelectedProgram);
            hash.Add(SelectedProgramOptions);
            return hash.ToHashCode();
        }

        /// <summary>
        /// Compares this instance to an object and returns true if they are equal.
        /// They are deemed equal if the object is a <see cref="WatchProgramsState"/>
        /// and the collection of <see cref="WatchProgramInfo"/> objects, <see cref="WatchProgramInfo"/>
        /// object and <see cref="WatchProgramOptions"/> object of both objects are equal.
        /// </summary>
        /// <param name="obj">The object to compare this instance to.</param>
        /// <returns>True if this instance and obj are equal.</returns>
        public override bool Equals(object obj)
        {
            var equal = false;

            if (obj is WatchProgramsState other)
            {
                // If this list is not null and the other's is, the other side counts as an empty
                // list, so an empty list equals a null one. If this list is null, it equals only
                // another null.
                var statesEqual = 
                    ((AvailablePrograms)?.SequenceEqual(other?.AvailablePrograms ??
                       new List<WatchProgramInfo>())) ?? 
                    (other?.AvailablePrograms == null);
                
                // SelectedProgram and SelectedProgramOptions are both compared null-safely.
                equal =  statesEqual &&
                        (SelectedProgram?.Equals(other.SelectedProgram) ?? other.SelectedProgram == null) &&
                        (SelectedProgramOptions?.Equals(other.SelectedProgramOptions) ?? other.SelectedProgramOptions == null);
            }

            return equal;
        }
    }
}
