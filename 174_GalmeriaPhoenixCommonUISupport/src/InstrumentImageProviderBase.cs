/*
 * Finds WPF application resources for hearing-instrument images and hotspot maps. It builds
 * resource keys from an image family, style, fitting level, acoustic options and feature codes,
 * and tries them from most to least specific. The image family comes from a configuration document
 * that is loaded once. Results are cached by instrument, side and acoustics. The image and hotspot
 * methods share cachedImageFamily, so a change of family seen by either method empties the caches.
 * When no side-specific image exists, the generic image is returned for the right side and
 * mirrored for the left, and an unknown-instrument resource is the last fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

namespace Galmeria.Phoenix.CommonUI.Support
{
    using static Galmeria.Phoenix.BusinessLogic.HipcConfigurationExtensions; // 202's HipcConfiguration extensions (171 repeats Style/FittingLevel/BatterySize with the same signatures; this inner import is found first)
    public abstract class InstrumentImageProviderBase : IInstrumentImageProvider
    {
        /// <summary>
        /// Separator placed between every part of a resource key.
        /// </summary>
        protected const string PartJoint = "_";

        private readonly Lazy<IConfigurationManagerSupport> configurationManagerSupport;

        private readonly Dictionary<CacheLookupKey, ImageSource> imageCache = new();
        private readonly Dictionary<CacheLookupKey, ImageHotspots> hotspotCache = new();
        /// <summary>
        /// Built on first use by CreateFamilyMapping and kept for the lifetime of the provider.
        /// </summary>
        private Dictionary<string, string> familyMapping;
        /// <summary>
        /// Family of the last instrument looked up. When it differs, the cached entries are
        /// discarded.
        /// </summary>
        private string cachedImageFamily;

        /// <summary>
        /// Feature codes for custom styles and telecoil, appended as key parts in
        /// CreateCustomStyleFeaturesCombinations and CreateFeaturesCombinations.
        /// </summary>
        private const string VolumeControl = "VC";
        private const string PushButton = "PB";
        private const string Wireless = "WL";
        private const string Telecoil = "T";

        protected InstrumentImageProviderBase(Lazy<IConfigurationManagerSupport> configurationManagerSupport)
        {
            this.configurationManagerSupport = configurationManagerSupport;
        }

        public object TryGetInstrumentImage(InstrumentKey instrumentKey, StrictSide side, params AcousticOption[] acoustics)
        {
            if (instrumentKey == null)
            {
                return null;
            }

            var currentFamily = GetInstrumentImageFamily(instrumentKey);
            var cacheKey = new CacheLookupKey(instrumentKey, side, acoustics);

            // A family change clears only the image cache here, while the hotspot path clears both
            // caches.
            if (cachedImageFamily == currentFamily)
            {
                if (imageCache.TryGetValue(cacheKey, out var cachedImage))
                {
                    return cachedImage;
                }
            }
            else
            {
                cachedImageFamily = currentFamily;
                imageCache.Clear();
            }

            // First pass: keys with the side name as suffix, e.g. "Fam_Style_Level_Left".
            var lookupKeys = CreateLookupKeys(instrumentKey, side.ToString(), acoustics);
            var image = GetImage(lookupKeys);

            if (image != null)
            {
                AddToImageCache(cacheKey, image);
                return image;
            }

            // Second pass: the same keys with no side suffix, treated as a right-side drawing.
            lookupKeys = CreateLookupKeys(instrumentKey, null, acoustics);
            image = GetImage(lookupKeys);

            if (image != null && side == StrictSide.Right)
            {
                AddToImageCache(cacheKey, image);
                return image;
            }

            if (image != null && side == StrictSide.Left)
            {
                // Mirrors the generic image horizontally with ScaleTransform(-1, 1) to produce the
                // left-side image.
                var flipped = new TransformedBitmap();
                flipped.BeginInit();
                flipped.Source = image as BitmapSource;
                flipped.Transform = new ScaleTransform(-1, 1);
                flipped.EndInit();
                FreezeIfPossible(flipped);
                AddToImageCache(cacheKey, flipped);

                return flipped;
            }

            // Last fallback, e.g. "Image_Unknown_Instrument_Left". The result is cached even when
            // the resource is missing and the value is null.
            var key = $"Image_Unknown_Instrument{PartJoint}{side}";
            image = GetImage(new[] { key });

            AddToImageCache(cacheKey, image);
            return image;
        }

        public ImageHotspots TryGetInstrumentImageHotspots(InstrumentKey instrumentKey, StrictSide side, params AcousticOption[] acoustics)
        {
            if (instrumentKey == null)
            {
                return null;
            }

            var currentFamily = GetInstrumentImageFamily(instrumentKey);
            var cacheKey = new CacheLookupKey(instrumentKey, side, acoustics);

            if (cachedImageFamily == currentFamily)
            {
                if (hotspotCache.TryGetValue(cacheKey, out var cachedImage))
                {
                    return cachedImage;
                }
            }
            else
            {
                cachedImageFamily = currentFamily;
                ClearCaches();
            }

            // Hotspot keys use "Hotspots" as the suffix in place of a side, so both sides resolve
            // to the same key list.
            var lookupKeys = CreateLookupKeys(instrumentKey, "Hotspots", acoustics);
            var image = GetHotspots(lookupKeys);

            if (image != null)
            {
                AddToHotspotCache(cacheKey, image);
                return image;
            }

            image = GetHotspots(new[] { "Image_Unknown_Instrument_Hotspots" });
            AddToHotspotCache(cacheKey, image);

            return image;
        }

        public virtual object TryGetUnknownInstrumentImage(InstrumentKey instrumentKey, StrictSide side, params AcousticOption[] acoustics)
        {
            return null;
        }

        public virtual object TryGetInstrumentImageWireframe(InstrumentKey instrumentKey, StrictSide side)
        {
            return null;
        }

        /// <summary>
        /// Returns the first key that resolves to an ImageSource, so the order of the keys sets the
        /// priority. Returns null when there is no current Application.
        /// </summary>
        protected ImageSource GetImage(IList<string> lookupKeys)
        {
            if (lookupKeys == null)
            {
                return null;
            }

            foreach (var lookupKey in lookupKeys)
            {
                var image = System.Windows.Application.Current?.TryFindResource(lookupKey) as ImageSource;

                if (image != null)
                {
                    FreezeIfPossible(image);
                    return image;
                }
            }

            return null;
        }

        private void FreezeIfPossible(ImageSource image)
        {
            if (image.CanFreeze)
            {
                // A frozen Freezable is read-only and can be shared across threads, which lets the
                // cached instance be handed out repeatedly.
                image.Freeze();
            }
        }

        /// <summary>
        /// SingleOrDefault throws InvalidOperationException if two options share an AcousticType.
        /// Keys go from single options to combinations, in the order Left, Right, Left+Right, Both,
        /// Right+Both, Left+Both, all three. A null or empty array yields no keys.
        /// </summary>
        protected virtual IList<string> CreateAcousticsCombinations(string baseKey, AcousticOption[] acoustics)
        {
            var lookupKeys = new List<string>();
            var leftAcoustic = acoustics?.SingleOrDefault(c => c.AcousticType == AcousticType.Left);
            var rightAcoustic = acoustics?.SingleOrDefault(c => c.AcousticType == AcousticType.Right);
            var bothAcoustic = acoustics?.SingleOrDefault(c => c.AcousticType == AcousticType.Both);

            if (leftAcoustic != null)
            {
                lookupKeys.Add(Concat(baseKey, leftAcoustic.Value));
            }

            if (rightAcoustic != null)
            {
                lookupKeys.Add(Concat(baseKey, rightAcoustic.Value));
            }

            if (leftAcoustic != null && rightAcoustic != null)
            {
                lookupKeys.Add(Concat(baseKey, leftAcoustic.Value, rightAcoustic.Value));
            }

            if (bothAcoustic != null)
            {
                lookupKeys.Add(Concat(baseKey, bothAcoustic.Value));
            }

            if (rightAcoustic != null && bothAcoustic != null)
            {
                lookupKeys.Add(Concat(baseKey, rightAcoustic.Value, bothAcoustic.Value));
            }

            if (leftAcoustic != null && bothAcoustic != null)
            {
                lookupKeys.Add(Concat(baseKey, leftAcoustic.Value, bothAcoustic.Value));
            }

            if (leftAcoustic != null && rightAcoustic != null && bothAcoustic != null)
            {
                lookupKeys.Add(Concat(baseKey, leftAcoustic.Value, rightAcoustic.Value, bothAcoustic.Value));
            }

            return lookupKeys;
        }

        /// <summary>
        /// Each part is cut to the text after its last '.' and null becomes empty. For example,
        /// ("A.B.Fam", "x.Style") gives "Fam_Style". The params array passed in is rewritten in
        /// place.
        /// </summary>
        protected string Concat(params string[] parts)
        {
            return string.Join(PartJoint, RemoveHIPCNotation(parts));
        }

        protected void ClearCaches()
        {
            imageCache.Clear();
            hotspotCache.Clear();
        }
		
        private void AddToImageCache(CacheLookupKey key, ImageSource img)
        {
            imageCache[key] = img;
        }
        
        private void AddToHotspotCache(CacheLookupKey key, ImageHotspots img)
        {
            hotspotCache[key] = img;
        }

        private ImageHotspots GetHotspots(IEnumerable<string> lookupKeys)
        {
            foreach (var lookupKey in lookupKeys)
            { 
                var hotspots = System.Windows.Application.Current.TryFindResource(lookupKey) as ImageHotspots;

                if (hotspots != null)
                {
                    return hotspots;
                }
            }

            return null;

        }

        /// <summary>
        /// Keys are collected from general to specific and then reversed, so the most specific is
        /// tried first. Example: a non-custom instrument with family F, style S, level L, one Left
        /// acoustic A and a telecoil gives "F_S", "F_S_L", "F_S_L_A" and "F_S_L_A_T". After
        /// reversing, with suffix "Left", the result is "F_S_L_A_T_Left", "F_S_L_A_Left",
        /// "F_S_L_Left", "F_S_Left".
        /// </summary>
        public string[] CreateLookupKeys(InstrumentKey instrument, string suffix, params AcousticOption[] acoustics)
        {
            if (instrument == null)
            {
                return Array.Empty<string>();
            }

            var lookupKeys = new List<string>();
            var currentKey = GetBaseLookupKey(instrument);

            // order for lookup keys, specific first
            lookupKeys.Add(currentKey);

            // Custom instruments have a different lookup key "Custom_DF1_L_MontmarteMini_R.png"
            if (InstrumentFeatures.IsCustom(instrument))
            {
                // Custom instruments add battery size instead of fitting level, then the wireless,
                // push-button and volume-control combinations.
                currentKey = Concat(currentKey, instrument.InstrumentId.BatterySize());
                lookupKeys.Add(currentKey);

                var customStyleFeaturesCombinations = CreateCustomStyleFeaturesCombinations(currentKey, instrument);
                lookupKeys.AddRange(customStyleFeaturesCombinations);
            }
            else
            {
                currentKey = GetBaseLookupKeyWithFittingLevel(instrument);
                lookupKeys.Add(currentKey);

                // Only an explicit false stops here, so null module data still continues to the
                // acoustic keys. When it stops, only the base keys are returned.
                if (instrument.SmartSpeakerModuleData?.State.IsSmartSpeakerAttachedAndWorking() is false)
                {
                    lookupKeys.Reverse();
                    return AppendSuffixIfNeeded(lookupKeys, suffix);
                }
                
                var acousticsCombinations = CreateAcousticsCombinations(currentKey, acoustics);

                lookupKeys.AddRange(acousticsCombinations);

                // Feature combinations are built on every acoustic key but not on the plain
                // fitting-level key.
                foreach (var acousticsCombination in acousticsCombinations)
                {
                    var featuresCombination = CreateFeaturesCombinations(acousticsCombination, instrument);
                    lookupKeys.AddRange(featuresCombination);
                }
            }

            lookupKeys.Reverse();
            return AppendSuffixIfNeeded(lookupKeys, suffix);
        }

        private string[] AppendSuffixIfNeeded(List<string> lookupKeys, string suffix)
        {
            if (!string.IsNullOrWhiteSpace(suffix))
            {
                // Example: the key "F_S" with the suffix "Hotspots" becomes "F_S_Hotspots". A null
                // or blank suffix leaves the keys unchanged.
                return lookupKeys.Select(key => key + PartJoint + suffix).ToArray();
            }

            return lookupKeys.ToArray();
        }

        private string GetBaseLookupKey(InstrumentKey instrument)
        {
            return Concat(GetInstrumentImageFamily(instrument), instrument.InstrumentId.Style());
        }

        private string GetBaseLookupKeyWithFittingLevel(InstrumentKey instrument)
        {
            return Concat(GetInstrumentImageFamily(instrument), instrument.InstrumentId.Style(), instrument.InstrumentId.FittingLevel());
        }

        private string GetInstrumentImageFamily(InstrumentKey instrument)
        {
            if (instrument == null)
            {
                return string.Empty;
            }

            familyMapping ??= CreateFamilyMapping();

            // The lookup is case-insensitive. An unmapped family gives an empty string, so the key
            // starts with the separator, e.g. "_Style".
            return familyMapping.TryGetValue(instrument.Family.Name, out var family)
                ? family
                : string.Empty;
        }
        
        /// <summary>
        /// When the same family name appears in several groups, the last group wins. A null
        /// document gives an empty mapping, and that empty mapping is then kept, so the document is
        /// not loaded again.
        /// </summary>
        private Dictionary<string, string> CreateFamilyMapping()
        {
            var imageGroupMappings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var documentContent = configurationManagerSupport.Value.LoadConfigurationDocument<InstrumentImageFamilyLayout>("InstrumentImageConfiguration", "CommonUI");

            if (documentContent != null)
            {
                foreach (var group in documentContent.ImageGroups)
                {
                    foreach (var family in group.Families)
                    {
                        imageGroupMappings[family.FamilyName] = group.GroupName;
                    }
                }
            }

            return imageGroupMappings;
        }

        private IEnumerable<string> CreateFeaturesCombinations(string baseKey, InstrumentKey instrument)
        {
            var featurePrefixesOrdered = new List<string>();

            if (InstrumentFeatures.HasTelecoil(instrument))
            {
                featurePrefixesOrdered.Add(Telecoil);
            }

            return CreateFeaturesCombinations(featurePrefixesOrdered)
                .Select(combination => Concat(baseKey, combination))
                .ToArray();
        }

        /// <summary>
        /// Returns every non-empty ordered subset, 2^n - 1 entries. Example: ["WL", "PB", "VC"]
        /// gives VC, PB, PB_VC, WL, WL_VC, WL_PB, WL_PB_VC, with the first prefix always written
        /// first.
        /// </summary>
        private IEnumerable<string> CreateFeaturesCombinations(IList<string> featurePrefixes)
        {
            var result = new List<string>();

            if (featurePrefixes.Count == 0)
            {
                return result;
            }

            if (featurePrefixes.Count == 1)
            {
                result.Add(featurePrefixes[0]);
                return result;
            }

            // The combinations of the remaining prefixes are computed once and reused: first on
            // their own, then with the head prefix in front.
            var headlessArray = featurePrefixes.Skip(1).ToArray();
            var headlessCombinations = CreateFeaturesCombinations(headlessArray).ToList();

            result.AddRange(headlessCombinations);

            result.Add(featurePrefixes[0]);
            result.AddRange(headlessCombinations.Select(combination => Concat(featurePrefixes[0], combination)));

            return result;
        }

        private IEnumerable<string> CreateCustomStyleFeaturesCombinations(string baseKey, InstrumentKey instrument)
        {
            var pushButton = instrument.HasAnyPushButton();
            var wirelessRF = instrument.HasWirelessRF();
            var volumeControl = instrument.HasControlWheel();
            var customStyleFeaturePrefixes = new List<string>();

            if (wirelessRF)
            {
                customStyleFeaturePrefixes.Add(Wireless);
            }

            if (pushButton)
            {
                customStyleFeaturePrefixes.Add(PushButton);
            }

            if (volumeControl)
            {
                customStyleFeaturePrefixes.Add(VolumeControl);
            }

            return CreateFeaturesCombinations(customStyleFeaturePrefixes)
                .Select(combination => Concat(baseKey, combination))
                .ToArray();
        }

        private string[] RemoveHIPCNotation(string[] parts)
        {
            for (var i = 0; i < parts.Length; i++)
            {
                parts[i] = RemoveHIPCNotation(parts[i]);
            }

            return parts;
        }

        /// <summary>
        /// Returns the text after the last '.', or the whole string if it has no dot. Example:
        /// "x.y.Z" gives "Z".
        /// </summary>
        private string RemoveHIPCNotation(string input)
        {
            return input?[(input.LastIndexOf(".", StringComparison.Ordinal) + 1)..] ?? string.Empty;
        }

        /// <summary>
        /// Dictionary key for both caches. The acoustic values are joined in array order, so the
        /// same options in a different order make a different key.
        /// </summary>
        private class CacheLookupKey
        {
            public CacheLookupKey(InstrumentKey key, StrictSide side, params AcousticOption[] acoustics)
            {
                Instrument = key;
                Side = side;

                if (acoustics != null)
                {
                    var acousticValues = new StringBuilder();
                    foreach (var acoustic in acoustics)
                    {
                        acousticValues.Append(acoustic.Value);
                    }

                    Acoustics = acousticValues.ToString();
                }
            }

            private InstrumentKey Instrument { get; }

            private StrictSide Side { get; }

            private string Acoustics { get; }

            public override bool Equals(object obj)
            {
                if (obj is not CacheLookupKey other)
                {
                    return false;
                }

                // Instrument is compared with ==, so equality follows InstrumentKey's == operator.
                return Instrument == other.Instrument &&
                       Side == other.Side &&
                       string.Equals(Acoustics, other.Acoustics);
            }

            public override int GetHashCode()
            {
                // Combines the three fields using the 397 multiplier, and treats null parts as 0.
                return ((Instrument?.GetHashCode() ?? 0) * 397 ^ (int)Side) * 397 ^ (Acoustics?.GetHashCode() ?? 0);
            }
        }
    }
}
