/*
 * Computes a TRIX line and a signal line from one source row. The source is smoothed by three
 * chained exponential moving averages, passed to RateOfChange with a period of 1, and that series
 * is then smoothed by a simple moving average. CalculateValues resolves the two output rows from
 * the study's series, and CalculateTrix alternates those same two rows as scratch space. The
 * signal period is persisted by SerializeCore, and its property calls Invalidate(true) when it
 * changes.
 */
using System.Text;
using DravoTec.WinForms.Internal;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using DravoTec.WinForms.Financial.Internal;

namespace DravoTec.WinForms.Financial
{
    /// <summary>
    /// TRIX technical indicator. This studly displays two subindicators: Trix line itself and moving average for the Trix line.
    /// </summary>
    [Study("trix", AnalyticalStudy.TRIX)]
    public class TRIX : PeriodsTechnicalStudy
    {
        /// <summary>
        /// Subindicator types supported by the indicator.
        /// </summary>
        public enum SubIndicator
        {
            /// <summary>
            /// The trix line.
            /// </summary>
            TRIX = 0,
            /// <summary>
            /// Moving average of the trix line.
            /// </summary>
            MovingAverage = 1,
        }

        internal const int DefaultSignalPeriod = 9;

        /// <summary>
        /// Only the signal period is held here; the main period comes from the base class as
        /// Periods.
        /// </summary>
        int _signalPeriod = TRIX.DefaultSignalPeriod;

        /// <summary>
        /// Constructor. Enables default values.
        /// </summary>
        public TRIX()
        {
        }

        /// <summary>
        /// Constructor overload.
        /// </summary>
        /// <param name="periods">Amount of periods involved.</param>
        /// <param name="signalPeriod">Amount of periods</param>
        public TRIX(int periods, int signalPeriod)
            : base(periods)
        {
            _signalPeriod = signalPeriod;
        }

        /// <summary>
        /// Base state is persisted before SignalPeriod, which falls back to 9.
        /// </summary>
        internal override void SerializeCore(bool saving, IPersistBase basePersistable)
        {
            base.SerializeCore(saving, basePersistable);

            basePersistable.Serialize(@"SignalPeriod", ref _signalPeriod, TRIX.DefaultSignalPeriod);
        }

        internal override StudySeriesCollection CreateSeriesCollection()
        {
            // Series 0 is the TRIX line (solid) and series 1 is its moving average (dash-dot-dot),
            // matching the SubIndicator values.
            StudySeries[] seriesList = CreateSeries(2);
            seriesList[0].Attributes.Line.Style = DashStyle.Solid;
            seriesList[1].Attributes.Line.Style = DashStyle.DashDotDot;
            return new StudySeriesCollection(seriesList);
        }

        internal override void SetDefaultText()
        {
            if (Series[0].Text == null)
            {
                this.Series[0].InternalText = Resources.GetString(StudyNameLink + StudyLegendRes + "0");
            }
            if (Series[1].Text == null)
            {
                this.Series[1].InternalText = Resources.GetString(StudyNameLink + StudyLegendRes + "1");
            }
        }

        internal override void CalculateValues(IDataArrayEx source, int sourceRow, IDataArrayEx target, int targetRow, int pointCount, bool ShowIncompleteResult)
        {
            int trixRow = owner.IndexOfSeries(Series.GetSeries(0));
            int averageRow = owner.IndexOfSeries(Series.GetSeries(1));

            CalculateTrix(source, sourceRow, target, trixRow, averageRow, pointCount, ShowIncompleteResult, Periods, SignalPeriod);
        }

        /// <summary>
        /// Each step reads the row the previous step wrote. averageRow holds the first EMA, trixRow
        /// the second, and averageRow again the third; trixRow then receives the RateOfChange
        /// output, and averageRow the final signal average. Reordering these calls would feed a
        /// step stale or overwritten data.
        /// </summary>
        internal static void CalculateTrix(IDataArrayEx source, int sourceRow, IDataArrayEx target, int trixRow, int averageRow, int pointCount, bool ShowIncompleteResult, int Periods, int SignalPeriod)
        {
            // With no source data, both rows are filled with the 1e108 missing-value marker.
            if (source == null || !source.HasData)
            {
                for (int PointIndex = 0; PointIndex < pointCount; ++PointIndex)
                {
                    target[trixRow, PointIndex] = target[averageRow, PointIndex] = 1e108;
                }
                return;
            }

            ExponentialMovingAverage.CalculateSimple(source, sourceRow, target, averageRow, pointCount, ShowIncompleteResult, Periods);
            ExponentialMovingAverage.CalculateSimple(target, averageRow, target, trixRow, pointCount, ShowIncompleteResult, Periods);
            ExponentialMovingAverage.CalculateSimple(target, trixRow, target, averageRow, pointCount, ShowIncompleteResult, Periods);
            RateOfChange.CalculateRateOfChange(target, averageRow, target, trixRow, pointCount, ShowIncompleteResult, 1);
            SimpleMovingAverage.CalculateSimple(target, trixRow, target, averageRow, pointCount, ShowIncompleteResult, SignalPeriod);
        }


        /// <summary>
        /// Indicator's signal (second) period.
        /// </summary>
        [DefaultValue(DefaultSignalPeriod)]
        public int SignalPeriod
        {
            get
            {
                return _signalPeriod;
            }
            set
            {
                // An unchanged value returns early, so Invalidate(true) runs only when the signal
                // period really changes.
                if (_signalPeriod == value)
                {
                    return;
                }
                _signalPeriod = value;
                Invalidate(true);
            }
        }
    }
}
