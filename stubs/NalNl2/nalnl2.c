/* Stand-in for the NAL-NL2 library (NAL-NL2.dll): plain prescription (about half the loss as insertion gain, less for louder input) so the rationale wrapper of part 251 runs. Not NAL-NL2. */
#include "nal_common.h"

static int nl2_channels = 1;
static double nl2_crossover[NAL_BANDS];
static double nl2_recd[NAL_BANDS];
static int nl2_has_recd = 0;
static int nl2_tonal = 0, nl2_adult_child = 0, nl2_dob = 0, nl2_gender = 0, nl2_experience = 0, nl2_comp_speed = 0;

int setBWC(int channels, double *crossOver)
{
    int i;
    if (channels < 1 || channels > NAL_BANDS) return 1;
    nl2_channels = channels;
    for (i = 0; i < channels - 1; i++) nl2_crossover[i] = crossOver[i];
    return 0;
}

void SetTonalLanguage(int tonal) { nl2_tonal = tonal; }
void SetAdultChild(int adultChild, int dateOfBirth) { nl2_adult_child = adultChild; nl2_dob = dateOfBirth; }
void SetGender(int gender) { nl2_gender = gender; }
void SetExperience(int experience) { nl2_experience = experience; }
void SetCompSpeed(int compSpeed) { nl2_comp_speed = compSpeed; }

int CompressionThreshold_NL2(double *CT, int bandWidth, int selection, int WBCT, int aidType, int direction, int microphonePosition, int *calcCh)
{
    int i;
    for (i = 0; i < NAL_BANDS; i++) CT[i] = WBCT > 0 ? WBCT : 52;
    return 0;
}

/* Insertion gain at an input level: 0.46 of the loss (plus a quarter of any conductive part),
   reduced by 0.3 dB per dB the input lies above 65 dB, 2 dB less for a bilateral fitting and
   for a new user, 1 dB more for tonal languages; never negative. */
int RealEarInsertionGain_NL2(double *mREIGMatrix, double *AC, double *BC, double level, int limiting, int channels, int direction, int microphonePos, double *ACOtherSide, int noOfAids)
{
    int i;
    for (i = 0; i < NAL_BANDS; i++)
    {
        double ac = nal_audiogram_at(AC, nal_frequencies[i]);
        double bc = BC ? nal_audiogram_at(BC, nal_frequencies[i]) : ac;
        double conductive = ac > bc ? ac - bc : 0;
        double gain = 0.46 * ac + 0.25 * conductive - 0.3 * (level - 65);
        if (noOfAids == 2) gain -= 2;
        if (nl2_experience == 0) gain -= 2;
        if (nl2_tonal) gain += 1;
        mREIGMatrix[i] = gain > 0 ? gain : 0;
    }
    return 0;
}

/* MPO: 100 dB plus a third of the loss, at most 130 dB. */
int getMPO_NL2(double *vMPO, int type, double *AC, double *BC, int channels, int limiting)
{
    int i;
    for (i = 0; i < NAL_BANDS; i++)
    {
        double mpo = 100 + nal_audiogram_at(AC, nal_frequencies[i]) / 3;
        vMPO[i] = mpo < 130 ? mpo : 130;
    }
    return 0;
}

/* Crossovers evenly spaced on a log scale between 250 Hz and 8 kHz; each band goes to the channel it falls in. */
int CrossOverFrequencies_NL2(double *CFArray, int channels, double *AC, double *BC, int *FreqInCh)
{
    int i, ch;
    if (channels < 1 || channels > NAL_BANDS) return 1;
    for (i = 0; i < channels - 1; i++) CFArray[i] = 250 * pow(8000.0 / 250, (i + 1.0) / channels);
    for (i = 0; i < NAL_BANDS; i++)
    {
        ch = 0;
        while (ch < channels - 1 && nal_frequencies[i] > CFArray[ch]) ch++;
        FreqInCh[i] = ch;
    }
    return 0;
}

int SetRECDt_indiv_NL2(double *recd)
{
    int i;
    for (i = 0; i < NAL_BANDS; i++) nl2_recd[i] = recd[i];
    nl2_has_recd = 1;
    return 0;
}

/* The RECD: the one set with SetRECDt_indiv_NL2 for measType 1, else predicted from the age. */
int GetRECDt_indiv_NL2(double *recd, int measType, int dateOfBirth, int aidType, int tubing, int vent, int earpiece, int coupler, int fittingDepth)
{
    int i;
    if (measType == 1 && nl2_has_recd)
    {
        for (i = 0; i < NAL_BANDS; i++) recd[i] = nl2_recd[i];
        return 0;
    }
    nal_predicted_recd(recd, nal_age_in_months(nal_today(), dateOfBirth));
    return 0;
}

/* REUR: the open-ear resonance (about 15 dB at 2.7 kHz), 2 dB lower for a BTE microphone. */
int GetREURindiv(double *REUR, int defValues, int dateOfBirth, int direction, int mic)
{
    int i;
    for (i = 0; i < NAL_BANDS; i++)
    {
        double octaves = log(nal_frequencies[i] / 2700) / log(2);
        REUR[i] = 15 * exp(-octaves * octaves) - (mic != 0 ? 2 : 0);
    }
    return 0;
}

int test_ageMonths(int currentDate, int dateOfBirth)
{
    return nal_age_in_months(currentDate, dateOfBirth);
}
