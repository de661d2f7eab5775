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
            CalculateRateOfChange(dataIn, index, dataOut, index2, count, resetPeriod, base.Periods);
        }

        internal static void CalculateRateOfChange(IDataArrayEx dataIn, int index, IDataArrayEx dataOut, int index2, int count, bool resetPeriod, int periods)
        {
            CalculateRateOfChangeCore(dataIn, index, dataOut, index2, count, resetPeriod, periods, false);
        }

        internal static void CalculateRateOfChangeCore(IDataArrayEx dataIn, int index, IDataArrayEx dataOut, int index2, int count, bool resetPeriod, int periods, bool toPercent)
        {
            if (dataIn == null || !dataIn.HasData)
            {
                for (int k = 0; k < count; k++)
                {
                    dataOut[index2, k] = NoValue;
                }
                return;
            }

            double first = NoValue;
            int skipped = 0;
            int pointer = 0;
            for (; pointer < periods + skipped && pointer < count; pointer++)
            {
                if (dataIn[index, pointer] == NoValue)
                {
                    dataOut[index2, pointer] = NoValue;
                    ++skipped;
                    continue;
                }
                if (first == NoValue)
                {
                    first = dataIn[index, pointer];
                }
                if (!resetPeriod)
                {
                    dataOut[index2, pointer] = NoValue;
                    continue;
                }
                dataOut[index2, pointer] =
                    toPercent ?
                        (dataIn[index, pointer] - first) / first :
                        dataIn[index, pointer] - first;
            }

            int prevPtr = 0;
            for (; pointer < count; pointer++)
            {
                if (dataIn[index, pointer] == NoValue)
                {
                    dataOut[index2, pointer] = NoValue;
                    continue;
                }
                while (prevPtr < count && dataIn[index, prevPtr] == NoValue)
                {
                    ++prevPtr;
                }
                double prev = dataIn[index, prevPtr];
                dataOut[index2, pointer] =
                    toPercent ?
                        (dataIn[index, pointer] - prev) / prev :
                        dataIn[index, pointer] - prev;
                ++prevPtr;
            }
        }
        #endregion Finance methods
    }
}
