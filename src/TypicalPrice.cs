/*
 * Computes the typical price, the average of each row's high, low and close, into one target
 * column. The three column indexes are taken from the chart's data binding settings.
 */
using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial {
	/// <summary>
	/// Typical price analytical study implementation.
	/// </summary>
	[Study("typicalprice", AnalyticalStudy.TypicalPrice, GoodSourceDataFlags.Low | GoodSourceDataFlags.High | GoodSourceDataFlags.Close)]
	public class TypicalPrice: PriceCalculation {
		private const double MissingValue = 1e+108;

		/// <summary>
		/// Creates new instance of the study.
		/// </summary>
		public TypicalPrice() {
		}

		/// <summary>
		/// High, low and close must all be present before the study treats itself as data bound.
		/// </summary>
		internal override bool IsDataBound() {
			if ( ( owner.ParentChart.DataBindingSettings.HasHighSeriesData == false ) || ( owner.ParentChart.DataBindingSettings.HasLowSeriesData == false ) || ( owner.ParentChart.DataBindingSettings.HasCloseSeriesData == false ) ) {
				return false;
			}

			return true;
		}

		internal override void CalculateValues( IDataArrayEx source, int sourceIndex, IDataArrayEx target, int targetIndex, int count, bool showIncomplete ) {
			TypicalPrice.CalculateTypicalPrice( source, owner.ParentChart.DataBindingSettings.HighSeries, owner.ParentChart.DataBindingSettings.LowSeries, owner.ParentChart.DataBindingSettings.CloseSeries, target, targetIndex, count );
		}

		/// <summary>
		/// A null or empty source fills count rows with the 1e+108 gap marker. Otherwise a row is a
		/// gap if any of its three inputs is a gap. For example, a high of 12, a low of 8 and a
		/// close of 10 give 10.
		/// </summary>
		internal static void CalculateTypicalPrice( IDataArrayEx source, int highIndex, int lowIndex, int closeIndex, IDataArrayEx target, int targetIndex, int count ) {
			if ( source == null || !source.HasData ) {
				for ( int i = 0 ; i < count ; i++ ) {
					target[targetIndex, i] = MissingValue;
				}
			} else {
				for ( int i = 0 ; i < count ; i++ ) {
					if ( ( source[highIndex, i] == MissingValue ) || ( source[lowIndex, i] == MissingValue ) || ( source[closeIndex, i] == MissingValue ) ) {
						target[targetIndex, i] = MissingValue;
					} else {
						target[targetIndex, i] = ( source[highIndex, i] + source[lowIndex, i] + source[closeIndex, i] ) / 3.0;
					}
				}
			}
		}
	}
}
