/*
 * Pairs a left and a right AudiogramSet in an observable container and adds a module number, an id
 * and an optional modification date. Either constructor creates two separate, empty sets.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.AudiogramSupport
{
    public class SideableAudiogramSet
    {
        public SideableAudiogramSet()
        {
            Audiograms = new ObservableSideable<AudiogramSet> { Left = new AudiogramSet(), Right = new AudiogramSet() };
        }

        /// <summary>
        /// Same as the parameterless constructor, except the event aggregator is passed to the
        /// observable container.
        /// </summary>
        public SideableAudiogramSet(Lazy<IEventAggregator> eventAggregator)
        {
            Audiograms = new ObservableSideable<AudiogramSet>(eventAggregator)
            {
                Left = new AudiogramSet(),
                Right = new AudiogramSet()
            };
        }

        public ObservableSideable<AudiogramSet> Audiograms { get; }

        public int ModuleId { get; set; }

        public string Id { get; set; }

        public DateTime? ModificationDate { get; set; }
    }
}
