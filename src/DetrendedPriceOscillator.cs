/*
 * Computes a detrended price oscillator: each input value minus a simple moving average taken from
 * an earlier point. The input is first averaged with SimpleMovingAverage.CalculateSimple into a
 * temporary one-row array. A first pass finds the first index where both the input and the average
 * hold values. A second pass pairs each such index with a trailing average index kept a fixed
 * distance behind. Gaps, marked by NoValue, are carried through to the output. During the warm-up,
 * points are either left empty or measured against that first average.
 */
using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial
{
    /// <summary>
    /// Represents the <b>detrended</b> study.
    /// </summary>
    [Study("detrended", AnalyticalStudy.DetrendedPriceOscillator)]
    public class DetrendedPriceOscillator : PeriodsTechnicalStudy
    {
        #region Constants
        /// <summary>
        /// Sentinel for a missing point, compared by exact equality; input points equal to it are
        /// treated as gaps, and output points get it when no result exists.
        /// </summary>
        private const double NoValue = 1e+108;
        #endregion Constants

        #region Constructors
        /// <summary>
        /// Constructor; Initializes a new instance of the <see cref="DetrendedPriceOscillator"/> class.
        /// </summary>
        public DetrendedPriceOscillator()
            : base(ShortPeriods)
        {
        }

        /// <summary>
        /// Constructor; Initializes a new instance of the <see cref="DetrendedPriceOscillator"/> class with a specified value of the Periods parameter.
        /// </summary>
        /// <param name="periods">The number of periods.</param>
        public DetrendedPriceOscillator(int periods)
            : base(periods)
        {
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Matches the parameterless constructor, so the base class treats a Periods value of
        /// ShortPeriods as the default when serializing.
        /// </summary>
        internal override int DefaultPeriods
        {
            get
            {
                return ShortPeriods;
            }
        }
        #endregion Properties

        #region Finance methods
        internal override void CalculateValues(IDataArrayEx dataIn, int indexIn, IDataArrayEx dataOut, int indexOut, int count, bool showIncompleteResult)
        {
            CalculateDetrendedPriceOscillator(dataIn, indexIn, dataOut, indexOut, count, showIncompleteResult, base.Periods);
        }

        /// <summary>
        /// Fills dataOut at indexOut for count points; on null or empty input every output point is
        /// set to NoValue.
        /// </summary>
        internal static void CalculateDetrendedPriceOscillator(IDataArrayEx dataIn, int indexIn, IDataArrayEx dataOut, int indexOut, int count, bool showIncompleteResult, int periods)
        {
            if (dataIn == null || !dataIn.HasData)
            {
                for (int k = 0; k < count; k++)
                {
                    dataOut[indexOut, k] = NoValue;
                }
                return;
            }

            // Temporary average row, one series by count points, released once the oscillator is
            // written.
            IDataArrayEx sma = FinancialChartData.CreateDataArray(dataOut.Data, 1, count);
            SimpleMovingAverage.CalculateSimple(dataIn, indexIn, sma, 0, count, showIncompleteResult, periods);

            // Distance between a point and the average it is measured against; for example, 10
            // periods give 10 / 2 + 1 = 6.
            int shift = periods / 2 + 1;
            int firstValid = -1;

            int j = 0;
            int pointer;
            // j counts the gaps seen, so the scan ends once shift usable points have passed;
            // firstValid stays -1 only if no usable point exists, and then the line that reads it
            // is never reached.
            for (pointer = 0; pointer - j < shift && pointer < count; pointer++)
            {
                if (dataIn[indexIn, pointer] == NoValue || sma[0, pointer] == NoValue)
                {
                    ++j;
                    continue;
                }
                if (firstValid == -1)
                {
                    firstValid = pointer;
                }
            }

            j = 0;
            for (pointer = 0; pointer < count; pointer++)
            {
                if (dataIn[indexIn, pointer] == NoValue || sma[0, pointer] == NoValue)
                {
                    dataOut[indexOut, pointer] = NoValue;
                    continue;
                }
                // Moves j forward to the next index where both the input and the average hold
                // values.
                while (j < count && (dataIn[indexIn, j] == NoValue || sma[0, j] == NoValue))
                {
                    ++j;
                }
                // With no gaps and 10 periods, pointer 6 and j 0 give in[6] - sma[0], and j then
                // moves to 1 for pointer 7. Indexes 0 to 5 fall to the else branch.
                if (pointer - j >= shift)
                {
                    dataOut[indexOut, pointer] = dataIn[indexIn, pointer] - sma[0, j];
                    ++j;
                }
                else
                {
                    // Warm-up points are measured against the first usable average, or left empty
                    // when incomplete results are not wanted.
                    dataOut[indexOut, pointer] = showIncompleteResult ? dataIn[indexIn, pointer] - sma[0, firstValid] : NoValue;
                }
            }

            sma.Clear();
            sma = null;
        }
        #endregion Finance methods
    }
}
