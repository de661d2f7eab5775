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
        internal override void CalculateValues(IDataArrayEx dataIn, int index, IDataArrayEx dataOut, int index2, int count, bool resetPeriod)
        {
            CalculateStandardDeviation(dataIn, index, dataOut, index2, count, resetPeriod, base.Periods);
        }

        internal static void CalculateStandardDeviation(IDataArrayEx dataIn, int index, IDataArrayEx dataOut, int index2, int count, bool resetPeriod, int periods)
        {
            if (dataIn == null || !dataIn.HasData)
            {
                for (int pointer = 0; pointer < count; pointer++)
                {
                    dataOut[index2, pointer] = NoValue;
                }
                return;
            }

            IDataArrayEx sma = FinancialChartData.CreateDataArray(dataOut.Data, 1, count);
            SimpleMovingAverage.CalculateSimple(dataIn, index, sma, 0, count, resetPeriod, periods);
            ComputeRollingDeviation(dataIn, index, sma, 0, dataOut, index2, count, resetPeriod, periods);
            sma.Clear();
            sma = null;
        }

        internal static void ComputeRollingDeviation(IDataArrayEx dataIn, int index, IDataArrayEx smaIn, int indexSma, IDataArrayEx dataOut, int index2, int count, bool resetPeriod, int periods)
        {
            for (int pointer = 0; pointer < count; pointer++)
            {
                if (dataIn[index, pointer] == NoValue || smaIn[indexSma, pointer] == NoValue)
                {
                    dataOut[index2, pointer] = NoValue;
                    continue;
                }

                double sse = 0;
                int n = 0;
                int skipped = 0;
                for (int k = 0; k < periods + skipped; k++)
                {
                    if (pointer - k < 0)
                    {
                        break;
                    }
                    if (dataIn[index, pointer - k] == NoValue)
                    {
                        ++skipped;
                        continue;
                    }
                    double diff = dataIn[index, pointer - k] - smaIn[indexSma, pointer];
                    sse += diff * diff;
                    ++n;
                }

                if (n == periods || resetPeriod)
                {
                    dataOut[index2, pointer] = Math.Sqrt(sse / n);
                }
                else
                {
                    dataOut[index2, pointer] = NoValue;
                }
            }
        }
        #endregion Finance methods
    }
}
