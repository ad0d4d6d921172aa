/*
 * Builds the full cross product of X and Y ids, giving each pair its row and column index.
 * ToMatrix uses these cells to place counters. Subclasses such as LevelSnrIds fix the axes by
 * passing key arrays to the constructor.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Adds a Y id and index to the X coordinate it inherits.
    /// </summary>
    public class DataLoggingMatrixItem : DataLoggingVectorItem
    {
        public int IndexY { get; internal set; }

        public string IdY { get; internal set; }
    }

    public class DataLoggingMatrix : IEnumerable<DataLoggingMatrixItem>
    {
        /// <summary>
        /// Filled once by the constructor and not changed afterwards.
        /// </summary>
        private readonly List<DataLoggingMatrixItem> combinedMatrixIds = new List<DataLoggingMatrixItem>();

        public DataLoggingMatrix(string[] xIds, string[] yIds)
        {
            this.BuildMatrixIndex(xIds, yIds);
        }

        /// <summary>
        /// X is the outer loop and Y the inner one, with indexY reset for each row. Three level
        /// keys by three SNR keys give nine items, for example ("level-high", 2, "snr-low", 0).
        /// Repeated ids still get their own indices.
        /// </summary>
        private void BuildMatrixIndex(IEnumerable<string> xIds, IEnumerable<string> yIds)
        {
            var indexX = 0;
            var indexY = 0;
            foreach (string matrixXId in xIds)
            {
                foreach (string matrixYId in yIds)
                {
                    this.combinedMatrixIds.Add(new DataLoggingMatrixItem
                    {
                        IdX = matrixXId,
                        IndexX = indexX,
                        IdY = matrixYId,
                        IndexY = indexY
                    });
                    indexY++;
                }

                indexX++;
                indexY = 0;
            }
        }

        /// <summary>
        /// Recomputed by scanning the list on every access. If either id array is empty the list is
        /// empty and Max throws.
        /// </summary>
        public int CountX => this.combinedMatrixIds.Max(c => c.IndexX) + 1;

        public int CountY => this.combinedMatrixIds.Max(c => c.IndexY) + 1;

        public IEnumerator<DataLoggingMatrixItem> GetEnumerator() => this.combinedMatrixIds.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.combinedMatrixIds.GetEnumerator();
    }
}
