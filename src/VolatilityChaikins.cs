namespace DravoTec.WinForms.Financial {
    using DravoTec.WinForms.Internal;
    using System;
    using System.Drawing.Drawing2D;
    using DravoTec.WinForms;

    [Internal.Study("volatilitychaikins", AnalyticalStudy.VolatilityChaikins, Internal.GoodSourceDataFlags.High | Internal.GoodSourceDataFlags.Low)]
    public class VolatilityChaikins : HighLowStudy {

        internal const int DefaultPeriodsValue = 10;
        internal const int DefaultSetting = 10;
        internal int PeriodsValue = DefaultPeriodsValue;
        internal int ShiftDaysValue = DefaultSetting;

        public VolatilityChaikins()
        {
        }

        public VolatilityChaikins(int periods, int shiftdays)
        {
            PeriodsValue = periods;
            ShiftDaysValue = shiftdays; 
        }


        internal override void SerializeCore(bool save, IPersistBase archive)
        {
            base.SerializeCore(save, archive);
            archive.Serialize("Periods", ref PeriodsValue, DefaultSetting);
            archive.Serialize("ShiftDays", ref ShiftDaysValue, DefaultSetting);
        }

        internal override void CalculateSeries(IDataArrayEx high, int high_shift, int high_score, IDataArrayEx targetSeries, int targetSeriesIndex, int length, bool cummulitave)
        {
            CalculateVolatilityChaikins(high, high_shift, high_score, targetSeries, targetSeriesIndex, length, cummulitave, this.Periods, this.ShiftDays);
        }


        [System.ComponentModel.DefaultValue(10)]
        public int Periods {
            get {
                return PeriodsValue;
            }
            set {
                if (PeriodsValue == value) {
                    return;
                }
                if (value == 0) {
                    throw new Exception("invalid value");
                }
                PeriodsValue = value;
                Invalidate(true);
            }
        }

        [System.ComponentModel.DefaultValue(10)]
        public int ShiftDays {
            get {
                return ShiftDaysValue;
            }
            set {
                if (ShiftDaysValue == value) {
                    return;
                }
                if (value == 0) {
                    throw new Exception("invalid value");
                }
                ShiftDaysValue = value;
                Invalidate(true);
            }
        }


        internal static void CalculateVolatilityChaikins(IDataArrayEx high, int high_shift, int high_score, IDataArrayEx targetSeries, int targetSeriesIndex, int length, bool cummulitave, int periods, int shiftdays) {
            int i;
            int k;

            if (high == null || !high.HasData) {
                for (i = 0; i < length; i ++) {
                    targetSeries[targetSeriesIndex, i] = 1e108;
                }
                return;
            }
            IDataArrayEx emas = FinancialChartData.CreateDataArray(targetSeries.Data, 1, length);

            for (i = 0; i < length; i ++) {
                if (high[high_score, i] == 1e108 || high[high_shift, i] == 1e108) {
                    targetSeries[targetSeriesIndex, i] = 1e108;
                    continue;
                }
                targetSeries[targetSeriesIndex, i] = high[high_shift, i] - high[high_score, i];
            }

            ExponentialMovingAverage.CalculateSimple(targetSeries, targetSeriesIndex, emas, 0, length, cummulitave, periods);
            int first_known_i = -1;
            int skipped = 0;
            for (i = 0; i < shiftdays + skipped - 1 && i < length; i ++) {
                if (emas[0, i] == 1e108) {
                    targetSeries[targetSeriesIndex, i] = 1e108;
                    skipped ++;
                }
                else if (first_known_i == -1) {
                    first_known_i = i;
                    targetSeries[targetSeriesIndex, i] = 1e108;
                }
                else if (emas[0, first_known_i] == 0 || !cummulitave) {
                    targetSeries[targetSeriesIndex, i] = 1e108;
                }
                else {
                    targetSeries[targetSeriesIndex, i] = (emas[0, i] - emas[0, first_known_i]) / emas[0, first_known_i] * 100.0;
                }
            }
            k = Math.Max(first_known_i, 0);
            for (; i < length; i ++) {
                if (emas[0, i] == 1e108) {
                    targetSeries[targetSeriesIndex, i] = 1e108;
                    continue;
                }
                while (k < length && emas[0, k] == 1e108) {
                    k ++;
                }
                if (emas[0, k] == 0) {
                    targetSeries[targetSeriesIndex, i] = 1e108;
                }
                else {
                    targetSeries[targetSeriesIndex, i] = (emas[0, i] - emas[0, k]) / emas[0, k] * 100.0;
                }
                k ++;
            }

            emas.Clear();
            emas = null;
        }

    }
}
