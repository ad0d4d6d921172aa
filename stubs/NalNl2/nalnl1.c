/* Stand-in for the NAL-NL1 library (Nalnl1.dll): plain compression values so the rationale wrapper of part 251 runs. Not NAL-NL1. */
#include "nal_common.h"

static int nl1_channels = 1;
static double nl1_crossover[NAL_BANDS];

int setBWC(int channels, double *crossOver)
{
    int i;
    if (channels < 1 || channels > NAL_BANDS) return 1;
    nl1_channels = channels;
    for (i = 0; i < channels - 1; i++) nl1_crossover[i] = crossOver[i];
    return 0;
}

int CompressionThreshold(double *CT, int bandWidth, int selection, int WBCT, int aidType, int direction, int mic, unsigned char *calcCh)
{
    int i;
    for (i = 0; i < NAL_BANDS; i++) CT[i] = WBCT > 0 ? WBCT : 52;
    return 0;
}

/* Channel centres: the geometric mean of the channel edges (125 Hz and 8 kHz at the ends). */
int CenterFrequencies(double *centerF, double *CFArray, int channels)
{
    int i;
    if (channels < 1) return 1;
    for (i = 0; i < channels; i++)
    {
        double low = i == 0 ? 125 : CFArray[i - 1];
        double high = i == channels - 1 ? 8000 : CFArray[i];
        centerF[i] = sqrt(low * high);
    }
    centerF[channels] = 0;
    return 0;
}

/* Compression ratio per band: 1 plus a hundredth of the loss at the band (AC given in whole dB). */
int CompressionRatio(double *CR, int channels, double *crossOver, int *centreFreq, int *AC, int *BC, int direction, int mic, int limiting, int *ACother, int noOfAids)
{
    int i, j;
    double ac[NAL_AUDIOGRAM_POINTS];
    for (j = 0; j < NAL_AUDIOGRAM_POINTS; j++) ac[j] = AC ? AC[j] : 0;
    for (i = 0; i < NAL_BANDS; i++) CR[i] = 1 + nal_audiogram_at(ac, nal_frequencies[i]) / 100;
    return 0;
}
