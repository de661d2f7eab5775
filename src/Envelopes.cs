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

		/// <summary>
		/// Marks a point with no value. Every band point is either a real value or exactly this,
		/// and the band loop compares the average against it.
		/// </summary>
		private const double MissingValue = 1e+108;

		internal double shift = Envelopes.DefaultShift;

		/// <summary>
		/// Creates new instance of the study.
		/// </summary>
		public Envelopes() {
			// Only this constructor falls back to DefaultPeriods, which is 10 here. The other
			// constructor passes its periods to the base.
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
			return new StudySeriesCollection( CreateSeries( 2 ) );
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

		internal override void CalculateValues( IDataArrayEx source, int sourceIndex, IDataArrayEx target, int targetIndex, int count, bool showIncomplete ) {
			// The lower band is taken to be the series right after the upper band in the owner's
			// list. CreateSeriesCollection creates both series together, which keeps them
			// adjacent.
			int upperIndex = owner.IndexOfSeries( Series.GetSeries( 0 ) );
			int lowerIndex = upperIndex + 1;
			Envelopes.CalculateEnvelopes( source, sourceIndex, target, upperIndex, lowerIndex, count, ShowIncompleteResult, Periods, Shift );
		}

		internal static void CalculateEnvelopes( IDataArrayEx source, int sourceIndex, IDataArrayEx target, int upperIndex, int lowerIndex, int count, bool showIncompleteResult, int periods, double shift ) {
			// With no source data, every requested point of both bands is marked missing instead
			// of being computed.
			if ( source == null || !source.HasData ) {
				for ( int i = 0 ; i < count ; i++ ) {
					target[upperIndex, i] = MissingValue;
					target[lowerIndex, i] = MissingValue;
				}
			} else {
				if ( periods > 0 ) {
					// A temporary one-series array holding the average for count points. It is
					// cleared once both bands are filled.
					IDataArrayEx average = FinancialChartData.CreateDataArray( target.Data, 1, count );
					SimpleMovingAverage.CalculateSimple( source, sourceIndex, average, 0, count, showIncompleteResult, periods );

					// For example, a shift of 6 gives factors 1.06 and 0.94, so an average of 50
					// gives bands at 53 and 47. A negative shift puts the "upper" band below the
					// lower one.
					double upperFactor = ( 1.0 + shift / 100.0 );
					double lowerFactor = ( 1.0 - shift / 100.0 );

					for ( int i = 0 ; i < count ; i++ ) {
						// Where the average is missing, both bands stay missing rather than being
						// scaled.
						if ( average[0, i] != MissingValue ) {
							target[upperIndex, i] = average[0, i] * upperFactor;
							target[lowerIndex, i] = average[0, i] * lowerFactor;
						} else {
							target[upperIndex, i] = MissingValue;
							target[lowerIndex, i] = MissingValue;
						}
					}

					average.Clear();
				} else {
					// A period count of zero or less cannot form an average, so both bands are all
					// missing.
					for ( int i = 0 ; i < count ; i++ ) {
						target[upperIndex, i] = target[lowerIndex, i] = MissingValue;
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
				// Only a real change invalidates, so assigning the same value does not trigger a
				// redraw.
				if ( shift != value ) {
					shift = value;
					Invalidate( true );
				}
			}
		}
	}
}
