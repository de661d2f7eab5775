/*
 * Computes Chaikin's volatility: the percentage change of an exponential average of the high-low
 * range against its value a set number of bars earlier. CalculateVolatilityChaikins writes the
 * ranges into the target series and averages them over periods into a temporary one-row array. It
 * then fills the target in two passes: an opening stretch where no full lag exists yet, and the
 * rest, where a trailing index supplies the earlier value. Periods and ShiftDays are persisted in
 * SerializeCore, and their setters refuse zero.
 */
namespace DravoTec.WinForms.Financial {
    using DravoTec.WinForms.Internal;
    using System;
    using System.Drawing.Drawing2D;
    using DravoTec.WinForms;

    [Internal.Study("volatilitychaikins", AnalyticalStudy.VolatilityChaikins, Internal.GoodSourceDataFlags.High | Internal.GoodSourceDataFlags.Low)]
    public class VolatilityChaikins : HighLowStudy {

        internal const int DefaultPeriodsValue = 10;
        internal const int DefaultShiftDaysValue = 10;
        internal int PeriodsValue = DefaultPeriodsValue;
        internal int ShiftDaysValue = DefaultShiftDaysValue;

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
            archive.Serialize("Periods", ref PeriodsValue, DefaultPeriodsValue);
            archive.Serialize("ShiftDays", ref ShiftDaysValue, DefaultShiftDaysValue);
        }

        internal override void CalculateSeries(IDataArrayEx source, int highIndex, int lowIndex, IDataArrayEx targetSeries, int targetSeriesIndex, int length, bool showIncompleteResult)
        {
            CalculateVolatilityChaikins(source, highIndex, lowIndex, targetSeries, targetSeriesIndex, length, showIncompleteResult, this.Periods, this.ShiftDays);
        }


        [System.ComponentModel.DefaultValue(DefaultPeriodsValue)]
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

        [System.ComponentModel.DefaultValue(DefaultShiftDaysValue)]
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


        internal static void CalculateVolatilityChaikins(IDataArrayEx source, int highIndex, int lowIndex, IDataArrayEx targetSeries, int targetSeriesIndex, int length, bool showIncompleteResult, int periods, int shiftdays) {
            int i;
            int shiftedIndex;

            if (source == null || !source.HasData) {
                for (i = 0; i < length; i ++) {
                    targetSeries[targetSeriesIndex, i] = 1e108;
                }
                return;
            }
            IDataArrayEx emas = FinancialChartData.CreateDataArray(targetSeries.Data, 1, length);

            for (i = 0; i < length; i ++) {
                if (source[lowIndex, i] == 1e108 || source[highIndex, i] == 1e108) {
                    targetSeries[targetSeriesIndex, i] = 1e108;
                    continue;
                }
                targetSeries[targetSeriesIndex, i] = source[highIndex, i] - source[lowIndex, i];
            }

            ExponentialMovingAverage.CalculateSimple(targetSeries, targetSeriesIndex, emas, 0, length, showIncompleteResult, periods);
            // first_known_i records the first index that has an average; it stays -1 while every
            // earlier average is 1e108.
            int first_known_i = -1;
            int skipped = 0;
            // The opening pass covers shiftdays - 1 indices plus one more for each missing
            // average, so gaps at the start do not shorten the lag.
            for (i = 0; i < shiftdays + skipped - 1 && i < length; i ++) {
                if (emas[0, i] == 1e108) {
                    targetSeries[targetSeriesIndex, i] = 1e108;
                    skipped ++;
                }
                else if (first_known_i == -1) {
                    first_known_i = i;
                    targetSeries[targetSeriesIndex, i] = 1e108;
                }
                else if (emas[0, first_known_i] == 0 || !showIncompleteResult) {
                    targetSeries[targetSeriesIndex, i] = 1e108;
                }
                else {
                    targetSeries[targetSeriesIndex, i] = (emas[0, i] - emas[0, first_known_i]) / emas[0, first_known_i] * 100.0;
                }
            }
            // The trailing index starts at the first known average, or at 0 if none was found.
            // Example: with shiftdays 10 and no gaps, the opening pass covers indices 0 to 8, so
            // index 9 pairs with 0 and each later index pairs with the one nine places back.
            shiftedIndex = Math.Max(first_known_i, 0);
            for (; i < length; i ++) {
                if (emas[0, i] == 1e108) {
                    targetSeries[targetSeriesIndex, i] = 1e108;
                    continue;
                }
                // Missing averages at the trailing index are stepped over, and the index advances
                // once per output so it keeps pace with i.
                while (shiftedIndex < length && emas[0, shiftedIndex] == 1e108) {
                    shiftedIndex ++;
                }
                if (emas[0, shiftedIndex] == 0) {
                    targetSeries[targetSeriesIndex, i] = 1e108;
                }
                else {
                    // Example: an average of 11 now and 10 at the trailing index gives (11 - 10) /
                    // 10 * 100 = 10; a zero reference yields 1e108 instead.
                    targetSeries[targetSeriesIndex, i] = (emas[0, i] - emas[0, shiftedIndex]) / emas[0, shiftedIndex] * 100.0;
                }
                shiftedIndex ++;
            }

            emas.Clear();
            emas = null;
        }

    }
}
