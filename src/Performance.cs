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
        private const double NoValue = 1e+108;
        #endregion Constants

        #region Finance methods
        internal override void CalculateValues(IDataArrayEx dataIn, int index, IDataArrayEx dataOut, int index2, int count, bool resetPeriod)
        {
            CalculatePerformance(dataIn, index, dataOut, index2, count, resetPeriod);
        }

        internal static void CalculatePerformance(IDataArrayEx dataIn, int index, IDataArrayEx dataOut, int index2, int count, bool resetPeriod)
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
            for (int pointer = 0; pointer < count; pointer++)
            {
                if (dataIn[index, pointer] == NoValue)
                {
                    dataOut[index2, pointer] = NoValue;
                    continue;
                }
                else if (first == NoValue)
                {
                    dataOut[index2, pointer] = NoValue;
                    if (dataIn[index, pointer] != 0)
                    {
                        first = dataIn[index, pointer];
                    }
                    continue;
                }

                dataOut[index2, pointer] = (dataIn[index, pointer] - first) / first * 100.0;
            }
        }
        #endregion Finance methods
    }
}
