/*
 * Computes an Ease of Movement line and its signal line from high, low and volume data.
 * CalculateVolume looks up the chart slots of the two series and passes them to the static
 * CalculateEaseOfMovement. That method writes raw per-bar values into the signal slot, averages
 * them into the ease slot, then averages the ease slot back into the signal slot. Periods and
 * SignalPeriods set the lengths of the two averages, are persisted in SerializeCore and invalidate
 * the study when changed.
 */
namespace DravoTec.WinForms.Financial {
    using DravoTec.WinForms.Internal;
    using System.ComponentModel;
    using System.ComponentModel.Design.Serialization;
    using System.Drawing.Drawing2D;

    [Internal.Study("easeofmovement",
        AnalyticalStudy.EaseOfMovement,
        Internal.GoodSourceDataFlags.High | Internal.GoodSourceDataFlags.Low | Internal.GoodSourceDataFlags.Volume)]
    public class EaseOfMovement : VolumeHighLowStudy {

        public enum SubIndicator {
            EaseOM,
            MovingAverage
        }


        internal const int DefaultPeriodsValue = 14;
        internal const int DefaultSignalPeriods = 9;
        internal const int ValueScaleExponent = 3;

        private int _periods = DefaultPeriodsValue;
        private int _signalPeriods = DefaultSignalPeriods;

        public EaseOfMovement()
        {
        }

        public EaseOfMovement(int periods, int signalperiods)
        {
            _periods = periods;
            _signalPeriods = signalperiods;
        }

        internal override void SerializeCore(bool save, IPersistBase archive)
        {
            base.SerializeCore(save, archive);

            // Each key name and default ties a field to its archived entry; the field is passed by
            // ref so the archive can assign it.
            archive.Serialize("Periods", ref _periods, DefaultPeriodsValue);
            archive.Serialize("SignalPeriods", ref _signalPeriods, DefaultSignalPeriods);
        }

        internal override StudySeriesCollection CreateSeriesCollection() {
            // Series 0 receives the averaged ease values and series 1 the signal line, matching
            // the indices looked up in CalculateVolume.
            StudySeries[] result = this.CreateSeries(2);
            result[0].Attributes.Line.Style = DashStyle.Solid;
            result[1].Attributes.Line.Style = DashStyle.DashDotDot;
            return new StudySeriesCollection(result);
        }

        protected override void CustomizeStudyYAxis(AxisY axis) {
            base.CustomizeStudyYAxis(axis);
            axis.LabelsFormat.Decimals = 3;
        }

        internal override void SetDefaultText()
        {
            // Legend text is taken from resources only while Text is null, so text a user has set
            // is kept; the resource key ends in the series index.
            if (Series[0].Text == null) {
                Series[0].InternalText = Resources.GetString(StudyNameLink + StudyLegendRes + "0");
            }
            if (Series[1].Text == null) {
                Series[1].InternalText = Resources.GetString(StudyNameLink + StudyLegendRes + "1");
            }
        }

        internal override void CalculateVolume(IDataArrayEx source, int volumeIndex, int highIndex, int lowIndex, IDataArrayEx targetSeries, int targetSeriesIndex, int length, bool showIncompleteResult)
        {
            int easeIndex = owner.IndexOfSeries(Series.GetSeries(0));
            int averageIndex = owner.IndexOfSeries(Series.GetSeries(1));

            CalculateEaseOfMovement(source, volumeIndex, highIndex, lowIndex, targetSeries, easeIndex, averageIndex, length, showIncompleteResult, this.Periods, this.SignalPeriods);
        }

        [DefaultValue(DefaultPeriodsValue)]
        public int Periods {
            get {
                return _periods;
            }
            set {
                // Assigning the current value returns early, so Invalidate runs only on an actual
                // change.
                if (_periods == value) {
                    return;
                }
                _periods = value;
                Invalidate(true);
            }
        }

        [DefaultValue(DefaultSignalPeriods)]
        public int SignalPeriods {
            get {
                return _signalPeriods;
            }
            set {
                if (_signalPeriods == value) {
                    return;
                }
                _signalPeriods = value;
                Invalidate(true);
            }
        }

        internal static void CalculateEaseOfMovement(IDataArrayEx source, int volumeIndex, int highIndex, int lowIndex,
            IDataArrayEx targetSeries, int easeIndex, int averageIndex, int length, bool showIncompleteResult,
            int periods, int signalperiods)
        {
            double prevLow;
            double prevHigh;
            int i;

            if (source == null || !source.HasData) {
                for (i = 0; i < length; i ++) {
                    targetSeries[averageIndex, i] = 1e108;
                    targetSeries[easeIndex, i] = 1e108;
                }
                return;
            }
            // prevHigh still at 1e108 means no usable bar has been seen yet. It is seeded from the
            // first valid bar, and skipped bars leave it unchanged, so each value is measured
            // against the last valid bar rather than the index just before it.
            prevLow = prevHigh = 1e108;
            for (i = 0; i < length; i ++) {
                // Bars with a 1e108 input or zero volume are skipped, which keeps the volume
                // divisor nonzero.
                if (source[lowIndex, i] == 1e108 || source[highIndex, i] == 1e108 || source[volumeIndex, i] == 1e108 || source[volumeIndex, i] == 0) {
                    targetSeries[averageIndex, i] = 1e108;
                    continue;
                }
                if (prevHigh == 1e108) {
                    prevHigh = source[highIndex, i];
                    prevLow = source[lowIndex, i];
                    targetSeries[averageIndex, i] = 1e108;
                    continue;
                }
                // The raw value is the change in midpoint times the bar range times 10000, divided
                // by volume, and it is held in the signal slot as scratch. Example: high 12, low
                // 10, previous high 11 and low 9, volume 20000 gives (11 - 10) * 2 * 10000 / 20000
                // = 1.
                targetSeries[averageIndex, i] = ((source[highIndex, i] + source[lowIndex, i]) / 2.0 - (prevHigh + prevLow) / 2.0);
                targetSeries[averageIndex, i] = targetSeries[averageIndex, i] * (source[highIndex, i] - source[lowIndex, i]) * 10000.0 / source[volumeIndex, i];
                prevHigh = source[highIndex, i];
                prevLow = source[lowIndex, i];
            }

            // Order matters: the second average reads the ease slot written by the first and
            // overwrites the scratch values in the signal slot.
            SimpleMovingAverage.CalculateScaled(targetSeries, averageIndex, targetSeries, easeIndex, length, showIncompleteResult, periods, ValueScaleExponent);
            SimpleMovingAverage.CalculateSimple(targetSeries, easeIndex, targetSeries, averageIndex, length, showIncompleteResult, signalperiods);
        }
    }
}
