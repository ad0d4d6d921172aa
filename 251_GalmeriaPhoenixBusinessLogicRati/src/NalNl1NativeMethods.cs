/*
 * Declares P/Invoke entry points into Nalnl1.dll for setting band crossovers and computing
 * compression thresholds, centre frequencies and compression ratios. Each returns an int and takes
 * its data through array arguments.
 */
using System.Runtime.InteropServices;

namespace Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native
{
  internal static class NalNl1NativeMethods
  {
    [DllImport("Nalnl1.dll")]
    internal static extern int setBWC(int channels, double[] crossOver);

    /// <summary>
    /// calcCh is marshalled as a byte array here, while the NAL-NL2 counterpart takes int[].
    /// </summary>
    [DllImport("Nalnl1.dll")]
    internal static extern int CompressionThreshold(double[] CT, int bandWidth, int selection, int WBCT, int aidType, int direction, int mic, byte[] calcCh);

    [DllImport("Nalnl1.dll")]
    internal static extern int CenterFrequencies(double[] centerF, double[] CFArray, int channels);

    [DllImport("Nalnl1.dll")]
    internal static extern int CompressionRatio(double[] CR, int channels, double[] crossOver, int[] centreFreq, int[] AC, int[] BC, int direction, int mic, int limiting, int[] ACother, int noOfAids);
  }
}
