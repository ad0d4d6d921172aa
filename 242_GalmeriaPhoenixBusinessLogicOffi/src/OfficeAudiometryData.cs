/*
 * Numbers the audiometry kinds. The first eleven take implicit values 0 to 10.
 */
namespace Galmeria.Phoenix.BusinessLogic.Office
{
  public enum OfficeAudiometryData
	{
		Headphones = 0,
		InsertEarphones,
		InsertEarphonesOwnMould,
		FreeField,
		ToneBurstABR,
		ABRHeadphoneseHL,
		ABRHeadphonesnHL,
		ABRInsertEarphonesFoamtipeHL,
		ABRInsertEarphonesEarmouldeHL,
		ABRInsertEarphonesEarmouldnHL,
		InteracousticEclipseAssr,

		/// <summary>
		/// Explicit values start here and continue the run without a gap: InteracousticEclipseAssr
		/// is 10, Other is 11, and so on up to Unknown at 22.
		/// </summary>
		Other = 11,
		HdAirConduction = 12,
		HdEarphone = 13,
		HdHeadphone = 14,
		HdOther = 15,
		HearingLinkHaHL = 16,
		HearingLinkHTL = 17,
		HearingLinkPerceptualHear = 18,
		HearingLinkHiddenTreshold = 19,
		HearingLinkHaHLThirdOcatve = 20,
		HearingLinkHTLThirdOcatve = 21,
		Unknown = 22 // an audiometry type the office conversion does not know
	}
}
