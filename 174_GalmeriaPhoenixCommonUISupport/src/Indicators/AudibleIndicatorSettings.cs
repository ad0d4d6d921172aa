/*
 * Keeps four per-side UI items for audible indicator settings: a spoken-notification language
 * selection, an offset level selection, an option command for the spoken notification level under
 * end-user settings, and a level-selection info icon. The constructor builds one of each for every
 * side it is given, using injected factories. Initialize, SubscribeToEvents and
 * UnsubscribeFromEvents then loop over the same stored sides and forward the call to each item in
 * the same fixed order. Items exist only for the sides passed at construction, so every indexer
 * lookup in the later loops uses a side that was filled here.
 */
using System.Runtime.CompilerServices;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Indicators
{
    [Export(IsSingleton = false)]
    public class AudibleIndicatorSettings : NotifyPropertyChanged
    {
        public ObservableSideable<SpokenNotificationLanguageSelection> LanguageSelection { get; } = new();
        public ObservableSideable<IIndicatorDataItem> LevelSelection { get; } = new();
        public ObservableSideable<IIndicatorDataItem> LevelSelectionOnSEUS { get; } = new();
        public ObservableSideable<LevelSelectionInfoIcon> LevelSelectionInfoIcon { get; } = new();

        /// <summary>
        /// Kept so that the lifecycle loops reach exactly the sides whose items the constructor
        /// created.
        /// </summary>
        private readonly StrictSide[] sides;

        [ImportingConstructor]
        public AudibleIndicatorSettings(StrictSide[] sides, SpokenNotificationLanguageSelection.Factory languageSelectionFactory,
            SpokenNotificationOffsetLevelSelection.Factory levelSelectionFactory, IndicatorOptionCommand.Factory indicatorOptionCommandFactory,
            LevelSelectionInfoIcon.Factory levelSelectionInfoIconFactory)
        {
            this.sides = sides;

            foreach (StrictSide side in sides)
            {
                LanguageSelection[side] = languageSelectionFactory(side);
                LevelSelection[side] = levelSelectionFactory(side);
                // The four strings name the trimmer, unit, group and section of the spoken
                // notification level setting.
                LevelSelectionOnSEUS[side] = indicatorOptionCommandFactory(side, "SpokenNotificationLevel", "EndUserSettings", "Indicators", "SpokenNotification");
                ((IndicatorOptionCommand)LevelSelectionOnSEUS[side])?.UseSimpleUndoRedo();
                LevelSelectionInfoIcon[side] = levelSelectionInfoIconFactory(side);
            }
        }

        public void Initialize(SideCouplingData sideCoupling)
        {
            foreach (StrictSide side in sides)
            {
                LanguageSelection[side].Initialize(sideCoupling);
                LevelSelection[side].Initialize(sideCoupling);
                LevelSelectionOnSEUS[side].Initialize(sideCoupling);
                // Unlike the other three items, the info icon takes no side coupling data and
                // works out its state from the connection and the instrument selection.
                LevelSelectionInfoIcon[side].Initialize();
            }
        }

        public void SubscribeToEvents()
        {
            foreach (StrictSide side in sides)
            {
                LanguageSelection[side].SubscribeToEvents();
                LevelSelection[side].SubscribeToEvents();
                LevelSelectionOnSEUS[side].SubscribeToEvents();
                LevelSelectionInfoIcon[side].SubscribeToEvents();
            }
        }

        /// <summary>
        /// Mirrors SubscribeToEvents item for item, so every handler attached there is detached
        /// here.
        /// </summary>
        public void UnsubscribeFromEvents()
        {
            foreach (StrictSide side in sides)
            {
                LanguageSelection[side].UnsubscribeFromEvents();
                LevelSelection[side].UnsubscribeFromEvents();
                LevelSelectionOnSEUS[side].UnsubscribeFromEvents();
                LevelSelectionInfoIcon[side].UnsubscribeFromEvents();
            }
        }

        [ImportingFactory]
        public delegate AudibleIndicatorSettings Factory(StrictSide[] sides);
    }
}
