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
        internal const int MovingAveragePeriods = 3;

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

            archive.Serialize("Periods", ref _periods, DefaultPeriodsValue);
            archive.Serialize("SignalPeriods", ref _signalPeriods, DefaultSignalPeriods);
        }

        internal override StudySeriesCollection CreateSeriesCollection() {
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
            if (Series[0].Text == null) {
                Series[0].InternalText = Resources.GetString(StudyNameLink + StudyLegendRes + "0");
            }
            if (Series[1].Text == null) {
                Series[1].InternalText = Resources.GetString(StudyNameLink + StudyLegendRes + "1");
            }
        }

        internal override void CalculateVolume(IDataArrayEx high, int volume_shift, int high_shift, int high_score, IDataArrayEx targetSeries, int targetSeriesIndex, int length, bool cummulitave)
        {
            int targetSeriesIndex1 = owner.IndexOfSeries(Series.GetSeries(0));
            int targetSeriesIndex2 = owner.IndexOfSeries(Series.GetSeries(1));

            CalculateEaseOfMovement(high, volume_shift, high_shift, high_score, targetSeries, targetSeriesIndex1, targetSeriesIndex2, length, cummulitave, this.Periods, this.SignalPeriods);
        }

        [DefaultValue(DefaultPeriodsValue)]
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

        internal static void CalculateEaseOfMovement(IDataArrayEx high, int volume_shift, int high_shift, int high_score,
            IDataArrayEx targetSeries, int targetSeriesIndex1, int targetSeriesIndex2, int length, bool cummulitave,
            int periods, int signalperiods)
        {
            double prevm;
            double prevhl;
            int i;

            if (high == null || !high.HasData) {
                for (i = 0; i < length; i ++) {
                    targetSeries[targetSeriesIndex2, i] = 1e108;
                    targetSeries[targetSeriesIndex1, i] = 1e108;
                }
                return;
            }
            prevm = prevhl = 1e108;
            for (i = 0; i < length; i ++) {
                if (high[high_score, i] == 1e108 || high[high_shift, i] == 1e108 || high[volume_shift, i] == 1e108 || high[volume_shift, i] == 0) {
                    targetSeries[targetSeriesIndex2, i] = 1e108;
                    continue;
                }
                if (prevhl == 1e108) {
                    prevhl = high[high_shift, i];
                    prevm = high[high_score, i];
                    targetSeries[targetSeriesIndex2, i] = 1e108;
                    continue;
                }
                targetSeries[targetSeriesIndex2, i] = ((high[high_shift, i] + high[high_score, i]) / 2.0 - (prevhl + prevm) / 2.0);
                targetSeries[targetSeriesIndex2, i] = targetSeries[targetSeriesIndex2, i] * (high[high_shift, i] - high[high_score, i]) * 10000.0 / high[volume_shift, i];
                prevhl = high[high_shift, i];
                prevm = high[high_score, i];
            }

            SimpleMovingAverage.CalculateScaled(targetSeries, targetSeriesIndex2, targetSeries, targetSeriesIndex1, length, cummulitave, periods, MovingAveragePeriods);
            SimpleMovingAverage.CalculateSimple(targetSeries, targetSeriesIndex1, targetSeries, targetSeriesIndex2, length, cummulitave, signalperiods);
        }
    }
}
