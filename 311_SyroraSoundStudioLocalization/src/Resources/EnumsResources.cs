//------------------------------------------------------------------------------
// Resource class for EnumsResources.resx: one property per key the program reads.
//------------------------------------------------------------------------------

namespace Syrora.SoundStudio.Localization
{
    /// <summary>
    /// Holds display texts as lazily cached ILocalized&lt;string&gt; instances, each fetched
    /// through GetLocalizedString.
    /// </summary>
    public sealed class EnumsResources : ResourcesBase
    {
        /// <summary>
        /// Created on the first read of Current and reused after that; the constructor is private,
        /// so Current is the only source of an instance.
        /// </summary>
        private static EnumsResources current;

        private EnumsResources()
            : base("Syrora.SoundStudio.Localization.Resources.EnumsResources", typeof(EnumsResources).Assembly)
        {
        }

        /// <summary>
        /// Each read after the first returns the same instance, so the cached fields below are
        /// shared by every caller.
        /// </summary>
        public static EnumsResources Current => current ?? (current = new EnumsResources());

        /// <summary>
        /// Each field stays null until its property is first read, which then stores the ILocalized
        /// returned for its key. Later reads return that same object, so PropertyChanged handlers
        /// attached to it stay attached to the instance every caller sees.
        /// </summary>
        private ILocalized<string> measurementUnitsFeetDescription;

        /// <summary>
        /// Every key here joins a prefix, a value name and the suffix Description, for example
        /// MeasurementUnits, Feet and Description; MeasurementUnits matches the type of
        /// ObservableHcpData.SceneUnits.
        /// </summary>
        public ILocalized<string> MeasurementUnitsFeetDescription => this.measurementUnitsFeetDescription ?? (this.measurementUnitsFeetDescription = this.GetLocalizedString("MeasurementUnitsFeetDescription"));

        private ILocalized<string> measurementUnitsMetersDescription;

        public ILocalized<string> MeasurementUnitsMetersDescription => this.measurementUnitsMetersDescription ?? (this.measurementUnitsMetersDescription = this.GetLocalizedString("MeasurementUnitsMetersDescription"));

        /// <summary>
        /// Eight reverberation texts follow, Hall through SmallRoom, in ordinal key order rather
        /// than any order of size.
        /// </summary>
        private ILocalized<string> reverberationHallDescription;

        public ILocalized<string> ReverberationHallDescription => this.reverberationHallDescription ?? (this.reverberationHallDescription = this.GetLocalizedString("ReverberationHallDescription"));

        private ILocalized<string> reverberationLargeChamberDescription;

        public ILocalized<string> ReverberationLargeChamberDescription => this.reverberationLargeChamberDescription ?? (this.reverberationLargeChamberDescription = this.GetLocalizedString("ReverberationLargeChamberDescription"));

        private ILocalized<string> reverberationLargeRoomDescription;

        public ILocalized<string> ReverberationLargeRoomDescription => this.reverberationLargeRoomDescription ?? (this.reverberationLargeRoomDescription = this.GetLocalizedString("ReverberationLargeRoomDescription"));

        private ILocalized<string> reverberationMediumChamberDescription;

        public ILocalized<string> ReverberationMediumChamberDescription => this.reverberationMediumChamberDescription ?? (this.reverberationMediumChamberDescription = this.GetLocalizedString("ReverberationMediumChamberDescription"));

        private ILocalized<string> reverberationMediumRoomDescription;

        public ILocalized<string> ReverberationMediumRoomDescription => this.reverberationMediumRoomDescription ?? (this.reverberationMediumRoomDescription = this.GetLocalizedString("ReverberationMediumRoomDescription"));

        private ILocalized<string> reverberationOpenSpaceDescription;

        public ILocalized<string> ReverberationOpenSpaceDescription => this.reverberationOpenSpaceDescription ?? (this.reverberationOpenSpaceDescription = this.GetLocalizedString("ReverberationOpenSpaceDescription"));

        private ILocalized<string> reverberationSmallChamberDescription;

        public ILocalized<string> ReverberationSmallChamberDescription => this.reverberationSmallChamberDescription ?? (this.reverberationSmallChamberDescription = this.GetLocalizedString("ReverberationSmallChamberDescription"));

        private ILocalized<string> reverberationSmallRoomDescription;

        public ILocalized<string> ReverberationSmallRoomDescription => this.reverberationSmallRoomDescription ?? (this.reverberationSmallRoomDescription = this.GetLocalizedString("ReverberationSmallRoomDescription"));

        /// <summary>
        /// Two sorting texts for sounds, Date and Name. A further value of this kind needs its own
        /// key and a property here carrying the same string.
        /// </summary>
        private ILocalized<string> soundSortingModeDateDescription;

        public ILocalized<string> SoundSortingModeDateDescription => this.soundSortingModeDateDescription ?? (this.soundSortingModeDateDescription = this.GetLocalizedString("SoundSortingModeDateDescription"));

        private ILocalized<string> soundSortingModeNameDescription;

        public ILocalized<string> SoundSortingModeNameDescription => this.soundSortingModeNameDescription ?? (this.soundSortingModeNameDescription = this.GetLocalizedString("SoundSortingModeNameDescription"));

        /// <summary>
        /// Filter texts Custom, Favorites and Recent follow. The last two share names with the
        /// favorite and recent scene lists in ObservableHcpData, but nothing here links them.
        /// </summary>
        private ILocalized<string> tileFilterModeCustomDescription;

        public ILocalized<string> TileFilterModeCustomDescription => this.tileFilterModeCustomDescription ?? (this.tileFilterModeCustomDescription = this.GetLocalizedString("TileFilterModeCustomDescription"));

        private ILocalized<string> tileFilterModeFavoritesDescription;

        public ILocalized<string> TileFilterModeFavoritesDescription => this.tileFilterModeFavoritesDescription ?? (this.tileFilterModeFavoritesDescription = this.GetLocalizedString("TileFilterModeFavoritesDescription"));

        private ILocalized<string> tileFilterModeRecentDescription;

        public ILocalized<string> TileFilterModeRecentDescription => this.tileFilterModeRecentDescription ?? (this.tileFilterModeRecentDescription = this.GetLocalizedString("TileFilterModeRecentDescription"));

        /// <summary>
        /// The tile sorting texts come last because TileSortingMode sorts after TileFilterMode in
        /// ordinal key order.
        /// </summary>
        private ILocalized<string> tileSortingModeLastUseDescription;

        public ILocalized<string> TileSortingModeLastUseDescription => this.tileSortingModeLastUseDescription ?? (this.tileSortingModeLastUseDescription = this.GetLocalizedString("TileSortingModeLastUseDescription"));

        private ILocalized<string> tileSortingModeTitleDescription;

        /// <summary>
        /// Seventeen keys in all, each with its own field and property pair.
        /// </summary>
        public ILocalized<string> TileSortingModeTitleDescription => this.tileSortingModeTitleDescription ?? (this.tileSortingModeTitleDescription = this.GetLocalizedString("TileSortingModeTitleDescription"));
    }
}
