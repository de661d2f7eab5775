/*
 * Base for high-low studies that also need volume. It counts as data bound only when the base
 * check passes and the chart binds volume data, and CalculateSeries forwards to the abstract
 * CalculateVolume with the chart's volume series index placed before the high and low indices.
 */
namespace DravoTec.WinForms.Financial {
    using DravoTec.WinForms.Internal;

    public abstract class VolumeHighLowStudy : HighLowStudy {

        internal override bool IsDataBound() {
            if (!base.IsDataBound()) {
                return false;
            }
            return owner.ParentChart.DataBindingSettings.HasVolumeSeriesData;
        }

        internal override void CalculateSeries(IDataArrayEx source, int highIndex, int lowIndex, IDataArrayEx targetSeries, int targetSeriesIndex, int length, bool showIncompleteResult) {
            this.CalculateVolume(source, owner.ParentChart.DataBindingSettings.VolumeSeries, highIndex, lowIndex, targetSeries, targetSeriesIndex, length, showIncompleteResult);
        }
        
        internal abstract void CalculateVolume(IDataArrayEx source, int volumeIndex, int highIndex, int lowIndex, 
            IDataArrayEx targetSeries, int targetSeriesIndex, int length, bool showIncompleteResult);    }
}
