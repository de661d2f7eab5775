namespace DravoTec.WinForms.Financial {
    using DravoTec.WinForms.Internal;

    public abstract class VolumeHighLowStudy : HighLowStudy {

        internal override bool IsDataBound() {
            if (!base.IsDataBound()) {
                return false;
            }
            return owner.ParentChart.DataBindingSettings.HasVolumeSeriesData;
        }

        internal override void CalculateSeries(IDataArrayEx high, int high_shift, int high_score, IDataArrayEx targetSeries, int targetSeriesIndex, int length, bool cummulitave) {
            this.CalculateVolume(high, owner.ParentChart.DataBindingSettings.VolumeSeries, high_shift, high_score, targetSeries, targetSeriesIndex, length, cummulitave);
        }
        
        internal abstract void CalculateVolume(IDataArrayEx high, int volume_shift, int high_shift, int high_score, 
            IDataArrayEx targetSeries, int targetSeriesIndex, int length, bool cummulitave);    }
}
