/*
 * Computes volume-based and high/low financial studies over chart data arrays. Missing points are
 * marked with the 1e108 sentinel, which every calculation skips on input and writes on output.
 * CloseVolumeStudy turns the volume hook into CalculateSeries, adding the bound close series
 * index, so its subclasses read close and volume from one array. The static Compute methods hold
 * the arithmetic and can be called without an instance. Property setters call Invalidate(true)
 * only when the value changes, and SerializeCore saves or loads the periods and start value by
 * key, with defaults.
 */
using System;
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Financial.Internal;

namespace DravoTec.WinForms.Financial
{
	/// <summary>
	/// The VolumeOscillator study derives from the VolumeStudy class and 
	/// indicates the Volume Oscillator.
	/// </summary>
	[Study("volumeoscillator", AnalyticalStudy.VolumeOscillator, GoodSourceDataFlags.Volume)]
	public class VolumeOscillator: VolumeStudy
	{
		/// <summary>
		/// Inputs are compared to this with ==, so a point holding exactly this value counts as
		/// missing. Any output that cannot be computed is written as it.
		/// </summary>
		private const double BadValue = 1e108;
		internal const int DefaultShortPeriod=5;
		internal const int DefaultLongPeriod=10;
		/// <summary>
		/// These fields are passed by ref to store.Serialize, so loading writes them directly and
		/// skips the setters and their Invalidate call.
		/// </summary>
		private int m_shortperiod = DefaultShortPeriod;
		private int m_longperiod = DefaultLongPeriod;

		/// <summary>
		/// Default constructor
		/// </summary>
		public VolumeOscillator()
		{
		}

		/// <summary>
		/// Specific constructor, used internally.
		/// </summary>
		/// <param name="shortperiod">Shorter period.</param>
		/// <param name="longperiod">Longer period.</param>
		public VolumeOscillator(int shortperiod, int longperiod)
		{
			m_shortperiod = shortperiod;
			m_longperiod = longperiod;
		}

		internal override void SerializeCore(bool saving, IPersistBase store)
		{
			base.SerializeCore(saving, store);
			// The key strings connect saved and loaded values, so renaming one changes which
			// stored value is read back.
			store.Serialize("ShortPeriod", ref m_shortperiod, DefaultShortPeriod);
			store.Serialize("LongPeriod", ref m_longperiod, DefaultLongPeriod);
		}
		
		internal override void CalculateVolume(IDataArrayEx source, int volume_series, IDataArrayEx dest, int dest_series, int count, bool show_incomplete)
		{
			// The volume series index is passed as the source series, so both moving averages run
			// on raw volume.
			ComputeOscillator(source, volume_series, dest, dest_series, count, show_incomplete, this.ShortPeriod, this.LongPeriod);
		}
		
		/// <summary>
		/// Gets/sets the parameter defining how much periods are used to calculate the short term MA.
		/// </summary>
		[System.ComponentModel.DefaultValue(DefaultShortPeriod)]
		public int ShortPeriod
		{
			get
			{
				return m_shortperiod;
			}
			set
			{
				// Assigning the current value again does nothing, which avoids a needless
				// Invalidate(true).
				if (m_shortperiod != value)
				{
					m_shortperiod = value;
					Invalidate(true);
				}
			}
		}

		/// <summary>
		/// Gets/sets the parameter defining how much periods are used to calculate the long term MA.
		/// </summary>
		[System.ComponentModel.DefaultValue(DefaultLongPeriod)]
		public int LongPeriod
		{
			get
			{
				return m_longperiod;
			}
			set
			{
				if (m_longperiod != value)
				{
					m_longperiod = value;
					Invalidate(true);
				}
			}
		}

		/// <summary>
		/// Result is the short simple moving average minus the long one, point by point. Example:
		/// with periods 5 and 10, a short average of 1200 and a long average of 1000 give 200.
		/// </summary>
		internal static void ComputeOscillator(IDataArrayEx source, int source_series, IDataArrayEx dest, int dest_series, int count, bool show_incomplete, int shortp, int longp)
		{
			int i;
			// With no source data, all count points are set missing so dest keeps no stale values.
			if (source == null || !source.HasData)
			{
				for (i = 0; i < count; i++)
					dest[dest_series, i] = BadValue;
				return;
			}
			// Scratch array with one series of count points for the short average. It is cleared
			// at the end of the method.
			IDataArrayEx short_average = FinancialChartData.CreateDataArray(dest.Data, 1, count);
			SimpleMovingAverage.CalculateSimple(source, source_series, short_average, 0, count, show_incomplete, shortp);
			// The long average is written straight into dest. The loop below reads it back and
			// replaces it with the difference, so this call must come before the loop.
			SimpleMovingAverage.CalculateSimple(source, source_series, dest, dest_series, count, show_incomplete, longp);
			for (i = 0; i < count; i++)
			{
				// Source is checked too, so a point whose raw volume is missing stays missing even
				// where both averages have values.
				if (source[source_series, i] == BadValue || short_average[0, i] == BadValue || dest[dest_series, i] == BadValue)
				{
					dest[dest_series, i] = BadValue;
					continue;
				}
				else
				{
					dest[dest_series, i] = short_average[0, i] - dest[dest_series, i];
				}
			}
			short_average.Clear();
		}
	}
	
	/// <summary>
	/// The CloseVolumeStudy class is an abstract base class that makes sure that Close and Volume series
	/// are always present and serves as a base for the OnBalanceVolume and PriceAndVolumeTrend studies
	/// </summary>
	public abstract class CloseVolumeStudy: VolumeStudy
	{
		internal abstract void CalculateSeries(IDataArrayEx price, int price_series, int volume_series, IDataArrayEx dest, int dest_series, int count, bool show_incomplete);

		internal override bool IsDataBound()
		{
			// Close and volume must both be bound, on top of the base class check.
			return owner.ParentChart.DataBindingSettings.HasCloseSeriesData && owner.ParentChart.DataBindingSettings.HasVolumeSeriesData && base.IsDataBound();
		}
		
		internal override void CalculateVolume(IDataArrayEx source, int volume_series, IDataArrayEx dest, int dest_series, int count, bool show_incomplete)
		{
			// The close series index comes from the chart's binding settings. Close and volume are
			// both read from the one source array.
			CalculateSeries(source, owner.ParentChart.DataBindingSettings.CloseSeries, volume_series, dest, dest_series, count, show_incomplete);
		}
	}

	/// <summary>
	/// The PriceAndVolumeTrend class derives from the CloseVolumeStudy class and 
	/// indicates the Price and Volume Trend.
	/// </summary>
	[Study("pricevoltrend", AnalyticalStudy.PriceAndVolumeTrend, GoodSourceDataFlags.Volume)]
	public class PriceAndVolumeTrend: CloseVolumeStudy
	{
		private const double BadValue = 1e108;

		internal override void CalculateSeries(IDataArrayEx price, int price_series, int volume_series, IDataArrayEx dest, int dest_series, int count, bool show_incomplete)
		{
			ComputePriceAndVolumeTrend(price, price_series, volume_series, dest, dest_series, count, show_incomplete);
		}

		/// <summary>
		/// Default constructor
		/// </summary>
		public PriceAndVolumeTrend()
		{
		}

		/// <summary>
		/// Running total of the fractional change in close times that point's volume. Example:
		/// closes 10, 11, 9.9 with volumes 500 at 11 and 200 at 9.9 give missing, then 0.1*500=50,
		/// then -0.1*200+50=30.
		/// </summary>
		internal static void ComputePriceAndVolumeTrend(IDataArrayEx price, int price_series, int volume_series, IDataArrayEx dest, int dest_series, int count, bool show_incomplete)
		{
			int i;
			if (price == null || !price.HasData)
			{
				for (i = 0; i < count; i++)
					dest[dest_series, i] = BadValue;
				return;
			}
			double price_0 = BadValue;
			double last_value = BadValue;
			for (i = 0; i < count; i++)
			{
				// Volume is read from the price array at volume_series. It is the same array, with
				// a different series index.
				if (price[price_series, i] == BadValue || price[volume_series, i] == BadValue)
				{
					dest[dest_series, i] = BadValue;
					continue;
				}
				// last_value still holding the sentinel means no valid point has been seen yet.
				// That first point only sets the reference close and starts the total at 0.
				if (last_value == BadValue)
				{
					dest[dest_series, i] = BadValue;
					price_0 = price[price_series, i];
					last_value = 0.0;
					continue;
				}
				// A zero previous close would divide by zero, so the point is marked missing
				// instead.
				if (price_0 == 0.0)
				{
					dest[dest_series, i] = BadValue;
					continue;
				}
				dest[dest_series, i] = (price[price_series, i] - price_0) / price_0 * price[volume_series, i] + last_value;
				// The reference close and the running total advance only after a computed point.
				price_0 = price[price_series, i];
				last_value = dest[dest_series, i];
			}
		}
	}

	/// <summary>
	/// The OnBalanceVolume class derives from the CloseVolumeStudy class and 
	/// indicates the On Balance Volume indicator.
	/// </summary>
	[Study("onbalancevolume", AnalyticalStudy.OnBalanceVolume, GoodSourceDataFlags.Volume)]
	public class OnBalanceVolume: CloseVolumeStudy
	{
		private const double BadValue = 1e108;

		internal override void CalculateSeries(IDataArrayEx price, int price_series, int volume_series, IDataArrayEx dest, int dest_series, int count, bool show_incomplete)
		{
			ComputeOnBalanceVolume(price, price_series, volume_series, dest, dest_series, count, show_incomplete);
		}
		
		/// <summary>
		/// Default constructor
		/// </summary>
		public OnBalanceVolume()
		{
		}

		protected override void CustomizeStudyYAxis(AxisY axis)
		{
			// The base customization runs first, so the ScaleUnit set next is the value that
			// stays.
			base.CustomizeStudyYAxis (axis);
			axis.ScaleUnit = 1000;
		}
		
		/// <summary>
		/// Running total that adds the volume when close rises, subtracts it when close falls, and
		/// carries it unchanged when close is equal. Example: closes 10, 11, 11, 10.5 with volumes
		/// 100, 300, 200, 400 give missing, 300, 300, -100.
		/// </summary>
		internal static void ComputeOnBalanceVolume(IDataArrayEx price, int price_series, int volume_series, IDataArrayEx dest, int dest_series, int count, bool show_incomplete)
		{
			int i;
			if (price == null || !price.HasData)
			{
				for (i = 0; i < count; i++)
					dest[dest_series, i] = BadValue;
				return;
			}
			double price_0 = BadValue;
			double last_value = BadValue;
			for (i = 0; i < count; i++)
			{
				if (price[price_series, i] == BadValue || price[volume_series, i] == BadValue)
				{
					dest[dest_series, i] = BadValue;
					continue;
				}
				if (last_value == BadValue)
				{
					dest[dest_series, i] = BadValue;
					price_0 = price[price_series, i];
					last_value = 0.0;
					continue;
				}
				// Starts from the previous total, so an unchanged close repeats it.
				dest[dest_series, i] = last_value;
				if (price[price_series, i] > price_0)
					dest[dest_series, i] = dest[dest_series, i] + price[volume_series, i];
				else if (price[price_series, i] < price_0)
					dest[dest_series, i] = dest[dest_series, i] - price[volume_series, i];
				// A total that lands exactly on the sentinel is treated as missing, and the
				// references are not advanced.
				if (dest[dest_series, i] == BadValue)
					continue;
				last_value = dest[dest_series, i];
				price_0 = price[price_series, i];
			}
		}
	}
	
	/// <summary>
	/// The NegativeVolumeIndex class derives from the CloseVolumeStudy class and 
	/// indicates the Negative Volume Index.
	/// </summary>
	[Study("negativevolumeindex", AnalyticalStudy.NegativeVolumeIndex, GoodSourceDataFlags.Volume)]
	public class NegativeVolumeIndex: CloseVolumeStudy
	{
		private const double BadValue = 1e108;
		internal const int DefaultPeriods=10;
		internal const double DefaultStartValue=1000;
		/// <summary>
		/// These fields are internal so PositiveVolumeIndex can pass them to its own calculation.
		/// </summary>
		internal int periods=DefaultPeriods;
		internal double startValue=DefaultStartValue;
		
		/// <summary>
		/// Default constructor
		/// </summary>
		public NegativeVolumeIndex()
		{
		}

		/// <summary>
		/// Specific constructor, used internally.
		/// </summary>
		/// <param name="startvalue">The start value of the index.</param>
		/// <param name="periods">Periods for the moving average.</param>
		public NegativeVolumeIndex(double startvalue, int periods)
		{
			this.startValue = startvalue;
			this.periods = periods;
		}

		internal override void SerializeCore(bool saving, IPersistBase store)
		{
			base.SerializeCore(saving, store);
			store.Serialize("StartValue", ref startValue, DefaultStartValue);
			store.Serialize("Periods", ref periods, DefaultPeriods);
		}

		internal override StudySeriesCollection CreateSeriesCollection()
		{
			// Series 0 is the index line and series 1 its moving average. CalculateSeries looks
			// them up by these positions.
			StudySeries[] series = CreateSeries(2);
			series[0].Attributes.Line.Style = DashStyle.Solid;
			series[1].Attributes.Line.Style = DashStyle.DashDotDot;
			return new StudySeriesCollection(series);
		}

		internal override void SetDefaultText()
		{
			// Text is filled only when none is set, so user text is kept. The resource key is the
			// study link, the legend key and the series position.
			if (Series[0].Text == null)
				Series[0].InternalText = Resources.GetString(StudyNameLink+Study.StudyLegendRes+"0");
			if (Series[1].Text == null)
				Series[1].InternalText = Resources.GetString(StudyNameLink+Study.StudyLegendRes+"1");
		}
		
		internal override void CalculateSeries(IDataArrayEx price, int price_series, int volume_series, IDataArrayEx dest, int dest_series, int count, bool show_incomplete)
		{
			// Converts the study's own series into the owner's data series indices that the
			// computation writes to.
			int negative_series = owner.IndexOfSeries(Series.GetSeries(0));
			int moving_average_series = owner.IndexOfSeries(Series.GetSeries(1));
			ComputeVolumeIndexDefault(price, price_series, volume_series, dest, negative_series, moving_average_series, count, show_incomplete, startValue, periods);
		}

		/// <summary>
		/// Gets/sets the start value of the index.
		/// </summary>
		[System.ComponentModel.DefaultValue(DefaultStartValue)]
		public double StartValue
		{
			get
			{
				return startValue;
			}
			set
			{
				if (startValue != value)
				{
					startValue = value;
					Invalidate(true);
				}
			}
		}

		/// <summary>
		/// Gets/sets the amount of periods for the moving average.
		/// </summary>
		[System.ComponentModel.DefaultValue(DefaultPeriods)]
		public int Periods
		{
			get
			{
				return periods;
			}
			set
			{
				if (periods != value)
				{
					periods = value;
					Invalidate(true);
				}
			}
		}
		
		/// <summary>
		/// The index starts at start_value on the first valid point. After that it changes only
		/// when volume falls (negative) or rises (positive) against the previous valid volume, by
		/// the fractional change in close. Example: start 1000, close 20 to 21 with volume falling
		/// gives 1000+0.05*1000=1050 in negative mode, or stays 1000 in positive mode.
		/// </summary>
		internal static void ComputeVolumeIndex(IDataArrayEx price, int price_series, int volume_series, IDataArrayEx dest, int dest_series, int ma_series, int count, bool show_incomplete, double start_value, int ma_period, bool negative)
		{
			int i;
			// A zero period fills both the index and average series with the sentinel, and nothing
			// is computed.
			if (ma_period == 0)
			{
				for (i = 0; i < count; i++)
				{
					dest[ma_series, i] = BadValue;
					dest[dest_series, i] = BadValue;
				}
				return;
			}
			double value = BadValue;
			double price_0 = BadValue;
			double volume_0 = BadValue;
			for (i = 0; i < count; i++)
			{
				// Missing inputs leave the previous references untouched, so the next valid point
				// is compared with the last valid one.
				if (price[volume_series, i] == BadValue || price[price_series, i] == BadValue)
				{
					dest[dest_series, i] = BadValue;
					continue;
				}
				if (value == BadValue)
					dest[dest_series, i] = start_value;
				else
				{
					bool changed;
					if (negative)
						changed = price[volume_series, i] < volume_0;
					else
						changed = price[volume_series, i] > volume_0;
					if (!changed)
						dest[dest_series, i] = value;
					else if (price_0 == 0.0)
					{
						// Skipping here also skips the reference updates below, so value, price_0
						// and volume_0 keep their earlier values.
						dest[dest_series, i] = BadValue;
						continue;
					}
					else
						dest[dest_series, i] = value + (price[price_series, i] - price_0) / price_0 * value;
				}
				value = dest[dest_series, i];
				price_0 = price[price_series, i];
				volume_0 = price[volume_series, i];
			}
			// The moving average reads the finished index series and writes the average series of
			// the same array.
			SimpleMovingAverage.CalculateSimple(dest, dest_series, dest, ma_series, count, show_incomplete, ma_period);
		}

		internal static void ComputeVolumeIndexDefault(IDataArrayEx price, int price_series, int volume_series, IDataArrayEx dest, int dest_series, int neg_ma_series, int count, bool show_incomplete, double start_value, int ma_period)
		{
			// Passes negative=true, so the index moves only on falling-volume points.
			ComputeVolumeIndex(price, price_series, volume_series, dest, dest_series, neg_ma_series, count, show_incomplete, start_value, ma_period, true);
		}
		
		/// <summary>
		/// Values for the SubIndicator indexer.
		/// </summary>
		public enum SubIndicator
		{
            /// <summary>
            /// Volume Index - Negative Volume Index, Positive Volume Index
            /// </summary>
            VolumeIndex,
            /// <summary>
            /// The moving average.
            /// </summary>
            MovingAverage
		}
	}

	/// <summary>
	/// The PositiveVolumeIndex class derives from the NegativeVolumeIndex class and 
	/// indicates the Positive Volume Index.
	/// </summary>
	[Study("positivevolumeindex", AnalyticalStudy.PositiveVolumeIndex, GoodSourceDataFlags.Volume)]
	public class PositiveVolumeIndex: NegativeVolumeIndex
	{
		internal override void SetDefaultText()
		{
			if (this.Series[0].Text == null)
				this.Series[0].InternalText = Resources.GetString(StudyNameLink + Study.StudyLegendRes + "0");
			if (this.Series[1].Text == null)
				this.Series[1].InternalText = Resources.GetString(StudyNameLink + Study.StudyLegendRes + "1");
		}

		internal override void CalculateSeries(IDataArrayEx price, int price_series, int volume_series, IDataArrayEx dest, int dest_series, int count, bool show_incomplete)
		{
			int positive_series = owner.IndexOfSeries(Series.GetSeries(0));
			int moving_average_series = owner.IndexOfSeries(Series.GetSeries(1));
			// The unqualified call binds to this class's static ComputeVolumeIndexDefault, which
			// hides the base one. The positive index therefore moves only on rising-volume points.
			ComputeVolumeIndexDefault(price, price_series, volume_series, dest, positive_series, moving_average_series, count, show_incomplete, startValue, periods);
		}
		
		/// <summary>
		/// Default constructor
		/// </summary>
		public PositiveVolumeIndex()
		{
		}
		
		/// <summary>
		/// Specific constructor, used internally.
		/// </summary>
		/// <param name="startvalue">The start value of the index.</param>
		/// <param name="periods">Periods for the moving average.</param>
		public PositiveVolumeIndex(double startvalue, int periods): base(startvalue, periods)
		{
		}

		internal static void ComputeVolumeIndexDefault(IDataArrayEx price, int price_series, int volume_series, IDataArrayEx dest, int dest_series, int pos_ma_series, int count, bool show_incomplete, double start_value, int ma_period)
		{
			// Same calculation as the negative index, with negative=false.
			NegativeVolumeIndex.ComputeVolumeIndex(price, price_series, volume_series, dest, dest_series, pos_ma_series, count, show_incomplete, start_value, ma_period, false);
		}
	}
	
	/// <summary>
	/// The HighLowStudy class is an abstract base class that makes sure that High and Low series are always present 
	/// and serves as a base for high low studies.
	/// </summary>
	public abstract class HighLowStudy: NonFreeTechStudy
	{
		internal abstract void CalculateSeries(IDataArrayEx source, int high_series, int low_series, IDataArrayEx dest, int dest_series, int count, bool show_incomplete);

		internal override bool IsDataBound()
		{
			// Only high and low bindings are checked here. Unlike CloseVolumeStudy, no base check
			// is added.
			return owner.ParentChart.DataBindingSettings.HasHighSeriesData && owner.ParentChart.DataBindingSettings.HasLowSeriesData;
		}
		
		/// <summary>
		/// Returns false without work when unbound or when no recalculation is flagged. Otherwise
		/// it writes results into the chart data's Y array and returns true.
		/// </summary>
		internal override bool RecalculateIfNeeded()
		{
			if (!IsDataBound() || !NeedRecalc)
				return false;
			FinancialChartData data = owner.ParentChart.ChartData;
			IChartDataSource source = data;
			int dest_series = owner.IndexOfSeries(Series.GetSeries(0));
			// The source is the primary data and dest is the Y array of the same chart data. The
			// high and low indices come from the bindings, and count is the item count.
			CalculateSeries((IDataArrayEx)source.PrimaryData(), owner.ParentChart.DataBindingSettings.HighSeries, owner.ParentChart.DataBindingSettings.LowSeries, (IDataArrayEx)data.GetData().Y, dest_series, source.ItemCount(), ShowIncompleteResult);
			return true;
		}
	}
}
