/*
 * Computes the weighted close, an average of high, low and close in which the close counts twice,
 * into one target column. It reuses the typical price study's binding check, so high, low and
 * close must all be bound.
 */
using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial {
	/// <summary>
	/// Weighted close analytical study implementation.
	/// </summary>
	[Study("weightedclose", AnalyticalStudy.WeightedClose, GoodSourceDataFlags.Low | GoodSourceDataFlags.High | GoodSourceDataFlags.Close)]
	public class WeightedClose: TypicalPrice {
		private const double MissingValue = 1e+108;

		/// <summary>
		/// Creates new instance of the study.
		/// </summary>
		public WeightedClose() {
		}

		internal override void CalculateValues( IDataArrayEx source, int sourceIndex, IDataArrayEx target, int targetIndex, int count, bool showIncomplete ) {
			WeightedClose.CalculateWeightedClose( source, owner.ParentChart.DataBindingSettings.HighSeries, owner.ParentChart.DataBindingSettings.LowSeries, owner.ParentChart.DataBindingSettings.CloseSeries, target, targetIndex, count );
		}

		/// <summary>
		/// The gap rules match the typical price: any input of 1e+108 gives 1e+108 for that row.
		/// Otherwise a high of 12, a low of 8 and a close of 11 give (12 + 8 + 22) / 4 = 10.5.
		/// </summary>
		internal static void CalculateWeightedClose( IDataArrayEx source, int highIndex, int lowIndex, int closeIndex, IDataArrayEx target, int targetIndex, int count ) {
			if ( source == null || !source.HasData ) {
				for ( int i = 0 ; i < count ; i++ ) {
					target[targetIndex, i] = MissingValue;
				}
			} else {
				for ( int i = 0 ; i < count ; i++ ) {
					if ( ( source[highIndex, i] == MissingValue ) || ( source[lowIndex, i] == MissingValue ) || ( source[closeIndex, i] == MissingValue ) ) {
						target[targetIndex, i] = MissingValue;
					} else {
						target[targetIndex, i] = ( source[highIndex, i] + source[lowIndex, i] + 2 * source[closeIndex, i] ) / 4.0;
					}
				}
			}
		}
	}
}
