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
        internal override int DefaultPeriods
        {
            get
            {
                return ShortPeriods;
            }
        }
        #endregion Properties

        #region Finance methods
        internal override void CalculateValues(IDataArrayEx dataIn, int index, IDataArrayEx dataOut, int index2, int count, bool resetPeriod)
        {
            CalculateDetrendedPriceOscillator(dataIn, index, dataOut, index2, count, resetPeriod, base.Periods);
        }

        internal static void CalculateDetrendedPriceOscillator(IDataArrayEx dataIn, int index, IDataArrayEx dataOut, int index2, int count, bool resetPeriod, int periods)
        {
            if (dataIn == null || !dataIn.HasData)
            {
                for (int k = 0; k < count; k++)
                {
                    dataOut[index2, k] = NoValue;
                }
                return;
            }

            IDataArrayEx sma = FinancialChartData.CreateDataArray(dataOut.Data, 1, count);
            SimpleMovingAverage.CalculateSimple(dataIn, index, sma, 0, count, resetPeriod, periods);

            int shift = periods / 2 + 1;
            int prev = -1;

            int j = 0;
            int pointer;
            for (pointer = 0; pointer - j < shift && pointer < count; pointer++)
            {
                if (dataIn[index, pointer] == NoValue || sma[0, pointer] == NoValue)
                {
                    ++j;
                    continue;
                }
                if (prev == -1)
                {
                    prev = pointer;
                }
            }

            j = 0;
            for (pointer = 0; pointer < count; pointer++)
            {
                if (dataIn[index, pointer] == NoValue || sma[0, pointer] == NoValue)
                {
                    dataOut[index2, pointer] = NoValue;
                    continue;
                }
                while (j < count && (dataIn[index, j] == NoValue || sma[0, j] == NoValue))
                {
                    ++j;
                }
                if (pointer - j >= shift)
                {
                    dataOut[index2, pointer] = dataIn[index, pointer] - sma[0, j];
                    ++j;
                }
                else
                {
                    dataOut[index2, pointer] = resetPeriod ? dataIn[index, pointer] - sma[0, prev] : NoValue;
                }
            }

            sma.Clear();
            sma = null;
        }
        #endregion Finance methods
    }
}
