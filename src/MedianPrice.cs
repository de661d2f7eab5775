/*
 * Computes the median price, the midpoint of each row's high and low, into one target column. The
 * high and low column indexes come from the chart's data binding settings, and the study counts as
 * bound only when both of those series are present.
 */
using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial {
	/// <summary>
	/// Median price analytical study implementation.
	/// </summary>
	[Study("medianprice", AnalyticalStudy.MedianPrice, GoodSourceDataFlags.Low | GoodSourceDataFlags.High)]
	public class MedianPrice: PriceCalculation {
		private const double MissingValue = 1e+108;

		/// <summary>
		/// Creates new instance of the study.
		/// </summary>
		public MedianPrice() {
		}

		internal override bool IsDataBound() {
			if ( ( owner.ParentChart.DataBindingSettings.HasHighSeriesData == false ) || ( owner.ParentChart.DataBindingSettings.HasLowSeriesData == false ) ) {
				return false;
			}

			return true;
		}

		internal override void CalculateValues( IDataArrayEx source, int sourceIndex, IDataArrayEx target, int targetIndex, int count, bool showIncomplete ) {
			MedianPrice.CalculateMedianPrice( source, owner.ParentChart.DataBindingSettings.HighSeries, owner.ParentChart.DataBindingSettings.LowSeries, target, targetIndex, count );
		}

		/// <summary>
		/// The value 1e+108 marks a gap. A null or empty source fills all count rows with it, and a
		/// row is a gap when either input is a gap. Otherwise a high of 12 and a low of 8 give 10.
		/// </summary>
		internal static void CalculateMedianPrice( IDataArrayEx source, int highIndex, int lowIndex, IDataArrayEx target, int targetIndex, int count ) {
			if ( source == null || !source.HasData ) {
				for ( int i = 0 ; i < count ; i++ ) {
					target[targetIndex, i] = MissingValue;
				}
			} else {
				for ( int i = 0 ; i < count ; i++ ) {
					if ( ( source[highIndex, i] == MissingValue ) || ( source[lowIndex, i] == MissingValue ) ) {
						target[targetIndex, i] = MissingValue;
					} else {
						target[targetIndex, i] = ( source[highIndex, i] + source[lowIndex, i] ) / 2.0;
					}
				}
			}
		}
	}
}
