/*
 * Exposes localized troubleshooting texts as static read-only string properties on the partial
 * Strings class. Each getter passes one fixed key, spelled exactly like the property's own name,
 * together with resourceCulture to ResourceManager.GetString, and returns whatever that call
 * yields. Nothing is cached, so every read performs a fresh lookup and reflects the culture in
 * effect at that moment. The properties share only those two members, hold no state of their own,
 * and can be read in any order or from any page. Renaming a property leaves its key string
 * unchanged, so the lookup still works; changing the key string requires a matching resource
 * entry, or the lookup finds nothing.
 */
namespace Syrora.OneApp.Lib.UI.Translations {
    public partial class Strings {
        
        /// <summary>
        /// The value is looked up on every read rather than stored. When resourceCulture is null,
        /// GetString uses the current UI culture of the calling thread, so the same property can
        /// return different languages before and after that culture changes.
        /// </summary>
        public static string Troubleshooting_CheckPhoneUpdates_IOS_Step5 {
            get {
                // Lookup falls back through parent cultures. For example, with culture da-DK it
                // tries da-DK, then da, then the neutral resources, and returns the first match. A
                // name that exists in none of them yields null rather than an exception, so
                // callers that concatenate or measure the text must tolerate null.
                return ResourceManager.GetString("Troubleshooting_CheckPhoneUpdates_IOS_Step5", resourceCulture);
            }
        }
        
        /// <summary>
        /// The title and the numbered step keys are separate resource entries, and no code here
        /// links a title to its steps. Adding a further step means adding both a resource entry and
        /// a property of this same shape.
        /// </summary>
        public static string Troubleshooting_CheckPhoneUpdates_Title {
            get {
                return ResourceManager.GetString("Troubleshooting_CheckPhoneUpdates_Title", resourceCulture);
            }
        }
        
        /// <summary>
        /// The base key and its suffixed variants (_Paragraph, _Step1, _Step2) are distinct names.
        /// GetString matches the whole name, not a prefix, so reading this property never returns a
        /// paragraph or step text.
        /// </summary>
        public static string Troubleshooting_CloseApp {
            get {
                return ResourceManager.GetString("Troubleshooting_CloseApp", resourceCulture);
            }
        }
        
        /// <summary>
        /// Paragraph and step texts come from their own keys, so a translation can supply one and
        /// not the other. A key with no entry returns null only for that property; the others are
        /// unaffected.
        /// </summary>
        public static string Troubleshooting_CloseApp_Paragraph {
            get {
                return ResourceManager.GetString("Troubleshooting_CloseApp_Paragraph", resourceCulture);
            }
        }
        
        /// <summary>
        /// The digit in a step key is only part of the name. Nothing in these getters orders or
        /// counts steps, so Step1 and Step2 are read independently, and their sequence is up to
        /// whoever displays them.
        /// </summary>
        public static string Troubleshooting_CloseApp_Step1 {
            get {
                return ResourceManager.GetString("Troubleshooting_CloseApp_Step1", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same lookup as Step1 with a different name. Because each getter is self-contained,
        /// removing one of the pair does not break the other.
        /// </summary>
        public static string Troubleshooting_CloseApp_Step2 {
            get {
                return ResourceManager.GetString("Troubleshooting_CloseApp_Step2", resourceCulture);
            }
        }
        
        /// <summary>
        /// Common_ entries use the same per-read lookup as every other property here. Two reads
        /// separated by a culture switch can therefore return texts in different languages, with no
        /// stale copy kept.
        /// </summary>
        public static string Troubleshooting_Common_GoToSettings {
            get {
                return ResourceManager.GetString("Troubleshooting_Common_GoToSettings", resourceCulture);
            }
        }
        
        /// <summary>
        /// Reading this property has no side effects beyond the resource lookup. It can be called
        /// as often as needed, though each call repeats the search through the culture chain.
        /// </summary>
        public static string Troubleshooting_Common_QuickSettings {
            get {
                return ResourceManager.GetString("Troubleshooting_Common_QuickSettings", resourceCulture);
            }
        }
        
        /// <summary>
        /// ShowSolutions and ShowSolutionsButton are unrelated keys as far as this code is
        /// concerned. One existing in a translation does not imply the other does; each falls back
        /// on its own.
        /// </summary>
        public static string Troubleshooting_Common_ShowSolutions {
            get {
                return ResourceManager.GetString("Troubleshooting_Common_ShowSolutions", resourceCulture);
            }
        }
        
        /// <summary>
        /// Key matching is exact. With ResourceManager.IgnoreCase at its default of false, a
        /// resource entry spelled with different letter case than this literal would not be found.
        /// </summary>
        public static string Troubleshooting_Common_ShowSolutionsButton {
            get {
                return ResourceManager.GetString("Troubleshooting_Common_ShowSolutionsButton", resourceCulture);
            }
        }
        
        /// <summary>
        /// The connector-related properties from here on (Rca, Scart, Toslink, TvaMiniJack) each
        /// read one resource name and share no logic. A new connector type needs its own property
        /// and entry.
        /// </summary>
        public static string Troubleshooting_ConnectRca {
            get {
                return ResourceManager.GetString("Troubleshooting_ConnectRca", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same per-read lookup with a different key. The key literal and the property name must
        /// stay identical in spelling for the pattern of this class to hold.
        /// </summary>
        public static string Troubleshooting_ConnectScart {
            get {
                return ResourceManager.GetString("Troubleshooting_ConnectScart", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns the localized text for this key, or null if neither the requested culture nor
        /// any parent culture nor the neutral set contains it.
        /// </summary>
        public static string Troubleshooting_ConnectToslink {
            get {
                return ResourceManager.GetString("Troubleshooting_ConnectToslink", resourceCulture);
            }
        }
        
        /// <summary>
        /// The embedded capitals in TvaMiniJack are part of the exact key. Writing the resource
        /// entry as Minijack, as the later Minijack_Step keys do, would make this lookup miss under
        /// case-sensitive matching.
        /// </summary>
        public static string Troubleshooting_ConnectTvaMiniJack {
            get {
                return ResourceManager.GetString("Troubleshooting_ConnectTvaMiniJack", resourceCulture);
            }
        }
        
        /// <summary>
        /// Note the mixed casing between ConnectingTVA here and Tva elsewhere. Each literal is
        /// matched as written, so both spellings must appear exactly so in the resources.
        /// </summary>
        public static string Troubleshooting_ConnectingTVA {
            get {
                return ResourceManager.GetString("Troubleshooting_ConnectingTVA", resourceCulture);
            }
        }
        
        /// <summary>
        /// The ConnectivityBottomSheet entries split into Caption_ and Title_ keys, one per
        /// combination of left, right and mono states. This class does not map a connection state
        /// to a key; it only exposes each combination as its own property.
        /// </summary>
        public static string Troubleshooting_ConnectivityBottomSheet_Caption_BothDisconnected {
            get {
                return ResourceManager.GetString("Troubleshooting_ConnectivityBottomSheet_Caption_BothDisconnected", resourceCulture);
            }
        }
        
        /// <summary>
        /// For example, a left-connected, right-disconnected state reads this caption key and,
        /// separately, the matching Title_ key further down. The two reads are independent and may
        /// fall back to different cultures.
        /// </summary>
        public static string Troubleshooting_ConnectivityBottomSheet_Caption_LeftConnected_RightDisconnected {
            get {
                return ResourceManager.GetString("Troubleshooting_ConnectivityBottomSheet_Caption_LeftConnected_RightDisconnected", resourceCulture);
            }
        }
        
        /// <summary>
        /// Mirror of the previous caption with left and right swapped. Mixing up the two properties
        /// shows the wrong side to the user, since nothing here checks which side applies.
        /// </summary>
        public static string Troubleshooting_ConnectivityBottomSheet_Caption_LeftDisconnected_RightConnected {
            get {
                return ResourceManager.GetString("Troubleshooting_ConnectivityBottomSheet_Caption_LeftDisconnected_RightConnected", resourceCulture);
            }
        }
        
        /// <summary>
        /// Mono variant of the disconnected caption, read like the others. It is a separate entry
        /// from BothDisconnected, so both need translations.
        /// </summary>
        public static string Troubleshooting_ConnectivityBottomSheet_Caption_MonoDisconnected {
            get {
                return ResourceManager.GetString("Troubleshooting_ConnectivityBottomSheet_Caption_MonoDisconnected", resourceCulture);
            }
        }
        
        /// <summary>
        /// Caption for the waiting state. Like every getter here it returns the current-culture
        /// text at the moment of reading; a page that reads it once and keeps the string will not
        /// pick up a later language change.
        /// </summary>
        public static string Troubleshooting_ConnectivityBottomSheet_Caption_PleaseWait {
            get {
                return ResourceManager.GetString("Troubleshooting_ConnectivityBottomSheet_Caption_PleaseWait", resourceCulture);
            }
        }
        
        /// <summary>
        /// The titles cover more combinations than the captions, including connecting states. Each
        /// title is still a single exact-name lookup.
        /// </summary>
        public static string Troubleshooting_ConnectivityBottomSheet_Title_AllDisconnected {
            get {
                return ResourceManager.GetString("Troubleshooting_ConnectivityBottomSheet_Title_AllDisconnected", resourceCulture);
            }
        }
        
        /// <summary>
        /// Title key for the both-connected state, read on demand with the shared culture.
        /// </summary>
        public static string Troubleshooting_ConnectivityBottomSheet_Title_BothConnected {
            get {
                return ResourceManager.GetString("Troubleshooting_ConnectivityBottomSheet_Title_BothConnected", resourceCulture);
            }
        }
        
        /// <summary>
        /// Connecting-state title. The key spells the state in the name, so the connecting and
        /// connected titles are entirely separate entries.
        /// </summary>
        public static string Troubleshooting_ConnectivityBottomSheet_Title_BothConnecting {
            get {
                return ResourceManager.GetString("Troubleshooting_ConnectivityBottomSheet_Title_BothConnecting", resourceCulture);
            }
        }
        
        /// <summary>
        /// Combination title keys put Left before Right in every name. The literal must match the
        /// resource name in that same order.
        /// </summary>
        public static string Troubleshooting_ConnectivityBottomSheet_Title_LeftConnected_RightConnecting {
            get {
                return ResourceManager.GetString("Troubleshooting_ConnectivityBottomSheet_Title_LeftConnected_RightConnecting", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same lookup shape. There is no shared helper between these getters, so a change to how
        /// lookup works must be made in each property.
        /// </summary>
        public static string Troubleshooting_ConnectivityBottomSheet_Title_LeftConnected_RightDisconnected {
            get {
                return ResourceManager.GetString("Troubleshooting_ConnectivityBottomSheet_Title_LeftConnected_RightDisconnected", resourceCulture);
            }
        }
        
        /// <summary>
        /// Reverse of the LeftConnected_RightConnecting title, read independently.
        /// </summary>
        public static string Troubleshooting_ConnectivityBottomSheet_Title_LeftConnecting_RightConnected {
            get {
                return ResourceManager.GetString("Troubleshooting_ConnectivityBottomSheet_Title_LeftConnecting_RightConnected", resourceCulture);
            }
        }
        
        /// <summary>
        /// Title for a left-disconnected, right-connected state, matching the caption key of the
        /// same combination by name only.
        /// </summary>
        public static string Troubleshooting_ConnectivityBottomSheet_Title_LeftDisconnected_RightConnected {
            get {
                return ResourceManager.GetString("Troubleshooting_ConnectivityBottomSheet_Title_LeftDisconnected_RightConnected", resourceCulture);
            }
        }
        
        /// <summary>
        /// Mono titles mirror the binaural ones for a single device. They are separate keys, so
        /// each needs its own translation.
        /// </summary>
        public static string Troubleshooting_ConnectivityBottomSheet_Title_MonoConnected {
            get {
                return ResourceManager.GetString("Troubleshooting_ConnectivityBottomSheet_Title_MonoConnected", resourceCulture);
            }
        }
        
        /// <summary>
        /// Mono connecting title, read the same way as the others.
        /// </summary>
        public static string Troubleshooting_ConnectivityBottomSheet_Title_MonoConnecting {
            get {
                return ResourceManager.GetString("Troubleshooting_ConnectivityBottomSheet_Title_MonoConnecting", resourceCulture);
            }
        }
        
        /// <summary>
        /// Paragraph1 and Paragraph2 are independent entries. The numbers are part of the names and
        /// imply no ordering enforced here.
        /// </summary>
        public static string Troubleshooting_ContactHcp_Paragraph1 {
            get {
                return ResourceManager.GetString("Troubleshooting_ContactHcp_Paragraph1", resourceCulture);
            }
        }
        
        /// <summary>
        /// Second paragraph key, looked up on its own; it returns null independently of Paragraph1
        /// if absent.
        /// </summary>
        public static string Troubleshooting_ContactHcp_Paragraph2 {
            get {
                return ResourceManager.GetString("Troubleshooting_ContactHcp_Paragraph2", resourceCulture);
            }
        }
        
        /// <summary>
        /// Title for the same group, again a separate exact-name lookup.
        /// </summary>
        public static string Troubleshooting_ContactHcp_Title {
            get {
                return ResourceManager.GetString("Troubleshooting_ContactHcp_Title", resourceCulture);
            }
        }
        
        /// <summary>
        /// The base DisablePhoneSystemSounds key and its Step keys are distinct names, as with the
        /// other step groups.
        /// </summary>
        public static string Troubleshooting_DisablePhoneSystemSounds {
            get {
                return ResourceManager.GetString("Troubleshooting_DisablePhoneSystemSounds", resourceCulture);
            }
        }
        
        public static string Troubleshooting_DisablePhoneSystemSounds_Step1 {
            get {
                return ResourceManager.GetString("Troubleshooting_DisablePhoneSystemSounds_Step1", resourceCulture);
            }
        }
        
        public static string Troubleshooting_DisablePhoneSystemSounds_Step2 {
            get {
                return ResourceManager.GetString("Troubleshooting_DisablePhoneSystemSounds_Step2", resourceCulture);
            }
        }
        
        /// <summary>
        /// The digit inside Follow3rules is part of the literal key and carries no count used by
        /// code here.
        /// </summary>
        public static string Troubleshooting_Follow3rules {
            get {
                return ResourceManager.GetString("Troubleshooting_Follow3rules", resourceCulture);
            }
        }
        
        /// <summary>
        /// Section-level heading key, read per access with resourceCulture.
        /// </summary>
        public static string Troubleshooting_GeneralConnectivityIssues {
            get {
                return ResourceManager.GetString("Troubleshooting_GeneralConnectivityIssues", resourceCulture);
            }
        }
        
        /// <summary>
        /// The GeneralTroubleshooting_ properties each map to one entry; the Subtitle variant below
        /// is a separate name, not derived from this one.
        /// </summary>
        public static string Troubleshooting_GeneralTroubleshooting_Batteries {
            get {
                return ResourceManager.GetString("Troubleshooting_GeneralTroubleshooting_Batteries", resourceCulture);
            }
        }
        
        public static string Troubleshooting_GeneralTroubleshooting_Connectivity {
            get {
                return ResourceManager.GetString("Troubleshooting_GeneralTroubleshooting_Connectivity", resourceCulture);
            }
        }
        
        public static string Troubleshooting_GeneralTroubleshooting_TvAdapter {
            get {
                return ResourceManager.GetString("Troubleshooting_GeneralTroubleshooting_TvAdapter", resourceCulture);
            }
        }
        
        /// <summary>
        /// Subtitle key built by appending _Subtitle to the TvAdapter name. Only the full literal
        /// is looked up, so renaming the TvAdapter entry does not carry over to this one.
        /// </summary>
        public static string Troubleshooting_GeneralTroubleshooting_TvAdapter_Subtitle {
            get {
                return ResourceManager.GetString("Troubleshooting_GeneralTroubleshooting_TvAdapter_Subtitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// The trailing _label is lowercase, unlike the Label suffixes used elsewhere. Matching is
        /// exact by default, so the resource entry must keep this lowercase form.
        /// </summary>
        public static string Troubleshooting_HearingAidsDisconnected_IfThatDoesntHelp_label {
            get {
                return ResourceManager.GetString("Troubleshooting_HearingAidsDisconnected_IfThatDoesntHelp_label", resourceCulture);
            }
        }
        
        public static string Troubleshooting_HearingAidsDisconnected_OtherSolutions_Subtitle {
            get {
                return ResourceManager.GetString("Troubleshooting_HearingAidsDisconnected_OtherSolutions_Subtitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Page title key for this group. Reading it does not affect any other property's value.
        /// </summary>
        public static string Troubleshooting_HearingAidsDisconnected_PageTitle {
            get {
                return ResourceManager.GetString("Troubleshooting_HearingAidsDisconnected_PageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Single-key text for this topic, returned as found in the first matching culture.
        /// </summary>
        public static string Troubleshooting_HowToPairHaAndTva {
            get {
                return ResourceManager.GetString("Troubleshooting_HowToPairHaAndTva", resourceCulture);
            }
        }
        
        public static string Troubleshooting_JumpingPrograms {
            get {
                return ResourceManager.GetString("Troubleshooting_JumpingPrograms", resourceCulture);
            }
        }
        
        /// <summary>
        /// Minijack step keys use a lowercase j, while TvaMiniJack and Tva_WithMiniJack use
        /// uppercase. Each literal matches only its own spelling.
        /// </summary>
        public static string Troubleshooting_Minijack_Step1 {
            get {
                return ResourceManager.GetString("Troubleshooting_Minijack_Step1", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Minijack_Step2 {
            get {
                return ResourceManager.GetString("Troubleshooting_Minijack_Step2", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Minijack_Step3 {
            get {
                return ResourceManager.GetString("Troubleshooting_Minijack_Step3", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Notice_ keys each have a counterpart without the Notice_ prefix further down, such
        /// as TvSoundsOffOn. They are different names, so a translation for one does not serve the
        /// other.
        /// </summary>
        public static string Troubleshooting_Notice_AppSwitchingPrograms {
            get {
                return ResourceManager.GetString("Troubleshooting_Notice_AppSwitchingPrograms", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Notice_PhoneInterruptTv {
            get {
                return ResourceManager.GetString("Troubleshooting_Notice_PhoneInterruptTv", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Notice_TvSoundTooLoud {
            get {
                return ResourceManager.GetString("Troubleshooting_Notice_TvSoundTooLoud", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Notice_TvSoundsOffOn {
            get {
                return ResourceManager.GetString("Troubleshooting_Notice_TvSoundsOffOn", resourceCulture);
            }
        }
        
        /// <summary>
        /// Left and right titles each have a _SystemNotification variant. The variant is a separate
        /// entry; nothing here falls back from the variant to the plain title if it is absent.
        /// </summary>
        public static string Troubleshooting_OneHearingAidDisconnected_TitleLeftHi {
            get {
                return ResourceManager.GetString("Troubleshooting_OneHearingAidDisconnected_TitleLeftHi", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns null if the translation for this variant is absent from every culture in the
        /// chain, even when the plain TitleLeftHi entry exists.
        /// </summary>
        public static string Troubleshooting_OneHearingAidDisconnected_TitleLeftHi_SystemNotification {
            get {
                return ResourceManager.GetString("Troubleshooting_OneHearingAidDisconnected_TitleLeftHi_SystemNotification", resourceCulture);
            }
        }
        
        public static string Troubleshooting_OneHearingAidDisconnected_TitleRightHi {
            get {
                return ResourceManager.GetString("Troubleshooting_OneHearingAidDisconnected_TitleRightHi", resourceCulture);
            }
        }
        
        public static string Troubleshooting_OneHearingAidDisconnected_TitleRightHi_SystemNotification {
            get {
                return ResourceManager.GetString("Troubleshooting_OneHearingAidDisconnected_TitleRightHi_SystemNotification", resourceCulture);
            }
        }
        
        /// <summary>
        /// Top-level page title, looked up on every read like all other properties.
        /// </summary>
        public static string Troubleshooting_PageTitle {
            get {
                return ResourceManager.GetString("Troubleshooting_PageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// The PairAgainHearingAids group has many Instruction keys whose alphabetical order here
        /// does not reflect any step order. Display order is not decided by these getters.
        /// </summary>
        public static string Troubleshooting_PairAgainHearingAids_BottomSheetAction {
            get {
                return ResourceManager.GetString("Troubleshooting_PairAgainHearingAids_BottomSheetAction", resourceCulture);
            }
        }
        
        public static string Troubleshooting_PairAgainHearingAids_BottomSheetTitle {
            get {
                return ResourceManager.GetString("Troubleshooting_PairAgainHearingAids_BottomSheetTitle", resourceCulture);
            }
        }
        
        public static string Troubleshooting_PairAgainHearingAids_ButtonTitle {
            get {
                return ResourceManager.GetString("Troubleshooting_PairAgainHearingAids_ButtonTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each Instruction key is fetched independently, so instructions can be recombined or
        /// reordered without touching this code.
        /// </summary>
        public static string Troubleshooting_PairAgainHearingAids_InstructionPairAgain {
            get {
                return ResourceManager.GetString("Troubleshooting_PairAgainHearingAids_InstructionPairAgain", resourceCulture);
            }
        }
        
        public static string Troubleshooting_PairAgainHearingAids_InstructionRestartHearingAids {
            get {
                return ResourceManager.GetString("Troubleshooting_PairAgainHearingAids_InstructionRestartHearingAids", resourceCulture);
            }
        }
        
        public static string Troubleshooting_PairAgainHearingAids_InstructionReturnToApp {
            get {
                return ResourceManager.GetString("Troubleshooting_PairAgainHearingAids_InstructionReturnToApp", resourceCulture);
            }
        }
        
        public static string Troubleshooting_PairAgainHearingAids_InstructionSelectHearingAids {
            get {
                return ResourceManager.GetString("Troubleshooting_PairAgainHearingAids_InstructionSelectHearingAids", resourceCulture);
            }
        }
        
        public static string Troubleshooting_PairAgainHearingAids_InstructionSelectHearingAidsAgain {
            get {
                return ResourceManager.GetString("Troubleshooting_PairAgainHearingAids_InstructionSelectHearingAidsAgain", resourceCulture);
            }
        }
        
        public static string Troubleshooting_PairAgainHearingAids_InstructionTapBelowSettings {
            get {
                return ResourceManager.GetString("Troubleshooting_PairAgainHearingAids_InstructionTapBelowSettings", resourceCulture);
            }
        }
        
        public static string Troubleshooting_PairAgainHearingAids_InstructionTapForgetDevice {
            get {
                return ResourceManager.GetString("Troubleshooting_PairAgainHearingAids_InstructionTapForgetDevice", resourceCulture);
            }
        }
        
        public static string Troubleshooting_PairAgainHearingAids_InstructionTapPair {
            get {
                return ResourceManager.GetString("Troubleshooting_PairAgainHearingAids_InstructionTapPair", resourceCulture);
            }
        }
        
        /// <summary>
        /// InstructionTitle sits among the Instruction keys but is an ordinary entry with no
        /// special role in the lookup.
        /// </summary>
        public static string Troubleshooting_PairAgainHearingAids_InstructionTitle {
            get {
                return ResourceManager.GetString("Troubleshooting_PairAgainHearingAids_InstructionTitle", resourceCulture);
            }
        }
        
        public static string Troubleshooting_PairAgainHearingAids_InstructionUnpairHearingAids {
            get {
                return ResourceManager.GetString("Troubleshooting_PairAgainHearingAids_InstructionUnpairHearingAids", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Step1 and Step2 keys of this group are separate from its Instruction keys; neither
        /// set is built from the other.
        /// </summary>
        public static string Troubleshooting_PairAgainHearingAids_Step1 {
            get {
                return ResourceManager.GetString("Troubleshooting_PairAgainHearingAids_Step1", resourceCulture);
            }
        }
        
        public static string Troubleshooting_PairAgainHearingAids_Step2 {
            get {
                return ResourceManager.GetString("Troubleshooting_PairAgainHearingAids_Step2", resourceCulture);
            }
        }
        
        public static string Troubleshooting_PairAgainHearingAids_Title {
            get {
                return ResourceManager.GetString("Troubleshooting_PairAgainHearingAids_Title", resourceCulture);
            }
        }
        
        public static string Troubleshooting_PairTva {
            get {
                return ResourceManager.GetString("Troubleshooting_PairTva", resourceCulture);
            }
        }
        
        /// <summary>
        /// PairTvaAgain and PairTva are distinct prefixes. GetString does not treat one as related
        /// to the other.
        /// </summary>
        public static string Troubleshooting_PairTvaAgain {
            get {
                return ResourceManager.GetString("Troubleshooting_PairTvaAgain", resourceCulture);
            }
        }
        
        public static string Troubleshooting_PairTvaAgain_Step1 {
            get {
                return ResourceManager.GetString("Troubleshooting_PairTvaAgain_Step1", resourceCulture);
            }
        }
        
        /// <summary>
        /// Step2A, Step2A1, Step2A2, Step2B and Step2C3 are plain names. Letters and digits after
        /// Step carry no nesting here; each is one flat lookup.
        /// </summary>
        public static string Troubleshooting_PairTvaAgain_Step2A {
            get {
                return ResourceManager.GetString("Troubleshooting_PairTvaAgain_Step2A", resourceCulture);
            }
        }
        
        public static string Troubleshooting_PairTvaAgain_Step2A1 {
            get {
                return ResourceManager.GetString("Troubleshooting_PairTvaAgain_Step2A1", resourceCulture);
            }
        }
        
        public static string Troubleshooting_PairTvaAgain_Step2A2 {
            get {
                return ResourceManager.GetString("Troubleshooting_PairTvaAgain_Step2A2", resourceCulture);
            }
        }
        
        public static string Troubleshooting_PairTvaAgain_Step2B {
            get {
                return ResourceManager.GetString("Troubleshooting_PairTvaAgain_Step2B", resourceCulture);
            }
        }
        
        /// <summary>
        /// Read the same way as the neighbouring Step2 keys, with no relation to them beyond the
        /// shared spelling.
        /// </summary>
        public static string Troubleshooting_PairTvaAgain_Step2C3 {
            get {
                return ResourceManager.GetString("Troubleshooting_PairTvaAgain_Step2C3", resourceCulture);
            }
        }
        
        public static string Troubleshooting_PairTvaAgain_Step3 {
            get {
                return ResourceManager.GetString("Troubleshooting_PairTvaAgain_Step3", resourceCulture);
            }
        }
        
        /// <summary>
        /// Only one step key exists for the PairTva prefix; it is looked up exactly like the
        /// multi-step groups.
        /// </summary>
        public static string Troubleshooting_PairTva_Step1 {
            get {
                return ResourceManager.GetString("Troubleshooting_PairTva_Step1", resourceCulture);
            }
        }
        
        public static string Troubleshooting_PhoneInterruptTv {
            get {
                return ResourceManager.GetString("Troubleshooting_PhoneInterruptTv", resourceCulture);
            }
        }
        
        /// <summary>
        /// The PlaySound paragraphs are numbered one to three and read independently, so each can
        /// be absent or present per culture.
        /// </summary>
        public static string Troubleshooting_PlaySound_Paragraph1 {
            get {
                return ResourceManager.GetString("Troubleshooting_PlaySound_Paragraph1", resourceCulture);
            }
        }
        
        public static string Troubleshooting_PlaySound_Paragraph2 {
            get {
                return ResourceManager.GetString("Troubleshooting_PlaySound_Paragraph2", resourceCulture);
            }
        }
        
        public static string Troubleshooting_PlaySound_Paragraph3 {
            get {
                return ResourceManager.GetString("Troubleshooting_PlaySound_Paragraph3", resourceCulture);
            }
        }
        
        public static string Troubleshooting_PlaySound_Title {
            get {
                return ResourceManager.GetString("Troubleshooting_PlaySound_Title", resourceCulture);
            }
        }
        
        /// <summary>
        /// The base PutSilentMode key and its Paragraph keys follow the same pattern as the other
        /// paragraph groups.
        /// </summary>
        public static string Troubleshooting_PutSilentMode {
            get {
                return ResourceManager.GetString("Troubleshooting_PutSilentMode", resourceCulture);
            }
        }
        
        public static string Troubleshooting_PutSilentMode_Paragraph1 {
            get {
                return ResourceManager.GetString("Troubleshooting_PutSilentMode_Paragraph1", resourceCulture);
            }
        }
        
        public static string Troubleshooting_PutSilentMode_Paragraph2 {
            get {
                return ResourceManager.GetString("Troubleshooting_PutSilentMode_Paragraph2", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Paragraph1 and Paragraph2 keys below extend this name; each is still looked up in
        /// full and separately.
        /// </summary>
        public static string Troubleshooting_PutTvaCloserToHearingAids {
            get {
                return ResourceManager.GetString("Troubleshooting_PutTvaCloserToHearingAids", resourceCulture);
            }
        }
        
        public static string Troubleshooting_PutTvaCloserToHearingAids_Paragraph1 {
            get {
                return ResourceManager.GetString("Troubleshooting_PutTvaCloserToHearingAids_Paragraph1", resourceCulture);
            }
        }
        
        public static string Troubleshooting_PutTvaCloserToHearingAids_Paragraph2 {
            get {
                return ResourceManager.GetString("Troubleshooting_PutTvaCloserToHearingAids_Paragraph2", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Rca_Step1 {
            get {
                return ResourceManager.GetString("Troubleshooting_Rca_Step1", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Rca_Step2 {
            get {
                return ResourceManager.GetString("Troubleshooting_Rca_Step2", resourceCulture);
            }
        }
        
        /// <summary>
        /// The ReconnectHearingAids group starts its step keys at Step2. Any preceding step text
        /// must come from another key, since none is read here under this prefix.
        /// </summary>
        public static string Troubleshooting_ReconnectHearingAids_Description {
            get {
                return ResourceManager.GetString("Troubleshooting_ReconnectHearingAids_Description", resourceCulture);
            }
        }
        
        public static string Troubleshooting_ReconnectHearingAids_Step2 {
            get {
                return ResourceManager.GetString("Troubleshooting_ReconnectHearingAids_Step2", resourceCulture);
            }
        }
        
        public static string Troubleshooting_ReconnectHearingAids_Step3 {
            get {
                return ResourceManager.GetString("Troubleshooting_ReconnectHearingAids_Step3", resourceCulture);
            }
        }
        
        public static string Troubleshooting_ReconnectHearingAids_Title {
            get {
                return ResourceManager.GetString("Troubleshooting_ReconnectHearingAids_Title", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same Description plus Step2 and Step3 pattern as ReconnectHearingAids, with its own
        /// separate entries.
        /// </summary>
        public static string Troubleshooting_RemoveOtherBluetoothConnections_Description {
            get {
                return ResourceManager.GetString("Troubleshooting_RemoveOtherBluetoothConnections_Description", resourceCulture);
            }
        }
        
        public static string Troubleshooting_RemoveOtherBluetoothConnections_Step2 {
            get {
                return ResourceManager.GetString("Troubleshooting_RemoveOtherBluetoothConnections_Step2", resourceCulture);
            }
        }
        
        public static string Troubleshooting_RemoveOtherBluetoothConnections_Step3 {
            get {
                return ResourceManager.GetString("Troubleshooting_RemoveOtherBluetoothConnections_Step3", resourceCulture);
            }
        }
        
        public static string Troubleshooting_RemoveOtherBluetoothConnections_Title {
            get {
                return ResourceManager.GetString("Troubleshooting_RemoveOtherBluetoothConnections_Title", resourceCulture);
            }
        }
        
        /// <summary>
        /// Description and Title for this group are fetched as two lookups; changing the culture
        /// between them can give mismatched languages.
        /// </summary>
        public static string Troubleshooting_RemovePairingsWithOtherDevices_Description {
            get {
                return ResourceManager.GetString("Troubleshooting_RemovePairingsWithOtherDevices_Description", resourceCulture);
            }
        }
        
        public static string Troubleshooting_RemovePairingsWithOtherDevices_Title {
            get {
                return ResourceManager.GetString("Troubleshooting_RemovePairingsWithOtherDevices_Title", resourceCulture);
            }
        }
        
        public static string Troubleshooting_RepeatingStreamingBreaks {
            get {
                return ResourceManager.GetString("Troubleshooting_RepeatingStreamingBreaks", resourceCulture);
            }
        }
        
        /// <summary>
        /// The RepetitiveDisconnectionsBottomSheet keys include two checkbox labels. They are texts
        /// only; no checkbox state is read or stored by these getters.
        /// </summary>
        public static string Troubleshooting_RepetitiveDisconnectionsBottomSheet_Description {
            get {
                return ResourceManager.GetString("Troubleshooting_RepetitiveDisconnectionsBottomSheet_Description", resourceCulture);
            }
        }
        
        public static string Troubleshooting_RepetitiveDisconnectionsBottomSheet_ShowNeverCheckBox {
            get {
                return ResourceManager.GetString("Troubleshooting_RepetitiveDisconnectionsBottomSheet_ShowNeverCheckBox", resourceCulture);
            }
        }
        
        public static string Troubleshooting_RepetitiveDisconnectionsBottomSheet_ShowPartiallyCheckBox {
            get {
                return ResourceManager.GetString("Troubleshooting_RepetitiveDisconnectionsBottomSheet_ShowPartiallyCheckBox", resourceCulture);
            }
        }
        
        public static string Troubleshooting_RepetitiveDisconnectionsBottomSheet_Title {
            get {
                return ResourceManager.GetString("Troubleshooting_RepetitiveDisconnectionsBottomSheet_Title", resourceCulture);
            }
        }
        
        /// <summary>
        /// The RestartApp_Android keys name platform-specific steps. This code returns them on
        /// every platform; choosing when to show them is not done here.
        /// </summary>
        public static string Troubleshooting_RestartApp_Android_ForceStop {
            get {
                return ResourceManager.GetString("Troubleshooting_RestartApp_Android_ForceStop", resourceCulture);
            }
        }
        
        public static string Troubleshooting_RestartApp_Android_OpenAppSettings {
            get {
                return ResourceManager.GetString("Troubleshooting_RestartApp_Android_OpenAppSettings", resourceCulture);
            }
        }
        
        public static string Troubleshooting_RestartApp_Android_StartAppAgain {
            get {
                return ResourceManager.GetString("Troubleshooting_RestartApp_Android_StartAppAgain", resourceCulture);
            }
        }
        
        /// <summary>
        /// The RestartHearingAids keys mix LabelText, TitleText and paragraph variants. Each is its
        /// own entry and the suffix style must be matched exactly.
        /// </summary>
        public static string Troubleshooting_RestartHearingAids_ConfirmButtonText {
            get {
                return ResourceManager.GetString("Troubleshooting_RestartHearingAids_ConfirmButtonText", resourceCulture);
            }
        }
        
        public static string Troubleshooting_RestartHearingAids_OpenBatteryDrawerLabelText {
            get {
                return ResourceManager.GetString("Troubleshooting_RestartHearingAids_OpenBatteryDrawerLabelText", resourceCulture);
            }
        }
        
        public static string Troubleshooting_RestartHearingAids_OpenBatteryDrawerTitleText {
            get {
                return ResourceManager.GetString("Troubleshooting_RestartHearingAids_OpenBatteryDrawerTitleText", resourceCulture);
            }
        }
        
        /// <summary>
        /// PutIntoChargerLabelText is split into Paragraph1 and Paragraph2; there is no single key
        /// holding both texts.
        /// </summary>
        public static string Troubleshooting_RestartHearingAids_PutIntoChargerLabelText_Paragraph1 {
            get {
                return ResourceManager.GetString("Troubleshooting_RestartHearingAids_PutIntoChargerLabelText_Paragraph1", resourceCulture);
            }
        }
        
        public static string Troubleshooting_RestartHearingAids_PutIntoChargerLabelText_Paragraph2 {
            get {
                return ResourceManager.GetString("Troubleshooting_RestartHearingAids_PutIntoChargerLabelText_Paragraph2", resourceCulture);
            }
        }
        
        public static string Troubleshooting_RestartHearingAids_PutIntoChargerTitleText {
            get {
                return ResourceManager.GetString("Troubleshooting_RestartHearingAids_PutIntoChargerTitleText", resourceCulture);
            }
        }
        
        /// <summary>
        /// Group title, read like every other key with resourceCulture and fallback.
        /// </summary>
        public static string Troubleshooting_RestartHearingAids_Title {
            get {
                return ResourceManager.GetString("Troubleshooting_RestartHearingAids_Title", resourceCulture);
            }
        }
        
        /// <summary>
        /// Scart steps one to three are three separate lookups, each of which may fall back to a
        /// different culture depending on which translations exist.
        /// </summary>
        public static string Troubleshooting_Scart_Step1 {
            get {
                return ResourceManager.GetString("Troubleshooting_Scart_Step1", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Scart_Step2 {
            get {
                return ResourceManager.GetString("Troubleshooting_Scart_Step2", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Scart_Step3 {
            get {
                return ResourceManager.GetString("Troubleshooting_Scart_Step3", resourceCulture);
            }
        }
        
        /// <summary>
        /// Toslink has two step keys, read independently like the other connector groups.
        /// </summary>
        public static string Troubleshooting_Toslink_Step1 {
            get {
                return ResourceManager.GetString("Troubleshooting_Toslink_Step1", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Toslink_Step2 {
            get {
                return ResourceManager.GetString("Troubleshooting_Toslink_Step2", resourceCulture);
            }
        }
        
        /// <summary>
        /// In 3Rules1 to 3Rules3 the leading 3 and the trailing digit are both just characters of
        /// the key. These three entries are not derived from Follow3rules.
        /// </summary>
        public static string Troubleshooting_TroubleshootingSolutionGroup_3Rules1 {
            get {
                return ResourceManager.GetString("Troubleshooting_TroubleshootingSolutionGroup_3Rules1", resourceCulture);
            }
        }
        
        public static string Troubleshooting_TroubleshootingSolutionGroup_3Rules2 {
            get {
                return ResourceManager.GetString("Troubleshooting_TroubleshootingSolutionGroup_3Rules2", resourceCulture);
            }
        }
        
        public static string Troubleshooting_TroubleshootingSolutionGroup_3Rules3 {
            get {
                return ResourceManager.GetString("Troubleshooting_TroubleshootingSolutionGroup_3Rules3", resourceCulture);
            }
        }
        
        /// <summary>
        /// Button, Notice and Title for TryWithoutHearingAids are three unrelated lookups as far as
        /// this code goes.
        /// </summary>
        public static string Troubleshooting_TryWithoutHearingAids_Button {
            get {
                return ResourceManager.GetString("Troubleshooting_TryWithoutHearingAids_Button", resourceCulture);
            }
        }
        
        public static string Troubleshooting_TryWithoutHearingAids_Notice {
            get {
                return ResourceManager.GetString("Troubleshooting_TryWithoutHearingAids_Notice", resourceCulture);
            }
        }
        
        public static string Troubleshooting_TryWithoutHearingAids_Title {
            get {
                return ResourceManager.GetString("Troubleshooting_TryWithoutHearingAids_Title", resourceCulture);
            }
        }
        
        /// <summary>
        /// The TurnOffBluetoothInOtherNearbyPhones paragraphs and title follow the paragraph
        /// pattern, each a single exact-name lookup.
        /// </summary>
        public static string Troubleshooting_TurnOffBluetoothInOtherNearbyPhones_Paragraph1 {
            get {
                return ResourceManager.GetString("Troubleshooting_TurnOffBluetoothInOtherNearbyPhones_Paragraph1", resourceCulture);
            }
        }
        
        public static string Troubleshooting_TurnOffBluetoothInOtherNearbyPhones_Paragraph2 {
            get {
                return ResourceManager.GetString("Troubleshooting_TurnOffBluetoothInOtherNearbyPhones_Paragraph2", resourceCulture);
            }
        }
        
        public static string Troubleshooting_TurnOffBluetoothInOtherNearbyPhones_Title {
            get {
                return ResourceManager.GetString("Troubleshooting_TurnOffBluetoothInOtherNearbyPhones_Title", resourceCulture);
            }
        }
        
        /// <summary>
        /// The first TurnOffWiFi step has two variants, HomeButton and Notch, both with lowercase
        /// iOS in the key. This class returns either on request and does not pick between them.
        /// </summary>
        public static string Troubleshooting_TurnOffWiFi_FirstInstructionStepLabel_iOS_HomeButton {
            get {
                return ResourceManager.GetString("Troubleshooting_TurnOffWiFi_FirstInstructionStepLabel_iOS_HomeButton", resourceCulture);
            }
        }
        
        public static string Troubleshooting_TurnOffWiFi_FirstInstructionStepLabel_iOS_Notch {
            get {
                return ResourceManager.GetString("Troubleshooting_TurnOffWiFi_FirstInstructionStepLabel_iOS_Notch", resourceCulture);
            }
        }
        
        /// <summary>
        /// The second step has a single key shared by both first-step variants, so it is read the
        /// same way whichever variant preceded it.
        /// </summary>
        public static string Troubleshooting_TurnOffWiFi_SecondInstructionStepLabel {
            get {
                return ResourceManager.GetString("Troubleshooting_TurnOffWiFi_SecondInstructionStepLabel", resourceCulture);
            }
        }
        
        public static string Troubleshooting_TurnOffWiFi_Title {
            get {
                return ResourceManager.GetString("Troubleshooting_TurnOffWiFi_Title", resourceCulture);
            }
        }
        
        /// <summary>
        /// Tutorial Button and Info are separate entries read per access.
        /// </summary>
        public static string Troubleshooting_Tutorial_Button {
            get {
                return ResourceManager.GetString("Troubleshooting_Tutorial_Button", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Tutorial_Info {
            get {
                return ResourceManager.GetString("Troubleshooting_Tutorial_Info", resourceCulture);
            }
        }
        
        /// <summary>
        /// TvSoundsOffOn and TvTooLoud have Notice_ counterparts above with different names; each
        /// pair needs both entries to be translated.
        /// </summary>
        public static string Troubleshooting_TvSoundsOffOn {
            get {
                return ResourceManager.GetString("Troubleshooting_TvSoundsOffOn", resourceCulture);
            }
        }
        
        public static string Troubleshooting_TvTooLoud {
            get {
                return ResourceManager.GetString("Troubleshooting_TvTooLoud", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Tva_With keys name the four connector options and mirror the Connect keys above, but
        /// share no lookup with them.
        /// </summary>
        public static string Troubleshooting_Tva_WithMiniJack {
            get {
                return ResourceManager.GetString("Troubleshooting_Tva_WithMiniJack", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Tva_WithRca {
            get {
                return ResourceManager.GetString("Troubleshooting_Tva_WithRca", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Tva_WithScart {
            get {
                return ResourceManager.GetString("Troubleshooting_Tva_WithScart", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Tva_WithToslink {
            get {
                return ResourceManager.GetString("Troubleshooting_Tva_WithToslink", resourceCulture);
            }
        }
        
        /// <summary>
        /// Use1HearingAid carries a digit in the name; ButtonText and the two paragraph keys are
        /// separate entries.
        /// </summary>
        public static string Troubleshooting_Use1HearingAid_ButtonText {
            get {
                return ResourceManager.GetString("Troubleshooting_Use1HearingAid_ButtonText", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Use1HearingAid_Paragraph1 {
            get {
                return ResourceManager.GetString("Troubleshooting_Use1HearingAid_Paragraph1", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last paragraph key of the group. Like all properties here, it returns the
        /// current-culture text or null, with no caching and no side effects.
        /// </summary>
        public static string Troubleshooting_Use1HearingAid_Paragraph2 {
            get {
                return ResourceManager.GetString("Troubleshooting_Use1HearingAid_Paragraph2", resourceCulture);
            }
        }
    }
}
