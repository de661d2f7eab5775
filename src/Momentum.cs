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
        internal override void CalculateValues(IDataArrayEx dataIn, int index, IDataArrayEx dataOut, int index2, int count, bool resetPeriod)
        {
            CalculateMomentum(dataIn, index, dataOut, index2, count, resetPeriod, base.Periods);
        }

        internal static void CalculateMomentum(IDataArrayEx dataIn, int index, IDataArrayEx dataOut, int index2, int count, bool resetPeriod, int periods)
        {
            if (dataIn == null || !dataIn.HasData)
            {
                for (int k = 0; k < count; k++)
                {
                    dataOut[index2, k] = NoValue;
                }
                return;
            }

            int prd = 0;
            int skipped = 0;
            while (prd < count && dataIn[index, prd] == NoValue)
            {
                ++skipped;
                ++prd;
            }

            int pointer = prd;
            for (; pointer < periods + skipped && pointer < count; pointer++)
            {
                if (dataIn[index, pointer] == NoValue)
                {
                    ++skipped;
                }
                dataOut[index2, pointer] = NoValue;
            }

            for (; pointer < count; pointer++)
            {
                if (dataIn[index, pointer] == NoValue)
                {
                    dataOut[index2, pointer] = NoValue;
                    continue;
                }
                if (dataIn[index, prd] == 0)
                {
                    dataOut[index2, pointer] = NoValue;
                }
                else
                {
                    dataOut[index2, pointer] = dataIn[index, pointer] / dataIn[index, prd] * 100.0;
                }
                ++prd;
                while (prd < count && dataIn[index, prd] == NoValue)
                {
                    ++prd;
                }
            }
        }
        #endregion Finance methods
    }
}
