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

		/// <summary>
		/// Marker for a missing point. It must equal the 1e+108 used by the value series classes,
		/// because values are compared for exact equality.
		/// </summary>
		private const double MissingValue = 1e+108;

		internal double deviations = BollingerBands.DefaultDeviations;

		/// <summary>
		/// Creates new instance of the study.
		/// </summary>
		public BollingerBands() {
			// The default constructor does not chain to base(periods), so the period is set here
			// from DefaultPeriods (10).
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

			// The same call both reads and writes, depending on 'write'. The default is 2.0.
			ser.Serialize( "Deviations", ref deviations, DefaultDeviations );
		}

		internal override StudySeriesCollection CreateSeriesCollection() {
			return new StudySeriesCollection( CreateSeries( 2 ) );
		}

		internal override void SetDefaultText() {
			base.SetDefaultText();
			// Fills a legend text only where none is set, so user text survives. The resource key
			// ends in the band index, "0" for upper and "1" for lower.
			if ( Series[0].Text == null ) {
				Series[0].InternalText = Resources.GetString( StudyNameLink + Study.StudyLegendRes + "0" );
			}
			if ( Series[1].Text == null ) {
				Series[1].InternalText = Resources.GetString( StudyNameLink + Study.StudyLegendRes + "1" );
			}
		}

		internal override void CalculateValues( IDataArrayEx source, int sourceIndex, IDataArrayEx target, int targetIndex, int count, bool showIncomplete ) {
			int upperIndex = owner.IndexOfSeries( Series.GetSeries( 0 ) );
			// Assumes the lower band series directly follows the upper one in the owner's list, as
			// created by CreateSeries(2).
			int lowerIndex = upperIndex + 1;
			BollingerBands.CalculateBands( source, sourceIndex, target, upperIndex, lowerIndex, count, ShowIncompleteResult, Periods, Deviations );
		}

		internal static void CalculateBands( IDataArrayEx source, int sourceIndex, IDataArrayEx target, int upperIndex, int lowerIndex, int count, bool showIncompleteResult, int periods, double deviations ) {
			// Missing or empty source data, or a non-positive period, makes every point missing in
			// both bands.
			if ( source == null || !source.HasData ) {
				for ( int i = 0 ; i < count ; i++ ) {
					target[upperIndex, i] = MissingValue;
					target[lowerIndex, i] = MissingValue;
				}
			} else {
				if ( periods > 0 ) {
					// Scratch array with two rows: row 0 holds the moving average and row 1 the
					// standard deviation, both over the same window.
					IDataArrayEx localData = FinancialChartData.CreateDataArray( target.Data, 2, count );
					SimpleMovingAverage.CalculateSimple( source, sourceIndex, localData, 0, count, showIncompleteResult, periods );
					StandardDeviation.CalculateStandardDeviation( source, sourceIndex, localData, 1, count, showIncompleteResult, periods );

					for ( int i = 0 ; i < count ; i++ ) {
						// A point is missing if the source or either intermediate value is
						// missing.
						if ( ( source[sourceIndex, i] == MissingValue ) || ( localData[0, i] == MissingValue ) || ( localData[1, i] == MissingValue ) ) {
							target[upperIndex, i] = MissingValue;
							target[lowerIndex, i] = MissingValue;
						} else {
							// Example: average 50, deviation 3 and multiplier 2 give an offset of
							// 6, so the bands are 56 and 44.
							double offset = deviations * localData[1, i];
							target[upperIndex, i] = localData[0, i] + offset;
							target[lowerIndex, i] = localData[0, i] - offset;
						}
					}

					localData.Clear();
				} else {
					for ( int i = 0 ; i < count ; i++ ) {
						target[upperIndex, i] = target[lowerIndex, i] = MissingValue;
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
				// Invalidates only on an actual change, to avoid needless recalculation.
				if ( deviations != value ) {
					deviations = value;
					Invalidate( true );
				}
			}
		}
	}
}
