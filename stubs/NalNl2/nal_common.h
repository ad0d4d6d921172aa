/* Stand-in for the NAL-NL1 and NAL-NL2 prescription libraries (Nalnl1.dll, NAL-NL2.dll): plain shared code. Not the NAL formulas. */
#ifndef NAL_COMMON_H
#define NAL_COMMON_H
#include <math.h>
#include <time.h>

#define NAL_BANDS 19
#define NAL_AUDIOGRAM_POINTS 9

/* The 19 one-third-octave frequencies (Hz) the libraries report on. */
static const double nal_frequencies[NAL_BANDS] = { 125, 160, 200, 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000 };

/* The audiometric frequencies (Hz) of the AC and BC arrays the callers pass. */
static const double nal_audiogram_frequencies[NAL_AUDIOGRAM_POINTS] = { 250, 500, 1000, 1500, 2000, 3000, 4000, 6000, 8000 };

/* The audiogram value at a frequency: log-frequency interpolation, flat outside. */
static double nal_audiogram_at(const double *audiogram, double frequency)
{
    int i;
    if (audiogram == 0) return 0;
    if (frequency <= nal_audiogram_frequencies[0]) return audiogram[0];
    for (i = 1; i < NAL_AUDIOGRAM_POINTS; i++)
    {
        if (frequency <= nal_audiogram_frequencies[i])
        {
            double fraction = log(frequency / nal_audiogram_frequencies[i - 1]) / log(nal_audiogram_frequencies[i] / nal_audiogram_frequencies[i - 1]);
            return audiogram[i - 1] + fraction * (audiogram[i] - audiogram[i - 1]);
        }
    }
    return audiogram[NAL_AUDIOGRAM_POINTS - 1];
}

/* Whole months between two dates given as yyyymmdd. */
static int nal_age_in_months(int currentDate, int dateOfBirth)
{
    int months = (currentDate / 10000 - dateOfBirth / 10000) * 12 + (currentDate / 100 % 100 - dateOfBirth / 100 % 100);
    if (currentDate % 100 < dateOfBirth % 100) months -= 1;
    return months;
}

static int nal_today(void)
{
    time_t now = time(0);
    struct tm *utc = gmtime(&now);
    return (utc->tm_year + 1900) * 10000 + (utc->tm_mon + 1) * 100 + utc->tm_mday;
}

/* Predicted RECD: grows with frequency, larger for small ears (shrinking to the adult value over five years). */
static void nal_predicted_recd(double *recd, int ageInMonths)
{
    int i;
    double childExtra = ageInMonths < 60 ? (60 - ageInMonths) / 60.0 * 6 : 0;
    for (i = 0; i < NAL_BANDS; i++)
        recd[i] = 3 + 2.5 * log(nal_frequencies[i] / 250) / log(2) + childExtra;
}
#endif
