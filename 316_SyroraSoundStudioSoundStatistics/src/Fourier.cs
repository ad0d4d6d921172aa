/*
 * Computes discrete Fourier transforms of complex samples in place: an iterative radix-2 transform
 * for power-of-two lengths, and Bluestein's chirp method, which handles any length with two
 * radix-2 transforms, a pointwise product and one reverse radix-2 transform. Sign -1 gives the
 * forward transform used by the public methods, and +1 gives the unnormalized reverse. Bluestein
 * keeps its chirp, transformed kernel and padded work array in fields between calls, and a lock
 * serializes callers that share them.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

#endregion

namespace Syrora.SoundStudio.SoundStatistics
{
    [Registration.Component(Registration.Lifecycle.Singleton, Registration.Ownership.Internal,
        typeof (IFourier))]
    internal class Fourier : IFourier
    {
        /// <summary>
        /// Roots[0, lvl] is e^(-iπ/2^lvl) and Roots[1, lvl] is its conjugate: the twiddle step for
        /// a butterfly stage whose halves hold 2^lvl items, so lvl 1 with sign -1 gives -i.
        /// </summary>
        static Fourier()
        {
            Roots = new Complex[2, 32];
            for (int lvl = 0; lvl < 32; lvl++)
            {
                int halfSize = 1 << lvl;
                double phi = Math.PI/halfSize;
                Roots[0, lvl] = new Complex(Math.Cos(phi), -Math.Sin(phi));
                Roots[1, lvl] = new Complex(Math.Cos(phi), Math.Sin(phi));
            }
        }

        public void BluesteinFFT(Complex[] x)
        {
            BluesteinFFT(x, -1);
        }

        public void Radix2FFT(IList<Complex> x)
        {
            Radix2FFT(x, -1);
        }


        #region internals
        /// <summary>
        /// Reverses the lowest level bits of value; e.g. value 1 with level 3 (001) gives 4 (100).
        /// </summary>
        internal static int BitInverse(int value, int level)
        {
            int reversed = 0;
            for (int i = 0; i < level; ++i)
            {
                reversed = (reversed << 1) | (value & 1);
                value >>= 1;
            }

            return reversed;
        }

        /// <summary>
        /// Floor of log2: 8 and 9 both give 3, and anything at or below 1 gives 0.
        /// </summary>
        internal static int CalculateLevel(int value)
        {
            int level = 0;
            while (value > 1)
            {
                level++;
                value >>= 1;
            }

            return level;
        }

        internal void BluesteinFFT(Complex[] x, int sign)
        {
            lock (bluesteinSyncLock)
            {
                int n = x.Length;
                // Because + binds tighter than <<, m is 2^(floor(log2(2n-1))+1), the power of two
                // above 2n-1 that holds the convolution without wrap-around; for example, n = 5
                // gives 9, then level 3, then m = 16.
                int m = 1 << CalculateLevel(2*n - 1) + 1;

                // The chirp and its transformed kernel depend only on n, and therefore m, and on
                // sign, so they are rebuilt only when n or sign differs from the previous call.
                if ((bluesteinBaseSequence.Length != n) ||
                    (lastSign != sign))
                {
                    bluesteinBaseSequence = GenerateBaseSequence(n);
                    lastBluesteinBSequence = CalculateBSequence(bluesteinBaseSequence, m, sign);
                    lastSign = sign;
                }

                Complex[] A = bluesteinBaseSequence;
                Complex[] B = lastBluesteinBSequence;

                // tempX is the cached work array and is overwritten on every call; the kernel B is
                // only read, so it stays valid for the next call.
                Complex[] tempX = lastBluesteinASequence = CalculateASequence(x, A, m, sign);
                for (int i = 0; i < m; ++i)
                {
                    tempX[i] *= B[i];
                }
                
                // The reverse transform is unnormalized, hence the division by m below, and the
                // multiply by the chirp removes the phase left by the convolution.
                Radix2FFT(tempX, -sign);

                for (int i = 0; i < n; ++i)
                {
                    x[i] = (sign < 0 ? Complex.Conjugate(A[i]) : A[i])*
                           tempX[i]/m;
                }
            }
        }

        /// <summary>
        /// Evaluates the same sums directly in O(n²) and returns a new array instead of changing x.
        /// </summary>
        internal Complex[] NaiveFFT(IList<Complex> x, int sign)
        {
            Complex[] res = new Complex[x.Count];
            double N = x.Count;
            for (int k = 0; k < x.Count; ++k)
            {
                for (int i = 0; i < x.Count; ++i)
                {
                    double phi = sign*2*Math.PI*k*i/N;
                    res[k] += x[i]*new Complex(Math.Cos(phi), Math.Sin(phi));
                }
            }
            return res;
        }

        internal void Radix2FFT(IList<Complex> x, int sign)
        {
            int level = CalculateLevel(x.Count);
            // Throws for any length that is not a power of two, including zero, since 1 << 0 is 1;
            // a single item passes with no stages.
            if ((1 << level) != x.Count)
            {
                throw new ArgumentException();
            }
            BitInverseOrder(x, level);
            int signIndex = sign > 0 ? 1 : 0;
            for (int i = 0; i < level; ++i)
            {
                int len = 1 << i;
                Complex u = Roots[signIndex, i];
                // Each stage merges neighbouring blocks of len items into blocks of 2·len,
                // stepping the twiddle w by u for each butterfly pair.
                for (int j = 0; j < x.Count;)
                {
                    Complex w = Complex.One;
                    for (int k = 0; k < len; ++k)
                    {
                        Complex x1 = x[j + k];
                        Complex x2 = w*x[j + k + len];
                        x[j + k] = x1 + x2;
                        x[j + k + len] = x1 - x2;
                        w *= u;
                    }
                    j += 2*len;
                }
            }
        }
        #endregion

        #region privates
        private static void BitInverseOrder(IList<Complex> x, int level)
        {
            for (int i = 0; i < x.Count; ++i)
            {
                int invI = BitInverse(i, level);
                // Swapping only when the reversed index is larger exchanges each pair once, since
                // a second swap would undo the first.
                if (invI > i)
                {
                    Complex temp = x[invI];
                    x[invI] = x[i];
                    x[i] = temp;
                }
            }
        }

        private Complex[] CalculateASequence(IList<Complex> x, IList<Complex> baseSeq, int size, int sign)
        {
            if (lastBluesteinASequence.Length != size)
            {
                lastBluesteinASequence = new Complex[size];
            }
            Complex[] workingSeq = lastBluesteinASequence;
            int oldSize = x.Count;
            for (int i = 0; i < oldSize; ++i)
            {
                workingSeq[i] = x[i]*(sign < 0 ? Complex.Conjugate(baseSeq[i]) : baseSeq[i]);
            }
            for (int i = oldSize; i < size; ++i)
            {
                workingSeq[i] = Complex.Zero;
            }
            Radix2FFT(workingSeq, sign);
            return workingSeq;
        }

        private Complex[] CalculateBSequence(IList<Complex> baseSeq, int size, int sign)
        {
            if (lastBluesteinBSequence.Length != size)
            {
                lastBluesteinBSequence = new Complex[size];
            }
            Complex[] workingSeq = lastBluesteinBSequence;
            int N = baseSeq.Count;
            for (int i = 0; i < N; ++i)
            {
                workingSeq[i] = sign < 0 ? baseSeq[i] : Complex.Conjugate(baseSeq[i]);
            }
            // The kernel is the chirp mirrored around index 0 modulo size: entries 0..n-1, zeros
            // in the middle, and chirp[size - i] at the tail so negative lags wrap correctly.
            for (int i = N; i <= size - N; ++i)
            {
                workingSeq[i] = Complex.Zero;
            }
            for (int i = size - N + 1; i < size; ++i)
            {
                workingSeq[i] = sign < 0 ? baseSeq[size - i] : Complex.Conjugate(baseSeq[size - i]);
            }
            Radix2FFT(workingSeq, sign);
            return workingSeq;
        }

        /// <summary>
        /// Builds the chirp w_i = e^(iπ i²/size), or returns the cached array when its length
        /// already matches.
        /// </summary>
        private Complex[] GenerateBaseSequence(int size)
        {
            if (bluesteinBaseSequence.Length == size)
            {
                return bluesteinBaseSequence;
            }
            bluesteinBaseSequence = new Complex[size];
            for (int i = 0; i < size; ++i)
            {
                double phi = Math.PI*i*i/size;
                bluesteinBaseSequence[i] = new Complex(Math.Cos(phi), Math.Sin(phi));
            }
            return bluesteinBaseSequence;
        }
        #endregion privates

        #region fields
        private readonly object bluesteinSyncLock = new object();
        private Complex[] bluesteinBaseSequence = new Complex[0];
        private Complex[] lastBluesteinASequence = new Complex[0];
        private Complex[] lastBluesteinBSequence = new Complex[0];
        private int lastSign = -1;
        private static readonly Complex[,] Roots;

        #endregion
    }
}
