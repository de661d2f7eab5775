/*
 * Base for studies that compute from the chart's bound volume series. RecalculateIfNeeded runs the
 * abstract CalculateVolume only when volume data is bound and NeedRecalc is set, and it returns
 * whether the calculation ran.
 */
using DravoTec.WinForms.Internal;
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Financial.Internal;

namespace DravoTec.WinForms.Financial
{
    /// <summary>
    /// Represents volume technical indicators (like Volume, or Open Interest).
    /// </summary>
    public abstract class VolumeStudy : NonFreeTechStudy
    {

        #region constructors and destructors

        /// <summary>
        /// Constructor. Enables default values.
        /// </summary>
        protected VolumeStudy()
        {
        }

        #endregion constructors and destructors

        #region internals
        internal abstract void CalculateVolume(IDataArrayEx source, int sourceRow, IDataArrayEx target, int targetRow, int pointCount, bool ShowIncompleteResult);

        internal override bool IsDataBound()
        {
            if (!owner.ParentChart.DataBindingSettings.HasVolumeSeriesData)
            {
                return false;
            }
            return true;
        }

        internal override bool RecalculateIfNeeded()
        {
            if (IsDataBound())
            {
                if (NeedRecalc)
                {
                    FinancialChartData chartData = owner.ParentChart.ChartData;
                    IChartDataSource dataSource = chartData;
                    int targetRow = owner.IndexOfSeries(Series.GetSeries(0));

                    IDataArrayEx targetValues = (IDataArrayEx)chartData.GetData().Y;

                    // The primary chart data is the source, and the binding's VolumeSeries index
                    // is its row. Results go into the chart data's Y array at this study's first
                    // series row, across all items.
                    CalculateVolume((IDataArrayEx)dataSource.PrimaryData(), owner.ParentChart.DataBindingSettings.VolumeSeries, targetValues, targetRow, dataSource.ItemCount(), ShowIncompleteResult);
                    return true;
                }
            }
            return false;
        }
        #endregion internals

    }
}
