using System.ComponentModel;
using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial {
	/// <summary>
	/// Bollinger bands analytical study implementation.
	/// </summary>
	[Study("bollinger", AnalyticalStudy.BollingerBands)]
	public class BollingerBands: DynamicSeriesSMA {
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

		internal const double DefaultDeviations = 2.0;

		private const double MissingValue = 1e+108;

		internal double deviations = BollingerBands.DefaultDeviations;

		/// <summary>
		/// Creates new instance of the study.
		/// </summary>
		public BollingerBands() {
			PeriodCount = DefaultPeriods;
		}

		/// <summary>
		/// Creates new instance of the study.
		/// </summary>
		/// <param name="periods">
		/// Period used to calculate analytical study result.
		/// </param>
		/// <param name="deviations">
		/// Multiplier of standard deviation.
		/// </param>
		public BollingerBands(int periods, double deviations): base(periods) {
			this.deviations = deviations;
		}

		internal override int DefaultPeriods {
			get {
				return 10;
			}
		}

		internal override void SerializeCore( bool write, IPersistBase ser ) {
			base.SerializeCore( write, ser );

			ser.Serialize( "Deviations", ref deviations, DefaultDeviations );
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
			BollingerBands.CalculateBands( s, sb, d, sbAverage, dbAverage, c, ShowIncompleteResult, Periods, Deviations );
		}

		internal static void CalculateBands( IDataArrayEx s, int sb, IDataArrayEx d, int db_Average, int db_Bandwidth, int c, bool showIncompleteResult, int periods, double deviations ) {
			if ( s == null || !s.HasData ) {
				for ( int i = 0 ; i < c ; i++ ) {
					d[db_Average, i] = MissingValue;
					d[db_Bandwidth, i] = MissingValue;
				}
			} else {
				if ( periods > 0 ) {
					IDataArrayEx localData = FinancialChartData.CreateDataArray( d.Data, 2, c );
					SimpleMovingAverage.CalculateSimple( s, sb, localData, 0, c, showIncompleteResult, periods );
					StandardDeviation.CalculateStandardDeviation( s, sb, localData, 1, c, showIncompleteResult, periods );

					for ( int i = 0 ; i < c ; i++ ) {
						if ( ( s[sb, i] == MissingValue ) || ( localData[0, i] == MissingValue ) || ( localData[1, i] == MissingValue ) ) {
							d[db_Average, i] = MissingValue;
							d[db_Bandwidth, i] = MissingValue;
						} else {
							double v = deviations * localData[1, i];
							d[db_Average, i] = localData[0, i] + v;
							d[db_Bandwidth, i] = localData[0, i] - v;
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
		/// Gets or sets the number of standard deviations above and below the SMA.
		/// </summary>
		[DefaultValue( DefaultDeviations )]
		public double Deviations {
			get {
				return deviations;
			}
			set {
				if ( deviations != value ) {
					deviations = value;
					Invalidate( true );
				}
			}
		}
	}
}
