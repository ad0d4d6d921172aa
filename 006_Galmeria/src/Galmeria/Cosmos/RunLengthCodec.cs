/*
 * A byte-oriented run-length codec with two static methods: RunLengthEncoder packs a buffer into
 * groups and RunLengthDecoder expands them. In the format the decoder reads, each group starts
 * with a command byte. If its top bit is set, the low seven bits count a run and one value byte
 * follows. Otherwise, the low seven bits count the literal bytes that follow. The encoder reports
 * success only when the packed output is shorter than the input.
 */
using System;
using System.Text;

namespace Galmeria.Cosmos
{
    public class RunLengthCodec
    {
        //RLE encoding:

        //Command structure
        //- Byte 0
        //   * Bit 7: Duplicate/Uniques
        //   * Bit 6..1:
        //     - Counter
        //   * Bit 0: empty
        //- Byte 1
        //   * Value to duplicate or unique string

        const byte DUPLICATOR_MASK = ((byte)(0x80));
        /// <summary>
        /// 0x7F = 127. The decoder uses it to take the count from a command byte, and the encoder
        /// closes a group once its counter reaches 127 so the count fits in seven bits.
        /// </summary>
        const int COUNTER_MASK = ((byte)(0x7F));

        //Encoding/Compressing
        public static Boolean RunLengthEncoder(Byte[] sourceData, Int32 sourceLength, ref byte[] destinationData, out Int32 destinationLength)
        {

            byte c;
            byte C;
            eMyEncodingState State;
            Int32 counter = 0;
            Int32 dIndex = 1;
            Int32 pCounter = 0;

            if (sourceLength < 3)
            {
                destinationLength = 0;
                return false;
            }

            C = sourceData[0];
            destinationData[dIndex] = C; //always copy the first byte


            // The first group's kind is chosen by looking at the second byte, before the loop
            // starts.
            if (sourceData[1] == C) State = eMyEncodingState.E_DUPL;
            else State = eMyEncodingState.E_UNIQ;

            for (int i = 1; i < sourceLength; i++)
            {
                // c is the previous byte and C the current one. A repeat seen during a literal
                // group closes that group and opens a run. A change ends a run by writing its
                // command byte. The last byte of the input is written after the loop.
                c = C; C = sourceData[i];
                counter++;
                if (C == c)
                {
                    if (State == eMyEncodingState.E_UNIQ)
                    {
                        // The literal count is counter - 1 because the repeated byte c begins the
                        // new run rather than ending the literals.
                        destinationData[pCounter] = (byte)(counter - 1);
                        counter = 1;
                        pCounter = dIndex++;
                        destinationData[dIndex] = c;
                        State = eMyEncodingState.E_DUPL;
                    }
                }
                else
                { // set in unique mode
                    destinationData[dIndex] = c; dIndex++;

                    if (State == eMyEncodingState.E_DUPL)
                    {
                        destinationData[pCounter] = (byte)(counter + DUPLICATOR_MASK);
                        counter = 0;

                        // Look-ahead: after a run ends, a literal group starts only if the next
                        // byte differs from the current one; otherwise the encoder stays in run
                        // mode.
                        if (i != sourceLength - 1)
                        {
                            if (C != sourceData[i + 1])
                            {
                                State = eMyEncodingState.E_UNIQ;
                            }
                        }

                        pCounter = dIndex++;
                    }
                }

                #region counter is to big >> must split segment in several following
                // If we reached the counter bits...
                if (counter >= COUNTER_MASK)
                {
                    // The group is closed at 127 by writing its command byte now. For a run, the
                    // repeated value follows at once, and the state for the next group is chosen
                    // by look-ahead.
                    destinationData[pCounter] = (byte)counter;
                    if (State == eMyEncodingState.E_DUPL)
                    { // write byte to dest imediatly if destination == DUPL
                        destinationData[pCounter] += DUPLICATOR_MASK;
                        destinationData[dIndex] = c;
                        dIndex++;
                    }
                    if (i != sourceLength - 1)
                    {
                        if (C == sourceData[i + 1])
                        {
                            State = eMyEncodingState.E_DUPL;
                        }
                        else
                        {
                            State = eMyEncodingState.E_UNIQ;
                        }
                    }
                    pCounter = dIndex++; // start new bytes
                    counter = 0;
                }
                #endregion

                // Once the output is no smaller than the input, encoding stops with false and
                // length 0.
                if (dIndex >= sourceLength)
                { // more data than original data, old trick to avoid !!!
                    destinationLength = 0;
                    return false;
                }
            }

            destinationData[dIndex++] = C;
            // Closes the last group. The + 1 counts the final byte C written just above.
            destinationData[pCounter] = (byte)(counter + 1);
            if (State == eMyEncodingState.E_DUPL)
            {
                destinationData[pCounter] += DUPLICATOR_MASK;
            }


            destinationLength = dIndex;
            return (dIndex < sourceLength);
        }

        // Decoding / decompressing
        enum eMyDecodingState
        {
            D_CMD = 0,
            D_UNIQ = 1,
            D_DUPL = 2
        };

        enum eMyEncodingState
        {
            E_UNIQ = 0,
            E_DUPL = 1
        };

        /// <summary>
        /// Reads sourceLength bytes starting at sourceStart and cycles through the states D_CMD,
        /// then D_UNIQ or D_DUPL, then D_CMD again. destinationIndex receives the number of bytes
        /// written. Decoding {0x84, 5, 0x02, 7, 8} gives {5, 5, 5, 5, 7, 8} and destinationIndex 6.
        /// </summary>
        public static Boolean RunLengthDecoder(Byte[] sourceData, Int32 sourceStart, Int32 sourceLength, ref Byte[] destinationData, out Int32 destinationIndex, Int32 maxDestinationLength)
        {
            Int32 dIndex = 0;
            Int32 counter = 0;
            eMyDecodingState state = eMyDecodingState.D_CMD;
            for (int i = sourceStart; i < (sourceStart + sourceLength); i++)
            {
                switch (state)
                {
                    case eMyDecodingState.D_CMD:
                        if ((sourceData[i] & DUPLICATOR_MASK) == DUPLICATOR_MASK)
                        {
                            state = eMyDecodingState.D_DUPL;
                        }
                        else
                        {
                            state = eMyDecodingState.D_UNIQ;
                        }

                        counter = sourceData[i] & (COUNTER_MASK);

                        // The limit is checked per group, before that group writes anything.
                        // destinationData must hold at least maxDestinationLength bytes. On
                        // failure, destinationIndex gives the bytes already written.
                        if ((dIndex + counter) > maxDestinationLength)
                        {
                            destinationIndex = dIndex;
                            return false;
                        }

                        break;
                    case eMyDecodingState.D_UNIQ:
                        // Post-decrement compares the count before lowering it, so a count of n
                        // copies n literal bytes, and the last one returns the state to D_CMD.
                        if (counter-- <= 1)
                        {
                            state = eMyDecodingState.D_CMD;
                        }
                        destinationData[dIndex++] = sourceData[i];
                        break;
                    case eMyDecodingState.D_DUPL:
                        // A run consumes a single source byte and writes it counter times.
                        while (counter > 0)
                        {
                            destinationData[dIndex++] = sourceData[i];
                            counter--;
                        }
                        state = eMyDecodingState.D_CMD;
                        break;
                }
            }
            // Input that ends partway through a group still returns true, with the bytes written
            // so far.
            destinationIndex = dIndex;
            return true;
        }
    }
}
