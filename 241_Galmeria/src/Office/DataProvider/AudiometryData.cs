/*
 * Transducer kinds numbered 0 to 11, plus Undefined at -1; parsed curve names map to
 * InsertEarphones, Headphones, FreeField or Undefined.
 */
namespace Galmeria.Office.DataProvider
{
    public enum AudiometryData
	{
		InsertEarphones = 0,
		InsertEarphonesOwnMould = 1,
		Headphones = 2,
		FreeField = 3,
		ToneBurstABR = 4,
		Other = 5,
		ABRHeadphoneseHL = 6,
		ABRHeadphonesnHL = 7,
		ABRInsertEarphonesFoamtipeHL = 8,
		ABRInsertEarphonesEarmouldeHL = 9,
		ABRInsertEarphonesEarmouldnHL = 10,
        InteracousticEclipseAssr = 11,
        Undefined = -1
    }
}
