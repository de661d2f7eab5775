namespace DravoTec.WinForms.Financial
{
	using System;
	using System.ComponentModel;

	using DravoTec.WinForms.Internal;
	using DravoTec.WinForms.Financial.Internal;

	[Study( "atr", AnalyticalStudy.AverageTrueRange, GoodSourceDataFlags.High | GoodSourceDataFlags.Low | GoodSourceDataFlags.Close )]
	public class AverageTrueRange : HighLowCloseStudy
	{
		const int NDEF_periodsPeriods = 14;
		internal const double HiddenValue = 1e108;
		int _periodsField = NDEF_periodsPeriods;

		public AverageTrueRange() : base()
		{
		}

		public AverageTrueRange( int periods ) : base()
		{
			_periodsField = periods;
		}

		internal override void SerializeCore( bool bRestoring, IPersistBase db )
		{
			base.SerializeCore( bRestoring, db );
			db.Serialize( "Periods", ref _periodsField, NDEF_periodsPeriods );
		}

		internal override void CalculateClose( IDataArrayEx primaryInfo, int high, int low, int close, IDataArrayEx studyInfo, int studySeries, int pointsToCalc, bool bFirstRun )
		{
			AverageTrueRange.CalculateAtr( primaryInfo, high, low, close, studyInfo, studySeries, pointsToCalc, bFirstRun, this.Periods );
		}

		[DefaultValue( NDEF_periodsPeriods )]
		public int Periods
		{
			get
			{
				return _periodsField;
			}

			set
			{
				if( _periodsField == value )
					return;
				_periodsField = value;
				Invalidate( true );
			}
		}

		internal static void CalculateAtr( IDataArrayEx primaryInfo, int high, int low, int close, IDataArrayEx studyInfo, int studySeries, int pointsToCalc, bool bFirstRun, int periods )
		{
			int i;
			if( primaryInfo == null || !primaryInfo.HasData ) {
				for( i = 0; i < pointsToCalc; i++ )
					studyInfo[ studySeries, i ] = HiddenValue;
				return;
			}

			double dClose = HiddenValue;
			IDataArrayEx tr = FinancialChartData.CreateDataArray( studyInfo.Data, 1, pointsToCalc );
			for( i = 0; i < pointsToCalc; i++ ) {
				if( primaryInfo[ high, i ] == HiddenValue || primaryInfo[ low, i ] == HiddenValue || primaryInfo[ close, i ] == HiddenValue ) {
					tr[ 0, i ] = HiddenValue;
					continue;
				}
				tr[ 0, i ] = Math.Abs( primaryInfo[ high, i ] - primaryInfo[ low, i ] );
				if( dClose != HiddenValue ) {
					tr[ 0, i ] = Math.Max( tr[ 0, i ], Math.Abs( dClose - primaryInfo[ high, i ] ) );
					tr[ 0, i ] = Math.Max( tr[ 0, i ], Math.Abs( dClose - primaryInfo[ low, i ] ) );
				}
				dClose = primaryInfo[ close, i ];
			}
			SimpleMovingAverage.CalculateSimple( tr, 0, studyInfo, studySeries, pointsToCalc, bFirstRun, periods );
			tr.Clear();
			tr = null;
		}
	}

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
			axis.Min = -100;
			axis.Max = 0;
		}

		internal override void CalculateClose( IDataArrayEx primaryInfo, int high, int low, int close, IDataArrayEx studyInfo, int studySeries, int pointsToCalc, bool bFirstRun )
		{
			WilliamsR.CalculateAtr( primaryInfo, high, low, close, studyInfo, studySeries, pointsToCalc, bFirstRun, this.Periods );
		}

		internal static new void CalculateAtr( IDataArrayEx primaryInfo, int high, int low, int close, IDataArrayEx studyInfo, int studySeries, int pointsToCalc, bool bFirstRun, int periods )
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

			for( i = 0; i < periods - 1 + Skipped && i < pointsToCalc; i++ ) {
				if( primaryInfo[ low, i ] == HiddenValue || primaryInfo[ high, i ] == HiddenValue || primaryInfo[ close, i ] == HiddenValue ) {
					studyInfo[ studySeries, i ] = HiddenValue;
					++Skipped;
					continue;
				}
				dLL = primaryInfo[ low, i ];
				dHH = primaryInfo[ high, i ];
				for( int j = 0; j <= i; j++ ) {
					if( primaryInfo[ low, i - j ] == HiddenValue || primaryInfo[ high, i - j ] == HiddenValue )
						continue;
					dLL = Math.Min( dLL, primaryInfo[ low, i - j ] );
					dHH = Math.Max( dHH, primaryInfo[ high, i - j ] );
				}
				if( dHH == dLL || !bFirstRun )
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
				int matchedCount = 0;
				for( int j = 0; j < periods + matchedCount; j++ ) {
					if( primaryInfo[ low, i - j ] == HiddenValue || primaryInfo[ high, i - j ] == HiddenValue ) {
						++matchedCount;
						continue;
					}
					dLL = Math.Min( dLL, primaryInfo[ low, i - j ] );
					dHH = Math.Max( dHH, primaryInfo[ high, i - j ] );
				}
				if( dHH == dLL )
					studyInfo[ studySeries, i ] = HiddenValue;
				else
					studyInfo[ studySeries, i ] = ( dHH - primaryInfo[ close, i ] ) / ( dHH - dLL ) * -100;
			}
		}
	}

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
			axis.Min = -200;
			axis.Max = 200;
		}

		internal override void CalculateClose( IDataArrayEx primaryInfo, int high, int low, int close, IDataArrayEx studyInfo, int studySeries, int pointsToCalc, bool bFirstRun )
		{
			CommodityChannelIndex.CalculateAtr( primaryInfo, high, low, close, studyInfo, studySeries, pointsToCalc, bFirstRun, this.Periods );
		}

		internal static new void CalculateAtr( IDataArrayEx primaryInfo, int high, int low, int close, IDataArrayEx studyInfo, int studySeries, int pointsToCalc, bool bFirstRun, int periods )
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
			IDataArrayEx temp = FinancialChartData.CreateDataArray( studyInfo.Data, 2, pointsToCalc );
			TypicalPrice.CalculateTypicalPrice( primaryInfo, high, low, close, temp, 0, pointsToCalc );
			SimpleMovingAverage.CalculateSimple( temp, 0, temp, 1, pointsToCalc, bFirstRun, periods );

			// mean deviation
			for( i = 0; i < periods - 1 + Skipped && i < pointsToCalc; i++ ) {
				if( temp[ 0, i ] == HiddenValue ) {
					studyInfo[ studySeries, i ] = HiddenValue;
					++Skipped;
					continue;
				}
				dSum = 0;
				for( int j = 0; j <= i; j++ ) {
					if( temp[ 0, i - j ] == HiddenValue )
						continue;
					dSum += Math.Abs( temp[ 0, i - j ] - temp[ 1, i ] );
				}
				if( bFirstRun )
					studyInfo[ studySeries, i ] = dSum / ( i + 1 - Skipped );
				else
					studyInfo[ studySeries, i ] = HiddenValue;
			}

			for( ; i < pointsToCalc; i++ ) {
				if( temp[ 0, i ] == HiddenValue || temp[ 1, i ] == HiddenValue ) {
					studyInfo[ studySeries, i ] = HiddenValue;
					continue;
				}
				dSum = 0;
				int gaps = 0;
				for( int j = 0; j < periods + gaps && j <= i; j++ ) {
					if( temp[ 0, i - j ] == HiddenValue ) {
						++gaps;
						continue;
					}
					dSum += Math.Abs( temp[ 0, i - j ] - temp[ 1, i ] );
				}
				studyInfo[ studySeries, i ] = dSum / periods;
			}

			// typical price minus its average
			for( i = 0; i < pointsToCalc; i++ ) {
				if( temp[ 1, i ] == HiddenValue || temp[ 0, i ] == HiddenValue )
					continue;
				temp[ 0, i ] = temp[ 0, i ] - temp[ 1, i ];
			}

			for( i = 0; i < pointsToCalc; i++ ) {
				if( temp[ 0, i ] == HiddenValue || studyInfo[ studySeries, i ] == HiddenValue ) {
					studyInfo[ studySeries, i ] = HiddenValue;
					continue;
				}
				if( studyInfo[ studySeries, i ] == 0 ) {
					studyInfo[ studySeries, i ] = 0;
					continue;
				}
				studyInfo[ studySeries, i ] = temp[ 0, i ] / ( studyInfo[ studySeries, i ] * 0.015 );
			}

			temp.Clear();
			temp = null;
		}
	}
}
