/*
 * Computes the rate of change between each input value and the value a given number of usable
 * points earlier. The change is either a plain difference or, when toPercent is set, a relative
 * change. The percentual variant reaches the shared core with toPercent set to true. A warm-up
 * stretch covering the first periods usable points is either left empty or measured against the
 * first usable value. After that, a trailing pointer moving over usable points only supplies the
 * earlier value. Gaps in the input, marked by NoValue, become gaps in the output.
 */
using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial
{
	/// <summary>
	/// Represents the <b>roc</b> study.
	/// </summary>
	[Study("roc", AnalyticalStudy.RateOfChange)]
	public class RateOfChange : PeriodsTechnicalStudy
    {
        #region Constants
        /// <summary>
        /// Sentinel for a missing point, compared by exact equality.
        /// </summary>
        private const double NoValue = 1e+108;
        #endregion Constants

        #region Constructors
        /// <summary>
        /// Constructor; Initializes a new instance of the <see cref="RateOfChange"/> class.
        /// </summary>
        public RateOfChange()
            : base(ShortPeriods)
        {
        }

        /// <summary>
        /// Constructor; Initializes a new instance of the <see cref="RateOfChange"/> class with a specified value of the Periods parameter.
        /// </summary>
        /// <param name="periods">The number of periods.</param>
        public RateOfChange(int periods)
            : base(periods)
        {
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Matches the parameterless constructor, so a Periods value of ShortPeriods counts as the
        /// default for serialization.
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
            CalculateRateOfChange(dataIn, indexIn, dataOut, indexOut, count, showIncompleteResult, base.Periods);
        }

        /// <summary>
        /// Plain-difference form of the core calculation.
        /// </summary>
        internal static void CalculateRateOfChange(IDataArrayEx dataIn, int indexIn, IDataArrayEx dataOut, int indexOut, int count, bool showIncompleteResult, int periods)
        {
            CalculateRateOfChangeCore(dataIn, indexIn, dataOut, indexOut, count, showIncompleteResult, periods, false);
        }

        /// <summary>
        /// With toPercent set, the result is a fraction rather than a value times 100: a move from
        /// 10 to 15 gives 0.5.
        /// </summary>
        internal static void CalculateRateOfChangeCore(IDataArrayEx dataIn, int indexIn, IDataArrayEx dataOut, int indexOut, int count, bool showIncompleteResult, int periods, bool toPercent)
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
            int skipped = 0;
            int pointer = 0;
            // Each gap extends the warm-up by one, so the warm-up covers periods usable points,
            // and leading gaps are skipped.
            for (; pointer < periods + skipped && pointer < count; pointer++)
            {
                if (dataIn[indexIn, pointer] == NoValue)
                {
                    dataOut[indexOut, pointer] = NoValue;
                    ++skipped;
                    continue;
                }
                // first is the earliest usable value; every incomplete result is measured against
                // it.
                if (first == NoValue)
                {
                    first = dataIn[indexIn, pointer];
                }
                if (!showIncompleteResult)
                {
                    dataOut[indexOut, pointer] = NoValue;
                    continue;
                }
                dataOut[indexOut, pointer] =
                    toPercent ?
                        (dataIn[indexIn, pointer] - first) / first :
                        dataIn[indexIn, pointer] - first;
            }

            // prevPtr starts at index 0, and the loop below skips it past leading gaps so that it
            // pairs with the first point after the warm-up.
            int prevPtr = 0;
            for (; pointer < count; pointer++)
            {
                if (dataIn[indexIn, pointer] == NoValue)
                {
                    dataOut[indexOut, pointer] = NoValue;
                    continue;
                }
                // Skips gaps so that the earlier value is always a usable one.
                while (prevPtr < count && dataIn[indexIn, prevPtr] == NoValue)
                {
                    ++prevPtr;
                }
                double prev = dataIn[indexIn, prevPtr];
                // For example, with 2 periods and inputs 10, 12, 15, pointer 2 pairs with prevPtr
                // 0 and gives 15 - 10 = 5, or 0.5 as a fraction.
                dataOut[indexOut, pointer] =
                    toPercent ?
                        (dataIn[indexIn, pointer] - prev) / prev :
                        dataIn[indexIn, pointer] - prev;
                // prevPtr moves only when a value is computed, so gaps at pointer do not shift the
                // pairing.
                ++prevPtr;
            }
        }
        #endregion Finance methods
    }
}
