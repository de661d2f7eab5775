/*
 * Computes a rolling standard deviation of the input. First it averages the input into a temporary
 * row with SimpleMovingAverage.CalculateSimple. Then, for each point, it takes the deviations of
 * the last periods usable inputs from that point's average. The result is the square root of their
 * mean, dividing by the count rather than the count minus one. Gaps extend the look-back window,
 * and points with too few values are left empty unless incomplete results are requested.
 */
using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;
using System;

namespace DravoTec.WinForms.Financial
{
    /// <summary>
    /// Represents the <b>stdev</b> study.
    /// </summary>
    [Study("stdev", AnalyticalStudy.StandardDeviation)]
    public class StandardDeviation : PeriodsTechnicalStudy
    {
        #region Constants
        /// <summary>
        /// Sentinel for a missing point, compared by exact equality.
        /// </summary>
        private const double NoValue = 1e+108;
        #endregion Constants

        #region Constructors
        /// <summary>
        /// Constructor; Initializes a new instance of the <see cref="StandardDeviation"/> class.
        /// </summary>
        public StandardDeviation()
        {
        }

        /// <summary>
        /// Constructor; Initializes a new instance of the <see cref="StandardDeviation"/> class with a specified value of the Periods parameter.
        /// </summary>
        /// <param name="periods">The number of periods.</param>
        public StandardDeviation(int periods)
            : base(periods)
        {
        }
        #endregion Constructors

        #region Finance methods
        internal override void CalculateValues(IDataArrayEx dataIn, int indexIn, IDataArrayEx dataOut, int indexOut, int count, bool showIncompleteResult)
        {
            CalculateStandardDeviation(dataIn, indexIn, dataOut, indexOut, count, showIncompleteResult, base.Periods);
        }

        internal static void CalculateStandardDeviation(IDataArrayEx dataIn, int indexIn, IDataArrayEx dataOut, int indexOut, int count, bool showIncompleteResult, int periods)
        {
            if (dataIn == null || !dataIn.HasData)
            {
                for (int pointer = 0; pointer < count; pointer++)
                {
                    dataOut[indexOut, pointer] = NoValue;
                }
                return;
            }

            // Temporary average row, one series by count points, released after the deviation is
            // written.
            IDataArrayEx sma = FinancialChartData.CreateDataArray(dataOut.Data, 1, count);
            SimpleMovingAverage.CalculateSimple(dataIn, indexIn, sma, 0, count, showIncompleteResult, periods);
            ComputeRollingDeviation(dataIn, indexIn, sma, 0, dataOut, indexOut, count, showIncompleteResult, periods);
            sma.Clear();
            sma = null;
        }

        /// <summary>
        /// Takes the average from smaIn at indexSma, so any precomputed average row can be passed
        /// in.
        /// </summary>
        internal static void ComputeRollingDeviation(IDataArrayEx dataIn, int indexIn, IDataArrayEx smaIn, int indexSma, IDataArrayEx dataOut, int indexOut, int count, bool showIncompleteResult, int periods)
        {
            for (int pointer = 0; pointer < count; pointer++)
            {
                if (dataIn[indexIn, pointer] == NoValue || smaIn[indexSma, pointer] == NoValue)
                {
                    dataOut[indexOut, pointer] = NoValue;
                    continue;
                }

                double sse = 0;
                int n = 0;
                int skipped = 0;
                // The window grows by one for each gap it meets and stops at the start of the
                // data. n is at least 1, because the point at k = 0 is known to be usable.
                for (int k = 0; k < periods + skipped; k++)
                {
                    if (pointer - k < 0)
                    {
                        break;
                    }
                    if (dataIn[indexIn, pointer - k] == NoValue)
                    {
                        ++skipped;
                        continue;
                    }
                    // Every value in the window is measured against the average at the current
                    // point, not the average at its own index.
                    double diff = dataIn[indexIn, pointer - k] - smaIn[indexSma, pointer];
                    sse += diff * diff;
                    ++n;
                }

                // For example, with 3 periods, inputs 2, 4, 6 and an average of 4, sse is 4 + 0 +
                // 4 = 8, and the result is sqrt(8 / 3), about 1.633.
                if (n == periods || showIncompleteResult)
                {
                    dataOut[indexOut, pointer] = Math.Sqrt(sse / n);
                }
                else
                {
                    dataOut[indexOut, pointer] = NoValue;
                }
            }
        }
        #endregion Finance methods
    }
}
