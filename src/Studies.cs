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
		public enum SubIndicator
		{
			StochasticsK,

			StochasticsD
		}

		internal const int DefaultDPeriods = 10;
		internal const int DefaultKPeriods = 10;
		int kp = DefaultKPeriods;
        int dp = DefaultDPeriods;

		public Stochastics()
		{
		}

		public Stochastics(int Dperiods, int Kperiods)
		{
			kp = Kperiods;
            dp = Dperiods;
		}

	    internal override void SerializeCore(bool loading, IPersistBase persist)
		{
			base.SerializeCore(loading, persist);
            persist.Serialize("DPeriods", ref dp, DefaultDPeriods);
            persist.Serialize("KPeriods", ref kp, DefaultKPeriods);
		}

        internal override StudySeriesCollection CreateSeriesCollection()
		{
			StudySeries [] series = CreateSeries(2);
			series [0].Attributes.Line.Style = DashStyle.Solid;
			series [1].Attributes.Line.Style = DashStyle.DashDotDot;
			return new StudySeriesCollection(series);
		}

		internal override void SetDefaultText()
		{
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
				return kp;
			}
			set
			{
				if (kp == value)
					return;
				kp = value;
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
				return dp;
			}
			set
			{
				if (dp == value)
					return;
				dp = value;
				Invalidate(true);
			}
		}

		internal override void CalculateClose(IDataArrayEx high, int a_iOffHigh, int a_iOffLow, int a_iOffClose, IDataArrayEx dstData, int a_iOffLS, int dataLength, bool segs)
		{
            int outIndex = owner.IndexOfSeries(Series.GetSeries(0)),
                dIndex = owner.IndexOfSeries(Series.GetSeries(1));
            Stochastics.ComputeStochastics(high, a_iOffHigh, a_iOffLow, a_iOffClose, dstData, outIndex, dIndex, dataLength, segs, KPeriods, DPeriods);
		}

		internal static void ComputeStochastics(IDataArrayEx source, int offHigh, int offLow, int offClose, IDataArrayEx dstData, int kIndex, int dIndex, int dataLength, bool segs, int kPeriods, int dPeriods)
        {
            int i;
            double low, high;
            if (source == null || !source.HasData)
            {
                for (i = 0; i < dataLength; i++)
                    dstData[kIndex, i] = 1e108;
                return;
            }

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
                for (int j = 0; j <= i; j++)
                {
                    if (source[offLow, i - j] != 1e108 && source[offHigh, i - j] != 1e108)
                    {
                        low = Math.Min(low, source[offLow, i - j]);
                        high = Math.Max(high, source[offHigh, i - j]);
                    }
                }
                if (high == low || !segs)
                    dstData[kIndex, i] = 1e108;
                else
                    dstData[kIndex, i] = (source[offClose, i] - low) / (high - low) * 100;
            }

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
            SimpleMovingAverage.CalculateSimple(dstData, kIndex, dstData, dIndex, dataLength, segs, dPeriods);
		}

    }

    /// <summary>
    /// Base class for <i>high-low-close</i> indicators.
    /// When inherited from <see cref="HighLowCloseVolumeStudy">HighLowCloseVolumeStudy</see> 
    /// class, a volume series is required.
    /// </summary>
    public abstract class HighLowCloseVolumeStudy : HighLowCloseStudy
    {
        internal override bool IsDataBound()
        {
            if (!owner.ParentChart.DataBindingSettings.HasVolumeSeriesData)
                return false;
            if (!base.IsDataBound())
                return false;
            return true;
        }
        internal abstract void CalculateVolumeStudy(IDataArrayEx source, int offHigh, int offLow, int offClose, int offVolume, IDataArrayEx dstData, int offset, int dataLength, bool segs);

        internal override void CalculateClose(IDataArrayEx source, int offHigh, int offLow, int offClose, IDataArrayEx dstData, int offset, int dataLength, bool segs)
        {
            CalculateVolumeStudy(source, offHigh, offLow, offClose, owner.ParentChart.DataBindingSettings.VolumeSeries, dstData, offset, dataLength, segs);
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

        internal override void CalculateVolumeStudy(IDataArrayEx source, int offHigh, int offLow, int offClose, int offVolume, IDataArrayEx dstData, int offset, int dataLength, bool segs)
        {
            ComputeAccumulationDistribution(source, offHigh, offLow, offClose, offVolume, dstData, offset, dataLength, segs);
        }

        internal static void ComputeAccumulationDistribution(IDataArrayEx high, int a_iOffHigh, int a_iOffLow, int a_iOffClose, int a_iOffVolume, IDataArrayEx a_data, int a_iOffLS, int dataLength, bool segs)
        {
            int i;
            if (high == null)
            {
                for (i = 0; i < dataLength; i++)
                    a_data [a_iOffLS, i] = 1e108;
            }
            else
            {
                if (high.HasData)
                {
                    double adPrec = 0;
                    a_data [a_iOffLS, 0] = 0;
                    for (i = 0; i < dataLength; i++)
                    {
                        if (adPrec != 1e108)
                            a_data [a_iOffLS, i] = adPrec;
                        if (high [a_iOffHigh, i] == 1e108 || high [a_iOffLow, i] == 1e108 || high [a_iOffClose, i] == 1e108 || high [a_iOffVolume, i] == 1e108)
                            a_data [a_iOffLS, i] = 1e108;
                        else
                        {
                            if (high [a_iOffHigh, i] != high [a_iOffLow, i])
                                adPrec = a_data [a_iOffLS, i] = a_data [a_iOffLS, i] + ((high [a_iOffClose, i] - high [a_iOffLow, i]) -
                                    (high [a_iOffHigh, i] - high [a_iOffClose, i])) / (high [a_iOffHigh, i] - high [a_iOffLow, i]) * high [a_iOffVolume, i];
                        }
                    }
                }
                else
                {
                    int len = dataLength;
                    for (i = 0; i < len; i++)
                        a_data [a_iOffLS, i] = 1e108;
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
		internal const int DefaultShortPeriod = 3;
        internal const int DefaultLongPeriod = 10;
		int shortp = DefaultShortPeriod;
		int longp = DefaultLongPeriod;

        
		public ChaikinOscillator()
		{
		}

		public ChaikinOscillator (int shortperiod, int longperiod)
        {
            shortp = shortperiod;
            longp = longperiod;
        }
	
		internal override void SerializeCore(bool loading, IPersistBase persist)
		{
			base.SerializeCore(loading, persist);
			persist.Serialize("ShortPeriod", ref shortp, DefaultShortPeriod);
            persist.Serialize("LongPeriod", ref longp, DefaultLongPeriod);
		}

		internal override void CalculateVolumeStudy(IDataArrayEx source, int offHigh, int offLow, int offClose, int offVolume, IDataArrayEx dstData, int offset, int dataLength, bool segs)
		{
			ComputeChaikinOscillator(source, offHigh, offLow, offClose, offVolume, dstData, offset, dataLength, segs, shortp, longp);
		}			

		/// <include file='include/intro.xml' path='doc/intro/ChaikinOscillator/ShortPeriod/*'/>
		/// <include file='include/Studies.xml' path='doc/defaultvalue/*'/>
		[DefaultValue(DefaultShortPeriod)]
		public int ShortPeriod
		{
			get 
			{
				return shortp;
			}
			set
			{
				if (shortp == value)
					return;
				shortp = value;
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
				return longp;
			}
			set
			{
				if (longp == value)
					return;
				longp = value;
				Invalidate(true);
			}
		}

		internal static void ComputeChaikinOscillator(IDataArrayEx source, int offHigh, int offLow, int offClose, int offVolume, IDataArrayEx dstData, int offset, int dataLength, bool segs, int shortPeriod, int longPeriod)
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
                    data = FinancialChartData.CreateDataArray(dstData.Data, 2, dataLength);
                    AccumulationDistribution.ComputeAccumulationDistribution(source, offHigh, offLow, offClose, offVolume, data, 0, dataLength, segs);
                    ExponentialMovingAverage.CalculateSimple(data, 0, dstData, offset, dataLength, segs, shortPeriod);
                    ExponentialMovingAverage.CalculateSimple(data, 0, data, 1, dataLength, segs, longPeriod);
                    for (i = 0; i < dataLength; i++)
                    {
                        if (dstData[offset, i] == 1e108 || data[1, i] == 1e108)
                        {
                            dstData[offset, i] = 1e108;
                        }
                        else
                        {
                            dstData[offset, i] = dstData[offset, i] - data[1, i];
                        }
                    }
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
