/*
 * Turns the raw XML held by BasicTrimmerStructure into typed per-state values for three
 * frequency-lowering settings. After ParseConfig has filled basicDefault and basicStates, each
 * subclass's ConvertBasicToFullBlown reads a fixed child element from Default and from every
 * State. It keeps the state keys, so each value can be looked up by the same key the XML used.
 * FrequencyLowering groups one instance of each setting, and its Default method fills them with
 * hard-coded values instead of XML. The SmoothingData types describe smoothing settings by kind.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{

    #region HFEnable
    internal class HFEnable : BasicTrimmerStructure
    {
        /// <summary>
        /// Keyed by the State value attribute; each entry holds the text of that State's HFCurve
        /// child.
        /// </summary>
        public Dictionary<string, string> States;
        public string Default;

        /// <summary>
        /// Creates a new States dictionary on each call, so a repeated call rebuilds it from the
        /// current basicStates instead of adding to the old entries. Default and every State must
        /// have an HFCurve child.
        /// </summary>
        public override void ConvertBasicToFullBlown()
        {
            States = new Dictionary<string, string>();

            Default = basicDefault.Element(XName.Get("HFCurve")).Value;
            foreach (KeyValuePair<string, XElement> state in this.basicStates)
            {
                States.Add(state.Key, state.Value.Element(XName.Get("HFCurve")).Value);
            }
        }

        /// <summary>
        /// The public parameterless constructors of the three subclasses satisfy the new()
        /// constraint of ParseConfig.
        /// </summary>
        public HFEnable() { }
    }
    #endregion

    #region Weight
    internal class Weight : BasicTrimmerStructure
    {
        public Dictionary<string, double> States { get; set; }

        public double Default;

        public override void ConvertBasicToFullBlown()
        {
            States = new Dictionary<string, double>();

            // Parsed with the invariant culture, so the XML must use '.' as the decimal separator,
            // as in "0.75"; a comma is not taken as a decimal point.
            Default = double.Parse(basicDefault.Element(XName.Get("CurveWeight")).Value, CultureInfo.InvariantCulture);
            foreach (KeyValuePair<string, XElement> state in basicStates)
            {
                States.Add(state.Key, double.Parse(state.Value.Element(XName.Get("CurveWeight")).Value, CultureInfo.InvariantCulture));
            }
        }

        public Weight() { }
    }
    #endregion

    #region SourceDestination
    internal class SourceDestination : BasicTrimmerStructure
    {
        /// <summary>
        /// Each of the four dictionaries is keyed by State value. The matching *Default fields hold
        /// the values taken from the Default element.
        /// </summary>
        public Dictionary<string, double> sourceLowerFreq;
        public Dictionary<string, double> sourceUpperFreq;
        public Dictionary<string, double> destinationLowerFreq;
        public Dictionary<string, double> destinationUpperFreq;

        public double sourceLowerFreqDefault;
        public double sourceUpperFreqDefault;
        public double destinationLowerFreqDefault;
        public double destinationUpperFreqDefault;

        /// <summary>
        /// All four child elements are read from Default and from every State, so the four
        /// dictionaries end up with the same key set.
        /// </summary>
        public override void ConvertBasicToFullBlown()
        {
            sourceLowerFreq = new Dictionary<string, double>();
            sourceUpperFreq = new Dictionary<string, double>();
            destinationLowerFreq = new Dictionary<string, double>();
            destinationUpperFreq = new Dictionary<string, double>();

            sourceLowerFreqDefault = double.Parse(basicDefault.Element(XName.Get("SourceLowerFreq")).Value, CultureInfo.InvariantCulture);
            sourceUpperFreqDefault = double.Parse(basicDefault.Element(XName.Get("SourceUpperFreq")).Value, CultureInfo.InvariantCulture);
            destinationLowerFreqDefault = double.Parse(basicDefault.Element(XName.Get("DestinationLowerFreq")).Value, CultureInfo.InvariantCulture);
            destinationUpperFreqDefault = double.Parse(basicDefault.Element(XName.Get("DestinationUpperFreq")).Value, CultureInfo.InvariantCulture);
            foreach (KeyValuePair<string, XElement> state in this.basicStates)
            {
                sourceLowerFreq.Add(state.Key, double.Parse(state.Value.Element(XName.Get("SourceLowerFreq")).Value, CultureInfo.InvariantCulture));
                sourceUpperFreq.Add(state.Key, double.Parse(state.Value.Element(XName.Get("SourceUpperFreq")).Value, CultureInfo.InvariantCulture));
                destinationLowerFreq.Add(state.Key, double.Parse(state.Value.Element(XName.Get("DestinationLowerFreq")).Value, CultureInfo.InvariantCulture));
                destinationUpperFreq.Add(state.Key, double.Parse(state.Value.Element(XName.Get("DestinationUpperFreq")).Value, CultureInfo.InvariantCulture));
            }
        }

        public SourceDestination() { }
    }
    #endregion

    #region all Classes
    /// <summary>
    /// Holds one instance of each setting. Their typed values stay null or zero until
    /// ConvertBasicToFullBlown runs on them or Default assigns them.
    /// </summary>
    internal class FrequencyLowering
    {
        public HFEnable hFEnable = new HFEnable();
        public SourceDestination sourceDestination = new SourceDestination();
        public Weight weight = new Weight();

        /// <summary>
        /// Assigns hard-coded values for the state keys "1" and "2". Every default frequency is 0,
        /// the weight default is 2, and hFEnable gets an empty States dictionary. basicDefault
        /// stays null on all three, so calling ConvertBasicToFullBlown on these instances would
        /// throw.
        /// </summary>
        public static FrequencyLowering Default()
        {
            FrequencyLowering f = new FrequencyLowering();
                                    f.sourceDestination.Locator = "Hallo Velo";
                                    f.sourceDestination.destinationLowerFreq = new Dictionary<string, double>();
                                    f.sourceDestination.destinationLowerFreqDefault = 0;
                                    f.sourceDestination.destinationLowerFreq.Add("1", 3984);
                                    f.sourceDestination.destinationLowerFreq.Add("2", 4141);
                                    f.sourceDestination.destinationUpperFreq = new Dictionary<string, double>();
                                    f.sourceDestination.destinationUpperFreqDefault = 0;
                                    f.sourceDestination.destinationUpperFreq.Add("1", 6797);
                                    f.sourceDestination.destinationUpperFreq.Add("2", 6953);
                                    f.sourceDestination.sourceLowerFreq = new Dictionary<string, double>();
                                    f.sourceDestination.sourceLowerFreqDefault = 0;
                                    f.sourceDestination.sourceLowerFreq.Add("1", 1484);
                                    f.sourceDestination.sourceLowerFreq.Add("2", 1797);
                                    f.sourceDestination.sourceUpperFreq = new Dictionary<string, double>();
                                    f.sourceDestination.sourceUpperFreqDefault = 0;
                                    f.sourceDestination.sourceUpperFreq.Add("1", 2422);
                                    f.sourceDestination.sourceUpperFreq.Add("2", 2734);
                                    f.weight.States = new Dictionary<string, double>();
                                    f.weight.States.Add("1", 1);
                                    f.weight.States.Add("2", 2);
                                    f.weight.Default = 2;
                                    f.weight.Locator = "hallo velo";
                                    f.hFEnable.Default = "hum";
                                    f.hFEnable.States = new Dictionary<string, string>();
            f.hFEnable.Locator = "hallo velo";
            return f;
        }
    }
    #endregion


    #region SmoothingData

    /// <summary>
    /// The base type carries only the smoothing kind; the fallback configuration returns it with
    /// Undefined.
    /// </summary>
    internal class SmoothingData
    {
        public SmoothingType Type { get; set; }
    }

    /// <summary>
    /// Adds the parameters for moving-average smoothing on top of the smoothing kind.
    /// </summary>
    internal class SmoothingDataMovingAverage : SmoothingData
    {
        public int WindowWidth { get; set; }
        public int SteepSlopeThreshold { get; set; }
        public double SteepSlopeFrequencyBoundary { get; set; }
    }

    #endregion
}
