/*
 * Base for high-low studies that also need close prices. It counts as data bound only when the
 * base check passes and the chart binds close data, and it routes CalculateSeries to the abstract
 * CalculateClose with the chart's close series index inserted after high and low.
 */
namespace DravoTec.WinForms.Financial
{
    using DravoTec.WinForms.Internal;

    public abstract class HighLowCloseStudy : HighLowStudy {

        internal override bool IsDataBound() {
            if (!base.IsDataBound()) {
                return false;
            }
            return owner.ParentChart.DataBindingSettings.HasCloseSeriesData;
        }

        internal override void CalculateSeries(IDataArrayEx source, int highIndex, int lowIndex, IDataArrayEx targetSeries, int targetSeriesIndex, int length, bool showIncompleteResult) {
                this.CalculateClose(source, highIndex, lowIndex, owner.ParentChart.DataBindingSettings.CloseSeries, targetSeries, targetSeriesIndex, length, showIncompleteResult);
        }

        internal abstract void CalculateClose(IDataArrayEx source, int highIndex, int lowIndex, int closeIndex, IDataArrayEx targetSeries, int targetSeriesIndex, int length, bool showIncompleteResult);
    }
}
