/*
 * Computes momentum as each input value divided by the value a given number of usable points
 * earlier, times 100. Leading gaps are skipped, and a warm-up stretch of periods usable points is
 * left empty. After that, a trailing pointer walks over usable points only, one step behind each
 * computed value. Gaps in the input stay gaps in the output.
 */
using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial
{
    /// <summary>
    /// Represents the <b>momentum</b> study.
    /// </summary>
    [Study("momentum", AnalyticalStudy.Momentum)]
    public class Momentum : PeriodsTechnicalStudy
    {
        #region Constants
        /// <summary>
        /// Sentinel for a missing point, compared by exact equality.
        /// </summary>
        private const double NoValue = 1e+108;
        #endregion Constants

        #region Constructors
        /// <summary>
        /// Constructor; Initializes a new instance of the <see cref="Momentum"/> class.
        /// </summary>
        public Momentum()
        {
        }

        /// <summary>
        /// Constructor; Initializes a new instance of the <see cref="Momentum"/> class with a specified value of the Periods parameter.
        /// </summary>
        /// <param name="periods">The number of periods.</param>
        public Momentum(int periods)
            : base(periods)
        {
        }
        #endregion Constructors

        #region Finance methods
        /// <summary>
        /// The parameterless constructor leaves Periods at the base default of StandardPeriods.
        /// </summary>
        internal override void CalculateValues(IDataArrayEx dataIn, int indexIn, IDataArrayEx dataOut, int indexOut, int count, bool showIncompleteResult)
        {
            CalculateMomentum(dataIn, indexIn, dataOut, indexOut, count, showIncompleteResult, base.Periods);
        }

        internal static void CalculateMomentum(IDataArrayEx dataIn, int indexIn, IDataArrayEx dataOut, int indexOut, int count, bool showIncompleteResult, int periods)
        {
            if (dataIn == null || !dataIn.HasData)
            {
                for (int k = 0; k < count; k++)
                {
                    dataOut[indexOut, k] = NoValue;
                }
                return;
            }

            // prevPtr ends on the first usable point, which is the base of the first ratio;
            // skipped counts the gaps passed.
            int prevPtr = 0;
            int skipped = 0;
            while (prevPtr < count && dataIn[indexIn, prevPtr] == NoValue)
            {
                ++skipped;
                ++prevPtr;
            }

            int pointer = prevPtr;
            // Each gap inside the warm-up extends it by one, so the warm-up always covers periods
            // usable points, and all of them get NoValue.
            for (; pointer < periods + skipped && pointer < count; pointer++)
            {
                if (dataIn[indexIn, pointer] == NoValue)
                {
                    ++skipped;
                }
                dataOut[indexOut, pointer] = NoValue;
            }

            for (; pointer < count; pointer++)
            {
                if (dataIn[indexIn, pointer] == NoValue)
                {
                    dataOut[indexOut, pointer] = NoValue;
                    continue;
                }
                // A zero base would divide by zero, so that point gets NoValue.
                if (dataIn[indexIn, prevPtr] == 0)
                {
                    dataOut[indexOut, pointer] = NoValue;
                }
                else
                {
                    // For example, with 3 periods and inputs 10, 11, 12, 15, pointer 3 gives 15 /
                    // 10 * 100 = 150.
                    dataOut[indexOut, pointer] = dataIn[indexIn, pointer] / dataIn[indexIn, prevPtr] * 100.0;
                }
                ++prevPtr;
                // Advances the base past gaps; a gap at pointer skips this step, so the base moves
                // only when a value was computed.
                while (prevPtr < count && dataIn[indexIn, prevPtr] == NoValue)
                {
                    ++prevPtr;
                }
            }
        }
        #endregion Finance methods
    }
}
