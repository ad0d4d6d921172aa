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
		/// Set explicitly to 11, which the preceding implicit sequence also yields; the explicit
		/// value pins it if members change.
		/// </summary>
		Other = 11
	}
}
