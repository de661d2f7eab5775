namespace DravoTec.WinForms.Financial {
    using DravoTec.WinForms.Internal;
    using System.ComponentModel;
    using System.ComponentModel.Design.Serialization;

    [Internal.Study("mass", AnalyticalStudy.MassIndex, Internal.GoodSourceDataFlags.High | Internal.GoodSourceDataFlags.Low)]
    public class MassIndex : HighLowStudy {

        private const int defaultPeriods = 25;

        private int _periods = defaultPeriods;

        public MassIndex() {
        }

        public MassIndex(int periods)
        {
            _periods = periods;
        }

        internal override void SerializeCore(bool save, IPersistBase archive) {
            base.SerializeCore(save, archive);
            archive.Serialize("Periods", ref _periods, 25);
        }

        internal override void CalculateSeries(IDataArrayEx high, int high_shift, int high_score, IDataArrayEx targetSeries, int targetSeriesIndex, int length, bool cummulitave) {
            CalculateMassIndex(high, high_shift, high_score, targetSeries, targetSeriesIndex, length, cummulitave, this.Periods);
        }

        [DefaultValue(25)]
        public int Periods {
            get {
                return _periods;
            }
            set {
                if (_periods == value) {
                    return;
                }
                _periods = value;
                Invalidate(true);
            }
        }

        internal static void CalculateMassIndex(IDataArrayEx high, int high_shift, int high_score, IDataArrayEx targetSeries, int targetSeriesIndex, int length, bool cummulitave, int periods) {
            double sum;
            int sum_count;
            int skipped;
            int i;
            if (high == null || !high.HasData) {
                for (i = 0; i < length; i ++) {
                    targetSeries[targetSeriesIndex, i] = 1e108;
                }
                return;
            }
            IDataArrayEx data = FinancialChartData.CreateDataArray(targetSeries.Data, 2, length);
            for (i = 0; i < length; i ++) {
                if (high[high_score, i] == 1e108 || high[high_shift, i] == 1e108) {
                    targetSeries[targetSeriesIndex, i] = 1e108;
                }
                else {
                    targetSeries[targetSeriesIndex, i] = high[high_shift, i] - high[high_score, i];
                }
            }
            ExponentialMovingAverage.CalculateSimple(targetSeries, targetSeriesIndex, data, 0, length, cummulitave, 9);
            ExponentialMovingAverage.CalculateSimple(data, 0, data, 1, length, cummulitave, 9);
            for (i = 0; i < length; i ++) {
                if (data[0, i] == 1e108 || data[1, i] == 1e108) {
                    targetSeries[targetSeriesIndex, i] = 1e108;
                    continue;
                }
                sum = 0;
                skipped = 0;
                for (sum_count = 0; sum_count < periods + skipped && sum_count <= i; sum_count ++) {
                    if (data[0, i - sum_count] == 1e108 || data[1, i - sum_count] == 1e108 || data[1, i - sum_count] == 0) {
                        skipped ++;
                    }
                    else {
                        sum += data[0, i - sum_count] / data[1, i - sum_count];
                    }
                }
                if (sum_count == periods + skipped || cummulitave) {
                    targetSeries[targetSeriesIndex, i] = sum;
                }
                else {
                    targetSeries[targetSeriesIndex, i] = 1e108;
                }
            }
            data.Clear();
            data = null;
        }
    }
}
