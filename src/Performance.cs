/*
 * Expresses each input value as a percentage change from the first usable nonzero value. A single
 * pass finds that base and writes a result for every later usable point. Gaps and points up to and
 * including the base get NoValue.
 */
using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial
{
    /// <summary>
    /// Represents the <b>performance</b> study.
    /// </summary>
    [Study("performance", AnalyticalStudy.Performance)]
    public class Performance : NonPricesStudy
    {
        #region Constants
        /// <summary>
        /// Sentinel for a missing point, compared by exact equality.
        /// </summary>
        private const double NoValue = 1e+108;
        #endregion Constants

        #region Finance methods
        internal override void CalculateValues(IDataArrayEx dataIn, int indexIn, IDataArrayEx dataOut, int indexOut, int count, bool showIncompleteResult)
        {
            CalculatePerformance(dataIn, indexIn, dataOut, indexOut, count, showIncompleteResult);
        }

        /// <summary>
        /// On null or empty input every output point is set to NoValue.
        /// </summary>
        internal static void CalculatePerformance(IDataArrayEx dataIn, int indexIn, IDataArrayEx dataOut, int indexOut, int count, bool showIncompleteResult)
        {
            if (dataIn == null || !dataIn.HasData)
            {
                for (int k = 0; k < count; k++)
                {
                    dataOut[indexOut, k] = NoValue;
                }
                return;
            }

            double first = NoValue;
            for (int pointer = 0; pointer < count; pointer++)
            {
                if (dataIn[indexIn, pointer] == NoValue)
                {
                    dataOut[indexOut, pointer] = NoValue;
                    continue;
                }
                else if (first == NoValue)
                {
                    // The base point itself has no change to report; zero values are passed over
                    // and are never used as a base, which keeps the division below defined.
                    dataOut[indexOut, pointer] = NoValue;
                    if (dataIn[indexIn, pointer] != 0)
                    {
                        first = dataIn[indexIn, pointer];
                    }
                    continue;
                }

                // For example, with a base of 50 and a value of 55, the result is (55 - 50) / 50 *
                // 100 = 10.
                dataOut[indexOut, pointer] = (dataIn[indexIn, pointer] - first) / first * 100.0;
            }
        }
        #endregion Finance methods
    }
}
