/*
 * Computes three high/low/close chart studies: average true range, Williams %R and commodity
 * channel index, each writing one value per bar into a study series. Each CalculateClose override
 * passes the shared Periods setting to a static routine, which fills every point with the
 * HiddenValue sentinel when there is no primary data. ATR and CCI build a temporary data array,
 * run SimpleMovingAverage.CalculateSimple over it and clear it afterwards, while Williams %R scans
 * high/low windows directly. Bars holding HiddenValue are skipped, and the full-window lookbacks
 * stretch past them to count only valid bars.
 */
namespace DravoTec.WinForms.Financial
{
	using System;
	using System.ComponentModel;

	using DravoTec.WinForms.Internal;
	using DravoTec.WinForms.Financial.Internal;

	/// <summary>
	/// The attribute ties the class to the "atr" key and AnalyticalStudy.AverageTrueRange, with
	/// high, low and close flagged as needed source data.
	/// </summary>
	[Study( "atr", AnalyticalStudy.AverageTrueRange, GoodSourceDataFlags.High | GoodSourceDataFlags.Low | GoodSourceDataFlags.Close )]
	public class AverageTrueRange : HighLowCloseStudy
	{
		const int DefaultPeriods = 14;
		/// <summary>
		/// Sentinel for a missing point; inputs are tested against it with exact equality, and
		/// outputs use it for points that cannot be shown.
		/// </summary>
		internal const double HiddenValue = 1e108;
		int _periodsField = DefaultPeriods;

		public AverageTrueRange() : base()
		{
		}

		public AverageTrueRange( int periods ) : base()
		{
			_periodsField = periods;
		}

		internal override void SerializeCore( bool bSaving, IPersistBase persist )
		{
			base.SerializeCore( bSaving, persist );
			// Stored under the "Periods" key, with DefaultPeriods passed as the default value.
			persist.Serialize( "Periods", ref _periodsField, DefaultPeriods );
		}

		internal override void CalculateClose( IDataArrayEx primaryInfo, int high, int low, int close, IDataArrayEx studyInfo, int studySeries, int pointsToCalc, bool bShowIncomplete )
		{
			AverageTrueRange.CalculateAtr( primaryInfo, high, low, close, studyInfo, studySeries, pointsToCalc, bShowIncomplete, this.Periods );
		}

		[DefaultValue( DefaultPeriods )]
		public int Periods
		{
			get
			{
				return _periodsField;
			}

			set
			{
				// Equal values return early, so Invalidate(true) runs only on a real change.
				if( _periodsField == value )
					return;
				_periodsField = value;
				Invalidate( true );
			}
		}

		internal static void CalculateAtr( IDataArrayEx primaryInfo, int high, int low, int close, IDataArrayEx studyInfo, int studySeries, int pointsToCalc, bool bShowIncomplete, int periods )
		{
			int i;
			if( primaryInfo == null || !primaryInfo.HasData ) {
				for( i = 0; i < pointsToCalc; i++ )
					studyInfo[ studySeries, i ] = HiddenValue;
				return;
			}

			// Stays HiddenValue until the first complete bar, so that bar's true range is just its
			// high minus low.
			double dPrevClose = HiddenValue;
			IDataArrayEx trueRange = FinancialChartData.CreateDataArray( studyInfo.Data, 1, pointsToCalc );
			for( i = 0; i < pointsToCalc; i++ ) {
				// A bar with any hidden price gets a hidden true range and leaves dPrevClose
				// untouched, so the next valid bar compares against the last valid close.
				if( primaryInfo[ high, i ] == HiddenValue || primaryInfo[ low, i ] == HiddenValue || primaryInfo[ close, i ] == HiddenValue ) {
					trueRange[ 0, i ] = HiddenValue;
					continue;
				}
				trueRange[ 0, i ] = Math.Abs( primaryInfo[ high, i ] - primaryInfo[ low, i ] );
				if( dPrevClose != HiddenValue ) {
					// True range is the largest of the bar's range and its gaps from the previous
					// close; previous close 10, high 12, low 11 gives max(1, 2, 1) = 2.
					trueRange[ 0, i ] = Math.Max( trueRange[ 0, i ], Math.Abs( dPrevClose - primaryInfo[ high, i ] ) );
					trueRange[ 0, i ] = Math.Max( trueRange[ 0, i ], Math.Abs( dPrevClose - primaryInfo[ low, i ] ) );
				}
				dPrevClose = primaryInfo[ close, i ];
			}
			// ATR is the simple moving average of true range over periods bars, with
			// bShowIncomplete passed through for the leading points.
			SimpleMovingAverage.CalculateSimple( trueRange, 0, studyInfo, studySeries, pointsToCalc, bShowIncomplete, periods );
			trueRange.Clear();
			trueRange = null;
		}
	}

	/// <summary>
	/// Derives from AverageTrueRange for its Periods property and serialization, replacing the
	/// calculation and the axis range.
	/// </summary>
	[Study( "williamsr", AnalyticalStudy.WilliamsR, GoodSourceDataFlags.High | GoodSourceDataFlags.Low | GoodSourceDataFlags.Close )]
	public class WilliamsR : AverageTrueRange
	{

		public WilliamsR() : base()
		{
		}

		public WilliamsR( int periods ) : base( periods )
		{
		}

		protected override void CustomizeStudyYAxis( AxisY axis )
		{
			base.CustomizeStudyYAxis( axis );
			// Matches the -100 to 0 range that the formula below produces.
			axis.Min = -100;
			axis.Max = 0;
		}

		internal override void CalculateClose( IDataArrayEx primaryInfo, int high, int low, int close, IDataArrayEx studyInfo, int studySeries, int pointsToCalc, bool bShowIncomplete )
		{
			WilliamsR.CalculateWilliamsR( primaryInfo, high, low, close, studyInfo, studySeries, pointsToCalc, bShowIncomplete, this.Periods );
		}

		internal static void CalculateWilliamsR( IDataArrayEx primaryInfo, int high, int low, int close, IDataArrayEx studyInfo, int studySeries, int pointsToCalc, bool bShowIncomplete, int periods )
		{
			int i;
			if( primaryInfo == null || !primaryInfo.HasData ) {
				for( i = 0; i < pointsToCalc; i++ )
					studyInfo[ studySeries, i ] = HiddenValue;
				return;
			}

			double dHH; // highest high
			double dLL; // lowest low
			int Skipped = 0;

			// Warm-up: each hidden bar raises Skipped, which stretches this loop by one point so
			// it covers periods - 1 valid bars before the full-window loop.
			for( i = 0; i < periods - 1 + Skipped && i < pointsToCalc; i++ ) {
				if( primaryInfo[ low, i ] == HiddenValue || primaryInfo[ high, i ] == HiddenValue || primaryInfo[ close, i ] == HiddenValue ) {
					studyInfo[ studySeries, i ] = HiddenValue;
					++Skipped;
					continue;
				}
				dLL = primaryInfo[ low, i ];
				dHH = primaryInfo[ high, i ];
				// Partial window: the extremes come from every valid bar from the first point up
				// to i.
				for( int j = 0; j <= i; j++ ) {
					if( primaryInfo[ low, i - j ] == HiddenValue || primaryInfo[ high, i - j ] == HiddenValue )
						continue;
					dLL = Math.Min( dLL, primaryInfo[ low, i - j ] );
					dHH = Math.Max( dHH, primaryInfo[ high, i - j ] );
				}
				// A flat range would divide by zero, so it is hidden; with bShowIncomplete false
				// every warm-up point is hidden.
				if( dHH == dLL || !bShowIncomplete )
					studyInfo[ studySeries, i ] = HiddenValue;
				else
					studyInfo[ studySeries, i ] = ( dHH - primaryInfo[ close, i ] ) / ( dHH - dLL ) * -100;
			}

			for( ; i < pointsToCalc; i++ ) {
				if( primaryInfo[ low, i ] == HiddenValue || primaryInfo[ high, i ] == HiddenValue || primaryInfo[ close, i ] == HiddenValue ) {
					studyInfo[ studySeries, i ] = HiddenValue;
					continue;
				}
				dLL = primaryInfo[ low, i ];
				dHH = primaryInfo[ high, i ];
				int missingCount = 0;
				// Walks back from i until periods bars with valid high and low are seen; each
				// missing bar raises the bound by one.
				for( int j = 0; j < periods + missingCount; j++ ) {
					if( primaryInfo[ low, i - j ] == HiddenValue || primaryInfo[ high, i - j ] == HiddenValue ) {
						++missingCount;
						continue;
					}
					dLL = Math.Min( dLL, primaryInfo[ low, i - j ] );
					dHH = Math.Max( dHH, primaryInfo[ high, i - j ] );
				}
				// Values run from -100 at the lowest low to 0 at the highest high; high 20, low
				// 10, close 15 gives (5 / 10) * -100 = -50.
				if( dHH == dLL )
					studyInfo[ studySeries, i ] = HiddenValue;
				else
					studyInfo[ studySeries, i ] = ( dHH - primaryInfo[ close, i ] ) / ( dHH - dLL ) * -100;
			}
		}
	}

	/// <summary>
	/// Derives from WilliamsR only through the shared Periods plumbing; calculation and axis are
	/// replaced.
	/// </summary>
	[Study( "cci", AnalyticalStudy.CommodityChannelIndex, GoodSourceDataFlags.High | GoodSourceDataFlags.Low | GoodSourceDataFlags.Close )]
	public class CommodityChannelIndex : WilliamsR
	{

		public CommodityChannelIndex() : base()
		{
		}

		public CommodityChannelIndex( int periods ) : base( periods )
		{
		}

		protected override void CustomizeStudyYAxis( AxisY axis )
		{
			base.CustomizeStudyYAxis( axis );
			// A fixed -200 to 200 axis, although the computed values are not bounded to it.
			axis.Min = -200;
			axis.Max = 200;
		}

		internal override void CalculateClose( IDataArrayEx primaryInfo, int high, int low, int close, IDataArrayEx studyInfo, int studySeries, int pointsToCalc, bool bShowIncomplete )
		{
			CommodityChannelIndex.CalculateCci( primaryInfo, high, low, close, studyInfo, studySeries, pointsToCalc, bShowIncomplete, this.Periods );
		}

		internal static void CalculateCci( IDataArrayEx primaryInfo, int high, int low, int close, IDataArrayEx studyInfo, int studySeries, int pointsToCalc, bool bShowIncomplete, int periods )
		{
			int i;
			if( primaryInfo == null || !primaryInfo.HasData ) {
				for( i = 0; i < pointsToCalc; i++ )
					studyInfo[ studySeries, i ] = HiddenValue;
				return;
			}

			double dSum = 0;
			int Skipped = 0;

			// series 0: typical price, series 1: its moving average
			IDataArrayEx typicalPrice = FinancialChartData.CreateDataArray( studyInfo.Data, 2, pointsToCalc );
			TypicalPrice.CalculateTypicalPrice( primaryInfo, high, low, close, typicalPrice, 0, pointsToCalc );
			// Series 1 holds the moving average of the typical price, aligned point by point with
			// series 0.
			SimpleMovingAverage.CalculateSimple( typicalPrice, 0, typicalPrice, 1, pointsToCalc, bShowIncomplete, periods );

			// mean deviation
			for( i = 0; i < periods - 1 + Skipped && i < pointsToCalc; i++ ) {
				if( typicalPrice[ 0, i ] == HiddenValue ) {
					studyInfo[ studySeries, i ] = HiddenValue;
					++Skipped;
					continue;
				}
				dSum = 0;
				for( int j = 0; j <= i; j++ ) {
					if( typicalPrice[ 0, i - j ] == HiddenValue )
						continue;
					dSum += Math.Abs( typicalPrice[ 0, i - j ] - typicalPrice[ 1, i ] );
				}
				// Divides by the number of valid bars so far, i + 1 - Skipped, since Skipped
				// counts every hidden bar up to i.
				if( bShowIncomplete )
					studyInfo[ studySeries, i ] = dSum / ( i + 1 - Skipped );
				else
					studyInfo[ studySeries, i ] = HiddenValue;
			}

			for( ; i < pointsToCalc; i++ ) {
				if( typicalPrice[ 0, i ] == HiddenValue || typicalPrice[ 1, i ] == HiddenValue ) {
					studyInfo[ studySeries, i ] = HiddenValue;
					continue;
				}
				dSum = 0;
				int missingCount = 0;
				// Sums absolute deviations of the last periods valid typical prices from the
				// current average, stopping at the first point; studyInfo holds this mean
				// deviation as scratch until the final loop.
				for( int j = 0; j < periods + missingCount && j <= i; j++ ) {
					if( typicalPrice[ 0, i - j ] == HiddenValue ) {
						++missingCount;
						continue;
					}
					dSum += Math.Abs( typicalPrice[ 0, i - j ] - typicalPrice[ 1, i ] );
				}
				// Divides by periods even when the walk reached the first point with fewer valid
				// bars.
				studyInfo[ studySeries, i ] = dSum / periods;
			}

			// typical price minus its average
			for( i = 0; i < pointsToCalc; i++ ) {
				if( typicalPrice[ 1, i ] == HiddenValue || typicalPrice[ 0, i ] == HiddenValue )
					continue;
				typicalPrice[ 0, i ] = typicalPrice[ 0, i ] - typicalPrice[ 1, i ];
			}

			for( i = 0; i < pointsToCalc; i++ ) {
				if( typicalPrice[ 0, i ] == HiddenValue || studyInfo[ studySeries, i ] == HiddenValue ) {
					studyInfo[ studySeries, i ] = HiddenValue;
					continue;
				}
				// A zero mean deviation yields 0 instead of a division by zero.
				if( studyInfo[ studySeries, i ] == 0 ) {
					studyInfo[ studySeries, i ] = 0;
					continue;
				}
				// CCI is the deviation from the average over 0.015 times the mean deviation;
				// typical price 105, average 100 and mean deviation 10 give 5 / 0.15 ≈ 33.3.
				studyInfo[ studySeries, i ] = typicalPrice[ 0, i ] / ( studyInfo[ studySeries, i ] * 0.015 );
			}

			typicalPrice.Clear();
			typicalPrice = null;
		}
	}
}
