/*
 * Produces random integers from the bytes of a new GUID, and random bytes and doubles from
 * RandomNumberGenerator. A new generator is created and disposed for each call.
 */
using System;
using System.Security.Cryptography;

namespace Syrora.MpHal.HearingInstrumentCore
{
    public static class Randomizer
    {
        public static int GenerateRandomNumber(int minValue, int maxValue)
        {
            if (minValue > maxValue)
            {
                throw new ArgumentException("Minimum value must be less than or equal to the maximum value.");
            }

            if (maxValue == minValue)
            {
                // Equal bounds return early, which also avoids taking a remainder by zero below.
                return minValue;
            }

            var randomUint = GetRandomUint();

            var diff = maxValue - minValue;

            // The remainder runs from 0 to diff - 1. For example, with min 3 and max 7, diff is 4,
            // so the result lies between 3 and 6.
            var randomFlooredDivison = (int)(randomUint % diff) + minValue;

            return randomFlooredDivison;
        }

        public static int GenerateRandomNumber()
        {
            // The uint is cast to int, so values above int.MaxValue come out negative.
            return (int)GetRandomUint();
        }

        public static int GenerateRandomNumber(int max)
        {
            if (max < 0)
            {
                throw new ArgumentException("Maximum value must be higher than or equal to 0");
            }

            return GenerateRandomNumber(0, max);
        }

        private static uint GetRandomUint()
        {
            // The first four bytes of a new GUID are read as a uint.
            var randomBytes = Guid.NewGuid().ToByteArray();

            var randomUint = BitConverter.ToUInt32(randomBytes, 0);

            return randomUint;
        }

        public static byte[] GetRandomBytes(int size)
        {
            byte[] retVal = new byte[size];
            using RandomNumberGenerator rng = RandomNumberGenerator.Create();
            rng.GetBytes(retVal);
            return retVal;
        }

        public static byte[] FillWithRandomBytes(byte[] input)
        {
            using RandomNumberGenerator rng = RandomNumberGenerator.Create();
            rng.GetBytes(input);
            // The array is filled in place, and the same array is returned.
            return input;
        }

        public static double GenerateRandomDouble()
        {
            var randomBytes = new byte[8];
            using RandomNumberGenerator rng = RandomNumberGenerator.Create();
            rng.GetBytes(randomBytes);
            var longValue = BitConverter.ToInt64(randomBytes, 0);

            // The long is divided by long.MaxValue and the absolute value is taken. For example,
            // long.MaxValue / 2 gives about 0.5.
            var result = Math.Abs(longValue / (double)long.MaxValue);
            return result;
        }
    }
}
