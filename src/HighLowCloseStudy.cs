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

        internal override void CalculateSeries(IDataArrayEx high, int high_shift, int high_score, IDataArrayEx targetSeries, int targetSeriesIndex, int length, bool cummulitave) {
                this.CalculateClose(high, high_shift, high_score, owner.ParentChart.DataBindingSettings.CloseSeries, targetSeries, targetSeriesIndex, length, cummulitave);
        }

        internal abstract void CalculateClose(IDataArrayEx high, int high_shift, int high_score, int close_shift, IDataArrayEx targetSeries, int targetSeriesIndex, int length, bool cummulitave);
    }
}
