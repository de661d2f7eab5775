/*
 * Computes the MACD study as three output series: a MACD line that is the short exponential moving
 * average minus the long one, a signal line that exponentially smooths the MACD line, and a
 * divergence series that is MACD minus signal. CalculateValues looks up each series' row in the
 * owner's data and passes them to the static CalculateMacd. CalculateMacd uses the signal and
 * divergence rows as scratch space before writing their final values. The three periods are
 * persisted by SerializeCore, and their properties call Invalidate(true) when they change.
 */
using System.Text;
using DravoTec.WinForms.Internal;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using DravoTec.WinForms.Financial.Internal;

namespace DravoTec.WinForms.Financial
{
    /// <summary>
    /// MACD technical indicator. This studly displays three subindicators: Moving Average Convergence/Divergence itself, signal line and divergence histogram.
    /// </summary>
    [Study("macd", AnalyticalStudy.MACD)]
    public class MACD : NonPricesStudy
    {
        #region fields
        /// <summary>
        /// The defaults of 26, 12 and 9 serve as the field initializers, as the DefaultValue
        /// attributes on the properties, and as the fallbacks passed to Serialize.
        /// </summary>
        internal const int DefaultLongPeriod = 26;
        internal const int DefaultShortPeriod = 12;
        internal const int DefaultSignalPeriod = 9;

        int _longPeriod = MACD.DefaultLongPeriod;
        int _shortPeriod = MACD.DefaultShortPeriod;
        int _signalPeriod = MACD.DefaultSignalPeriod;
        #endregion fields

        #region enums
        /// <summary>
        /// Subindicator types supported by the MACD indicator.
        /// </summary>
        public enum SubIndicator
        {
            /// <summary>
            /// The histogram of the used for the calculation exponential moving averages difference.
            /// </summary>
            Divergence = 0,
            /// <summary>
            /// Moving Average Convergence/Divergence line itself.
            /// </summary>
            MACD = 1,
            /// <summary>
            /// Moving average of the MACD line.
            /// </summary>
            Signal = 2,
        }
        #endregion enums

        #region constructors and destructors

        /// <summary>
        /// Constructor. Uses default settings.
        /// </summary>
        public MACD()
        {
        }

        /// <summary>
        /// Constructor overload.
        /// </summary>
        /// <param name="longperiod">Long period.</param>
        /// <param name="shortperiod">Short period.</param>
        /// <param name="signalperiod">Signal line Moving Average period.</param>
        public MACD(int longperiod, int shortperiod, int signalperiod)
        {
            // Values go straight into the fields rather than through the properties, so
            // construction triggers no Invalidate call and the numbers are kept as given.
            _longPeriod = longperiod;
            _shortPeriod = shortperiod;
            _signalPeriod = signalperiod;
        }

        #endregion constructors and destructors

        #region protected
        /// <summary>
        /// Base state is handled first, then the three periods; each field is passed by ref along
        /// with its default, so the persistence call can both read and assign it.
        /// </summary>
        internal override void SerializeCore(bool saving, IPersistBase basePersistable)
        {
            base.SerializeCore(saving, basePersistable);

            basePersistable.Serialize(@"LongPeriod", ref _longPeriod, MACD.DefaultLongPeriod);
            basePersistable.Serialize(@"ShortPeriod", ref _shortPeriod, MACD.DefaultShortPeriod);
            basePersistable.Serialize(@"SignalPeriod", ref _signalPeriod, MACD.DefaultSignalPeriod);
        }
        #endregion protected

        #region internals
        internal override StudySeriesCollection CreateSeriesCollection()
        {
            // Series index 0 holds the divergence, drawn as an area; index 1 holds the MACD line
            // (solid) and index 2 the signal line (dash-dot-dot). These indices match the
            // SubIndicator values and the GetSeries calls in CalculateValues.
            StudySeries[] seriesList = CreateSeries(3);
            seriesList[1].Attributes.Line.Style = DashStyle.Solid;
            seriesList[2].Attributes.Line.Style = DashStyle.DashDotDot;
            seriesList[0].Attributes.Gallery = Gallery.Area;
            return new StudySeriesCollection(seriesList);
        }

        /// <summary>
        /// Text is filled in only for series whose Text is still null, so captions already set are
        /// kept. The resource suffixes 0, 1 and 2 go to the MACD, signal and divergence series,
        /// which is not the series index order.
        /// </summary>
        internal override void SetDefaultText()
        {
            if (Series[1].Text == null)
            {
                this.Series[1].InternalText = Resources.GetString(StudyNameLink + StudyLegendRes + "0");
            }
            if (Series[2].Text == null)
            {
                this.Series[2].InternalText = Resources.GetString(StudyNameLink + StudyLegendRes + "1");
            }
            if (Series[0].Text == null)
            {
                this.Series[0].InternalText = Resources.GetString(StudyNameLink + StudyLegendRes + "2");
            }
        }

        internal override void CalculateValues(IDataArrayEx source, int sourceRow, IDataArrayEx target, int targetRow, int pointCount, bool ShowIncompleteResult)
        {
            // The targetRow argument is not used; each of the three rows is looked up from its own
            // series instead.
            int macdRow = owner.IndexOfSeries(Series.GetSeries(1));
            int signalRow = owner.IndexOfSeries(Series.GetSeries(2));
            int divergenceRow = owner.IndexOfSeries(Series.GetSeries(0));

            CalculateMacd(source, sourceRow, target, macdRow, signalRow, divergenceRow, pointCount, ShowIncompleteResult, LongPeriod, ShortPeriod, SignalPeriod);
        }
        #endregion internals

        #region public

        /// <summary>
        /// Long period.
        /// </summary>
        [DefaultValue(DefaultLongPeriod)]
        public int LongPeriod
        {
            get
            {
                return _longPeriod;
            }
            set
            {
                // Assigning the current value returns early, so Invalidate(true) runs only on an
                // actual change.
                if (_longPeriod == value)
                {
                    return;
                }
                _longPeriod = value;
                Invalidate(true);
            }
        }

        /// <summary>
        /// Short period.
        /// </summary>
        [DefaultValue(DefaultShortPeriod)]
        public int ShortPeriod
        {
            get
            {
                return _shortPeriod;
            }
            set
            {
                if (_shortPeriod == value)
                {
                    return;
                }
                _shortPeriod = value;
                Invalidate(true);
            }
        }

        /// <summary>
        /// Signal line Moving Average period.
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
                if (_signalPeriod == value)
                {
                    return;
                }
                _signalPeriod = value;
                Invalidate(true);
            }
        }
        #endregion public
        /// <summary>
        /// Order matters here: the short EMA goes into signalRow and the long EMA into
        /// divergenceRow. Both are read by the MACD loop, and only after that are those rows
        /// overwritten with the signal line and the divergence.
        /// </summary>
        internal static void CalculateMacd(IDataArrayEx source, int sourceRow, IDataArrayEx target, int macdRow, int signalRow, int divergenceRow, int pointCount, bool ShowIncompleteResult, int longPeriod, int shortPeriod, int signalPeriod)
        {
            int PointIndex;

            // Without source data, every point of all three rows gets 1e108, the marker that the
            // rest of the method treats as a missing value.
            if (source == null || !source.HasData)
            {
                for (PointIndex = 0; PointIndex < pointCount; ++PointIndex)
                {
                    target[macdRow, PointIndex] = target[signalRow, PointIndex] = target[divergenceRow, PointIndex] = 1e108;
                }
                return;
            }

            // Short and long averages are kept temporarily in the signal and divergence rows
            ExponentialMovingAverage.CalculateSimple(source, sourceRow, target, signalRow, pointCount, ShowIncompleteResult, shortPeriod);
            ExponentialMovingAverage.CalculateSimple(source, sourceRow, target, divergenceRow, pointCount, ShowIncompleteResult, longPeriod);

            for (PointIndex = 0; PointIndex < pointCount; ++PointIndex)
            {
                // A point missing in the source or in either average stays missing in the MACD
                // row; otherwise MACD is the short EMA minus the long EMA, for example 10.5 − 10.2
                // = 0.3.
                if (source[sourceRow, PointIndex] == 1e108 || target[signalRow, PointIndex] == 1e108 || target[divergenceRow, PointIndex] == 1e108)
                {
                    target[macdRow, PointIndex] = 1e108;
                    continue;
                }
                target[macdRow, PointIndex] = target[signalRow, PointIndex] - target[divergenceRow, PointIndex];
            }

            // The signal line is an EMA of the MACD row itself and overwrites the short EMA in
            // signalRow, which is no longer needed at this point.
            ExponentialMovingAverage.CalculateSimple(target, macdRow, target, signalRow, pointCount, ShowIncompleteResult, signalPeriod);

            for (PointIndex = 0; PointIndex < pointCount; ++PointIndex)
            {
                // Divergence is MACD minus signal, e.g. 0.3 − 0.25 = 0.05, and it replaces the
                // long EMA in divergenceRow; any missing input leaves the point missing.
                if (source[sourceRow, PointIndex] == 1e108 || target[macdRow, PointIndex] == 1e108 || target[signalRow, PointIndex] == 1e108)
                {
                    target[divergenceRow, PointIndex] = 1e108;
                    continue;
                }
                target[divergenceRow, PointIndex] = target[macdRow, PointIndex] - target[signalRow, PointIndex];
            }
        }
    }
}
