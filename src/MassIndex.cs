/*
 * Computes the Mass Index from high and low data. CalculateMassIndex writes each bar's range into
 * the target series and smooths it with a nine-period exponential average, then smooths that
 * result again. It then sums the ratio of the single average to the double average over Periods
 * usable bars. Both averages live in a temporary two-row array that is cleared at the end.
 */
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
            archive.Serialize("Periods", ref _periods, defaultPeriods);
        }

        internal override void CalculateSeries(IDataArrayEx source, int highIndex, int lowIndex, IDataArrayEx targetSeries, int targetSeriesIndex, int length, bool showIncompleteResult) {
            CalculateMassIndex(source, highIndex, lowIndex, targetSeries, targetSeriesIndex, length, showIncompleteResult, this.Periods);
        }

        [DefaultValue(defaultPeriods)]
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

        internal static void CalculateMassIndex(IDataArrayEx source, int highIndex, int lowIndex, IDataArrayEx targetSeries, int targetSeriesIndex, int length, bool showIncompleteResult, int periods) {
            double sum;
            int sum_count;
            int skipped;
            int i;
            if (source == null || !source.HasData) {
                for (i = 0; i < length; i ++) {
                    targetSeries[targetSeriesIndex, i] = 1e108;
                }
                return;
            }
            IDataArrayEx emas = FinancialChartData.CreateDataArray(targetSeries.Data, 2, length);
            for (i = 0; i < length; i ++) {
                if (source[lowIndex, i] == 1e108 || source[highIndex, i] == 1e108) {
                    targetSeries[targetSeriesIndex, i] = 1e108;
                }
                else {
                    // The target slot holds the ranges as scratch input for the first average, and
                    // the sums later overwrite it.
                    targetSeries[targetSeriesIndex, i] = source[highIndex, i] - source[lowIndex, i];
                }
            }
            // Both averages use a fixed length of 9; Periods sets only the summing window.
            ExponentialMovingAverage.CalculateSimple(targetSeries, targetSeriesIndex, emas, 0, length, showIncompleteResult, 9);
            ExponentialMovingAverage.CalculateSimple(emas, 0, emas, 1, length, showIncompleteResult, 9);
            for (i = 0; i < length; i ++) {
                if (emas[0, i] == 1e108 || emas[1, i] == 1e108) {
                    targetSeries[targetSeriesIndex, i] = 1e108;
                    continue;
                }
                sum = 0;
                skipped = 0;
                // The window grows by one for each skipped bar so that it sums periods usable
                // ratios, but it never reaches before index 0. Example: with periods 3, i 4 and
                // bar 3 skipped, indices 4, 3, 2 and 1 are visited and three ratios are summed.
                for (sum_count = 0; sum_count < periods + skipped && sum_count <= i; sum_count ++) {
                    // A zero double average is skipped like a gap, which keeps the division
                    // defined.
                    if (emas[0, i - sum_count] == 1e108 || emas[1, i - sum_count] == 1e108 || emas[1, i - sum_count] == 0) {
                        skipped ++;
                    }
                    else {
                        sum += emas[0, i - sum_count] / emas[1, i - sum_count];
                    }
                }
                // sum_count reaches periods + skipped only when the window filled. A window cut
                // short by the start of the data yields a partial sum only when
                // showIncompleteResult is set.
                if (sum_count == periods + skipped || showIncompleteResult) {
                    targetSeries[targetSeriesIndex, i] = sum;
                }
                else {
                    targetSeries[targetSeriesIndex, i] = 1e108;
                }
            }
            emas.Clear();
            emas = null;
        }
    }
}
