using System.ComponentModel;
using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial {
	/// <summary>
	/// Envelopes analytical study implementation.
	/// </summary>
	[Study("envelope", AnalyticalStudy.Envelopes)]
	public class Envelopes: DynamicSeriesSMA {
		/// <summary>
		/// Internally exposed sub-indicator data series.
		/// </summary>
		public enum SubIndicator {
			/// <summary>
			/// Represents internal upper band data series.
			/// </summary>
			UpperBand = 0,

			/// <summary>
			/// Represents internal lower band data series.
			/// </summary>
			LowerBand = 1
		}

		internal const double DefaultShift = 6.0;

		private const double MissingValue = 1e+108;

		internal double shift = Envelopes.DefaultShift;

		/// <summary>
		/// Creates new instance of the study.
		/// </summary>
		public Envelopes() {
			PeriodCount = DefaultPeriods;
		}

		/// <summary>
		/// Creates new instance of the study.
		/// </summary>
		/// <param name="periods">
		/// Period used to calculate analytical study result.
		/// </param>
		/// <param name="shift">
		/// Percentage to shift envelope lines from average.
		/// </param>
		public Envelopes( int periods, double shift ): base( periods ) {
			this.shift = shift;
		}

		internal override int DefaultPeriods {
			get {
				return 10;
			}
		}

		internal override void SerializeCore( bool write, IPersistBase ser ) {
			base.SerializeCore( write, ser );

			ser.Serialize( "Shift", ref shift, DefaultShift );
		}

		internal override StudySeriesCollection CreateSeriesCollection() {
			StudySeries[] a_Series = CreateSeries( 2 );
			return new StudySeriesCollection( a_Series );
		}

		internal override void SetDefaultText() {
			base.SetDefaultText();

			if ( Series[0].Text == null ) {
				Series[0].InternalText = Resources.GetString( StudyNameLink + Study.StudyLegendRes + "0" );
			}
			if ( Series[1].Text == null ) {
				Series[1].InternalText = Resources.GetString( StudyNameLink + Study.StudyLegendRes + "1" );
			}
		}

		internal override void CalculateValues( IDataArrayEx s, int sb, IDataArrayEx d, int db, int c, bool isok ) {
			int sbAverage = owner.IndexOfSeries( Series.GetSeries( 0 ) );
			int dbAverage = sbAverage + 1;
			Envelopes.CalculateEnvelopes( s, sb, d, sbAverage, dbAverage, c, ShowIncompleteResult, Periods, Shift );
		}

		internal static void CalculateEnvelopes( IDataArrayEx s, int sb, IDataArrayEx d, int db_Average, int db_Bandwidth, int c, bool showIncompleteResult, int periods, double shift ) {
			if ( s == null || !s.HasData ) {
				for ( int i = 0 ; i < c ; i++ ) {
					d[db_Average, i] = MissingValue;
					d[db_Bandwidth, i] = MissingValue;
				}
			} else {
				if ( periods > 0 ) {
					IDataArrayEx localData = FinancialChartData.CreateDataArray( d.Data, 1, c );
					SimpleMovingAverage.CalculateSimple( s, sb, localData, 0, c, showIncompleteResult, periods );

					double nUpper = ( 1.0 + shift / 100.0 );
					double nLower = ( 1.0 - shift / 100.0 );

					for ( int i = 0 ; i < c ; i++ ) {
						if ( localData[0, i] != MissingValue ) {
							d[db_Average, i] = localData[0, i] * nUpper;
							d[db_Bandwidth, i] = localData[0, i] * nLower;
						} else {
							d[db_Average, i] = MissingValue;
							d[db_Bandwidth, i] = MissingValue;
						}
					}

					localData.Clear();
				} else {
					for ( int i = 0 ; i < c ; i++ ) {
						d[db_Average, i] = d[db_Bandwidth, i] = MissingValue;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets percentage to shift envelope lines from average.
		/// </summary>
		[DefaultValue( DefaultShift )]
		public double Shift {
			get {
				return shift;
			}
			set {
				if ( shift != value ) {
					shift = value;
					Invalidate( true );
				}
			}
		}
	}
}
