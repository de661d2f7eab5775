/*
 * Computes three high-low-close studies for a financial chart: stochastics,
 * accumulation/distribution and the Chaikin oscillator. Each study class keeps its period
 * settings, saves and loads them through SerializeCore, and calls Invalidate(true) when a setting
 * actually changes. The chart calls CalculateClose with row offsets into a source array, and each
 * study writes its results into rows of dstData. Volume studies reach their calculation through
 * HighLowCloseVolumeStudy, which adds the bound volume row. Missing points are marked with the
 * value 1e108 in both input and output, and every routine writes that marker instead of a number
 * when an input is missing.
 */
namespace DravoTec.WinForms.Financial
{
	using System;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	using System.ComponentModel;

	using global::DravoTec.WinForms;
	using global::DravoTec.WinForms.Internal;
	using DravoTec.WinForms.Financial.Internal;
	using DravoTec.WinForms.CategBar;

	/// <summary>
	///	Represents a STOCHASTIC Indicator.
	///	</summary>
	[StudyAttribute("stochastics", AnalyticalStudy.Stochastics, GoodSourceDataFlags.Low|GoodSourceDataFlags.High|GoodSourceDataFlags.Close)]
	public class Stochastics : HighLowCloseStudy
	{
		/// <summary>
		/// Names the two output lines of the study, %K and %D.
		/// </summary>
		public enum SubIndicator
		{
			StochasticsK,

			StochasticsD
		}

		/// <summary>
		/// Both lookbacks default to 10 points, and these constants also feed the DefaultValue
		/// attributes and the serialization defaults.
		/// </summary>
		internal const int DefaultDPeriods = 10;
		internal const int DefaultKPeriods = 10;
		int kPeriods = DefaultKPeriods;
        int dPeriods = DefaultDPeriods;

		public Stochastics()
		{
		}

		/// <summary>
		/// The D period comes first in this parameter list, ahead of the K period.
		/// </summary>
		public Stochastics(int Dperiods, int Kperiods)
		{
			kPeriods = Kperiods;
            dPeriods = Dperiods;
		}

	    internal override void SerializeCore(bool saving, IPersistBase persist)
		{
			base.SerializeCore(saving, persist);
            // The same call serves both saving and loading, as chosen by the saving flag, so these
            // key strings bind stored settings to the fields.
            persist.Serialize("DPeriods", ref dPeriods, DefaultDPeriods);
            persist.Serialize("KPeriods", ref kPeriods, DefaultKPeriods);
		}

        internal override StudySeriesCollection CreateSeriesCollection()
		{
			// Series 0 is %K (solid) and series 1 is %D (dash-dot-dot); CalculateClose relies on
			// this order when it looks up the two output rows.
			StudySeries [] series = CreateSeries(2);
			series [0].Attributes.Line.Style = DashStyle.Solid;
			series [1].Attributes.Line.Style = DashStyle.DashDotDot;
			return new StudySeriesCollection(series);
		}

		internal override void SetDefaultText()
		{
			// Default legend text is filled in only when none has been set, and the resource key
			// ends with the series index.
			if (Series [0].Text == null)
				Series [0].InternalText = Resources.GetString(StudyNameLink + Study.StudyLegendRes + "0");
			if (Series [1].Text == null)
				Series [1].InternalText = Resources.GetString(StudyNameLink + Study.StudyLegendRes + "1");
		}

		/// <summary>
		/// Customizes the y axis of the study to be 0-100.
		/// </summary>
		/// <param name="axis">Y axis object to use</param>
		protected override void CustomizeStudyYAxis(AxisY axis)
		{
			base.CustomizeStudyYAxis(axis);
			// %K is a percentage of the high-low range, so the axis is pinned to 0-100 rather than
			// scaled to the data.
			axis.Min = 0;
			axis.Max = 100;
		}

		/// <include file='include/intro.xml' path='doc/intro/stochastics/KPeriods/*'/>
		/// <include file='include/Studies.xml' path='doc/defaultvalue/*'/>
		[DefaultValue(DefaultKPeriods)]
		public int KPeriods
		{
			get 
			{
				return kPeriods;
			}
			set
			{
				// Returning early on an unchanged value keeps Invalidate from running when nothing
				// changed.
				if (kPeriods == value)
					return;
				kPeriods = value;
				Invalidate(true);
			}
		}

		/// <include file='include/intro.xml' path='doc/intro/stochastics/DPeriods/*'/>
		/// <include file='include/Studies.xml' path='doc/defaultvalue/*'/>
		[DefaultValue(DefaultDPeriods)]
		public int DPeriods
		{
			get 
			{
				return dPeriods;
			}
			set
			{
				if (dPeriods == value)
					return;
				dPeriods = value;
				Invalidate(true);
			}
		}

		internal override void CalculateClose(IDataArrayEx source, int offHigh, int offLow, int offClose, IDataArrayEx dstData, int offset, int dataLength, bool showIncomplete)
		{
            // The offset argument is not used; the study writes two rows, so it resolves the row
            // index of each of its own series in the owner's data.
            int kIndex = owner.IndexOfSeries(Series.GetSeries(0)),
                dIndex = owner.IndexOfSeries(Series.GetSeries(1));
            Stochastics.ComputeStochastics(source, offHigh, offLow, offClose, dstData, kIndex, dIndex, dataLength, showIncomplete, KPeriods, DPeriods);
		}

		/// <summary>
		/// %K is (close - lowest low) / (highest high - lowest low) * 100 over the K window, for
		/// example low 10, high 20 and close 15 give 50; %D is then averaged from %K.
		/// </summary>
		internal static void ComputeStochastics(IDataArrayEx source, int offHigh, int offLow, int offClose, IDataArrayEx dstData, int kIndex, int dIndex, int dataLength, bool showIncomplete, int kPeriods, int dPeriods)
        {
            int i;
            double low, high;
            // Without source data only the %K row is filled with the marker, and the method
            // returns before %D is computed.
            if (source == null || !source.HasData)
            {
                for (i = 0; i < dataLength; i++)
                    dstData[kIndex, i] = 1e108;
                return;
            }

            // The warm-up loop covers the first kPeriods-1 bars plus one more for each missing bar
            // it meets, so the main loop starts once enough bars have been consumed; with kPeriods
            // 10 and two missing bars it covers indexes 0 to 10.
            int skipped = 0;
            for (i = 0; i < kPeriods - 1 + skipped && i < dataLength; i++)
            {
                if (source[offLow, i] == 1e108 || source[offHigh, i] == 1e108 || source[offClose, i] == 1e108)
                {
                    dstData[kIndex, i] = 1e108;
                    skipped++;
                    continue;
                }
                low = source[offLow, i];
                high = source[offHigh, i];
                // During warm-up the range is taken from every valid bar between index 0 and the
                // current bar.
                for (int j = 0; j <= i; j++)
                {
                    if (source[offLow, i - j] != 1e108 && source[offHigh, i - j] != 1e108)
                    {
                        low = Math.Min(low, source[offLow, i - j]);
                        high = Math.Max(high, source[offHigh, i - j]);
                    }
                }
                // Warm-up values are written only when showIncomplete is set, and a flat range
                // gives the marker instead of dividing by zero.
                if (high == low || !showIncomplete)
                    dstData[kIndex, i] = 1e108;
                else
                    dstData[kIndex, i] = (source[offClose, i] - low) / (high - low) * 100;
            }

            // From here on each bar uses a full window that ends at the current bar.
            for (; i < dataLength; i++)
            {
                if (source[offLow, i] == 1e108 || source[offHigh, i] == 1e108 || source[offClose, i] == 1e108)
                {
                    dstData[kIndex, i] = 1e108;
                    continue;
                }
                low = source[offLow, i];
                high = source[offHigh, i];
                int missing = 0;
                // The window grows by one for each missing bar it meets; with kPeriods 3 and bar
                // i-1 missing, it scans bars i, i-1, i-2 and i-3.
                for (int j = 0; j < kPeriods + missing; j++)
                {
                    if (source[offLow, i - j] == 1e108 || source[offHigh, i - j] == 1e108)
                        missing++;
                    else
                    {
                        low = Math.Min(low, source[offLow, i - j]);
                        high = Math.Max(high, source[offHigh, i - j]);
                    }
                }
                if (high == low)
                    dstData[kIndex, i] = 1e108;
                else
                    dstData[kIndex, i] = (source[offClose, i] - low) / (high - low) * 100;
            }
            // %D is the simple moving average of the %K row over dPeriods, written to the %D row.
            SimpleMovingAverage.CalculateSimple(dstData, kIndex, dstData, dIndex, dataLength, showIncomplete, dPeriods);
		}

    }

    /// <summary>
    /// Base class for <i>high-low-close</i> indicators.
    /// When inherited from <see cref="HighLowCloseVolumeStudy">HighLowCloseVolumeStudy</see> 
    /// class, a volume series is required.
    /// </summary>
    public abstract class HighLowCloseVolumeStudy : HighLowCloseStudy
    {
        /// <summary>
        /// A volume study counts as bound only when the chart has a volume series bound and the
        /// base high-low-close checks also pass.
        /// </summary>
        internal override bool IsDataBound()
        {
            if (!owner.ParentChart.DataBindingSettings.HasVolumeSeriesData)
                return false;
            if (!base.IsDataBound())
                return false;
            return true;
        }
        internal abstract void CalculateVolumeStudy(IDataArrayEx source, int offHigh, int offLow, int offClose, int offVolume, IDataArrayEx dstData, int offset, int dataLength, bool showIncomplete);

        internal override void CalculateClose(IDataArrayEx source, int offHigh, int offLow, int offClose, IDataArrayEx dstData, int offset, int dataLength, bool showIncomplete)
        {
            // The volume series from the chart's binding settings is passed as the row offset of
            // volume within source.
            CalculateVolumeStudy(source, offHigh, offLow, offClose, owner.ParentChart.DataBindingSettings.VolumeSeries, dstData, offset, dataLength, showIncomplete);
        }
    }

    /// <summary>
    ///	Represents an ACCUMULATION DISTRIBUTION Indicator.
    ///	</summary>
    [StudyAttribute("adi", AnalyticalStudy.AccumulationDistribution, GoodSourceDataFlags.Low|GoodSourceDataFlags.High|GoodSourceDataFlags.Close|GoodSourceDataFlags.Volume)]
    public class AccumulationDistribution : HighLowCloseVolumeStudy
    {
        public AccumulationDistribution()
        {
        }

        internal override void CalculateVolumeStudy(IDataArrayEx source, int offHigh, int offLow, int offClose, int offVolume, IDataArrayEx dstData, int offset, int dataLength, bool showIncomplete)
        {
            ComputeAccumulationDistribution(source, offHigh, offLow, offClose, offVolume, dstData, offset, dataLength, showIncomplete);
        }

        /// <summary>
        /// Builds a running total of ((close - low) - (high - close)) / (high - low) * volume; for
        /// example high 12, low 10, close 11.5 and volume 100 add 50.
        /// </summary>
        internal static void ComputeAccumulationDistribution(IDataArrayEx source, int offHigh, int offLow, int offClose, int offVolume, IDataArrayEx dstData, int offset, int dataLength, bool showIncomplete)
        {
            int i;
            if (source == null)
            {
                for (i = 0; i < dataLength; i++)
                    dstData [offset, i] = 1e108;
            }
            else
            {
                if (source.HasData)
                {
                    double previousValue = 0;
                    // The line starts at zero, and previousValue holds the running total from one
                    // bar to the next.
                    dstData [offset, 0] = 0;
                    for (i = 0; i < dataLength; i++)
                    {
                        // Each point starts as a copy of the previous running total before its own
                        // contribution is added.
                        if (previousValue != 1e108)
                            dstData [offset, i] = previousValue;
                        // A bar with any missing input becomes the marker, but previousValue keeps
                        // the total, so the next valid bar continues from it.
                        if (source [offHigh, i] == 1e108 || source [offLow, i] == 1e108 || source [offClose, i] == 1e108 || source [offVolume, i] == 1e108)
                            dstData [offset, i] = 1e108;
                        else
                        {
                            // When high equals low, nothing is added and the point repeats the
                            // previous total, which avoids a division by zero.
                            if (source [offHigh, i] != source [offLow, i])
                                previousValue = dstData [offset, i] = dstData [offset, i] + ((source [offClose, i] - source [offLow, i]) -
                                    (source [offHigh, i] - source [offClose, i])) / (source [offHigh, i] - source [offLow, i]) * source [offVolume, i];
                        }
                    }
                }
                else
                {
                    for (i = 0; i < dataLength; i++)
                        dstData [offset, i] = 1e108;
                }
            }
        }
    }
	
    /// <summary>
    ///	Represents a CHAIKIN OSCILLATOR Indicator.
    ///	</summary>
    [StudyAttribute("chaikin", AnalyticalStudy.ChaikinOscillator, GoodSourceDataFlags.Low|GoodSourceDataFlags.High|GoodSourceDataFlags.Close|GoodSourceDataFlags.Volume)]
	public class ChaikinOscillator : HighLowCloseVolumeStudy
	{
		/// <summary>
		/// The short average defaults to 3 points and the long average to 10 points.
		/// </summary>
		internal const int DefaultShortPeriod = 3;
        internal const int DefaultLongPeriod = 10;
		int shortPeriod = DefaultShortPeriod;
		int longPeriod = DefaultLongPeriod;

        
		public ChaikinOscillator()
		{
		}

		public ChaikinOscillator (int shortperiod, int longperiod)
        {
            shortPeriod = shortperiod;
            longPeriod = longperiod;
        }
	
		internal override void SerializeCore(bool saving, IPersistBase persist)
		{
			base.SerializeCore(saving, persist);
			persist.Serialize("ShortPeriod", ref shortPeriod, DefaultShortPeriod);
            persist.Serialize("LongPeriod", ref longPeriod, DefaultLongPeriod);
		}

		internal override void CalculateVolumeStudy(IDataArrayEx source, int offHigh, int offLow, int offClose, int offVolume, IDataArrayEx dstData, int offset, int dataLength, bool showIncomplete)
		{
			ComputeChaikinOscillator(source, offHigh, offLow, offClose, offVolume, dstData, offset, dataLength, showIncomplete, shortPeriod, longPeriod);
		}			

		/// <include file='include/intro.xml' path='doc/intro/ChaikinOscillator/ShortPeriod/*'/>
		/// <include file='include/Studies.xml' path='doc/defaultvalue/*'/>
		[DefaultValue(DefaultShortPeriod)]
		public int ShortPeriod
		{
			get 
			{
				return shortPeriod;
			}
			set
			{
				if (shortPeriod == value)
					return;
				shortPeriod = value;
				Invalidate(true);
			}
		}	

		/// <include file='include/intro.xml' path='doc/intro/ChaikinOscillator/LongPeriod/*'/>
		/// <include file='include/Studies.xml' path='doc/defaultvalue/*'/>
		[DefaultValue(DefaultLongPeriod)]
		public int LongPeriod
		{
			get 
			{
				return longPeriod;
			}
			set
			{
				if (longPeriod == value)
					return;
				longPeriod = value;
				Invalidate(true);
			}
		}

		/// <summary>
		/// The oscillator is the short exponential moving average of the accumulation/distribution
		/// line minus its long exponential moving average.
		/// </summary>
		internal static void ComputeChaikinOscillator(IDataArrayEx source, int offHigh, int offLow, int offClose, int offVolume, IDataArrayEx dstData, int offset, int dataLength, bool showIncomplete, int shortPeriod, int longPeriod)
        {
            int i;
            IDataArrayEx data;
            if (source == null)
            {
                for (i = 0; i < dataLength; i++)
                {
                    dstData[offset, i] = 1e108;
                }
                return;
            }
            else
            {
                if (source.HasData)
                {
                    // A two-row scratch array of dataLength points holds the
                    // accumulation/distribution line in row 0 and its long average in row 1.
                    data = FinancialChartData.CreateDataArray(dstData.Data, 2, dataLength);
                    AccumulationDistribution.ComputeAccumulationDistribution(source, offHigh, offLow, offClose, offVolume, data, 0, dataLength, showIncomplete);
                    // The short average goes straight into the output row, so the loop below can
                    // subtract the long average in place.
                    ExponentialMovingAverage.CalculateSimple(data, 0, dstData, offset, dataLength, showIncomplete, shortPeriod);
                    ExponentialMovingAverage.CalculateSimple(data, 0, data, 1, dataLength, showIncomplete, longPeriod);
                    for (i = 0; i < dataLength; i++)
                    {
                        // If either average is missing at a point, the output at that point is the
                        // marker.
                        if (dstData[offset, i] == 1e108 || data[1, i] == 1e108)
                        {
                            dstData[offset, i] = 1e108;
                        }
                        else
                        {
                            dstData[offset, i] = dstData[offset, i] - data[1, i];
                        }
                    }
                    // The scratch array is cleared once the output row is complete.
                    data.Clear();
                    data = null;
                    return;
                }
                else
                {
                    for (i = 0; i < dataLength; i++)
                    {
                        dstData[offset, i] = 1e108;
                    }
                    return;
                }
            }
		}
	}
}
