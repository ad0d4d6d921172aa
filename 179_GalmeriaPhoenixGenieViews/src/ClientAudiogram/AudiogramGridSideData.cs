/*
 * Provides one side's audiogram grid data: it offers every audiogram type from the shared
 * audiological constants, selects the rows for the selected type once base initialization has run,
 * and adds no suffix to curve labels.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;

namespace Galmeria.Phoenix.GenieViews.ClientAudiogram
{
  public class AudiogramGridSideData : AudiogramGridSideBase
  {
    public AudiogramGridSideData(StrictSide strictSide, AudiogramSource audiogramSource)
      : base(strictSide, audiogramSource)
    {
    }

    public override IEnumerable<AudiogramType> AudiogramTypes => AudiogramSupport.AudiologicalConstants.AudiogramTypes/*.Where(type => type != AudiogramType.ArithmeticMean): 174's AudiogramType holds no ArithmeticMean*/;

    public override void Initialize()
    {
      base.Initialize();

      // This runs after base.Initialize(), so the rows for SelectedAudiogramType are chosen from
      // whatever the base has set up.
      SelectRows(SelectedAudiogramType);
    }

    protected override string CurveTypeLabelSuffix => string.Empty;
    protected override string AudiogramStringResource => "Audiogram";
  }
}
