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

		internal override bool IsDataBound() {
			if ( ( owner.ParentChart.DataBindingSettings.HasHighSeriesData == false ) || ( owner.ParentChart.DataBindingSettings.HasLowSeriesData == false ) || ( owner.ParentChart.DataBindingSettings.HasCloseSeriesData == false ) ) {
				return false;
			}

			return true;
		}

		internal override void CalculateValues( IDataArrayEx s, int sb, IDataArrayEx d, int db, int c, bool isok ) {
			TypicalPrice.CalculateTypicalPrice( s, owner.ParentChart.DataBindingSettings.HighSeries, owner.ParentChart.DataBindingSettings.LowSeries, owner.ParentChart.DataBindingSettings.CloseSeries, d, db, c );
		}

		internal static void CalculateTypicalPrice( IDataArrayEx s, int sb1, int sb2, int sb3, IDataArrayEx d, int db, int c ) {
			if ( s == null || !s.HasData ) {
				for ( int i = 0 ; i < c ; i++ ) {
					d[db, i] = MissingValue;
				}
			} else {
				for ( int i = 0 ; i < c ; i++ ) {
					if ( ( s[sb1, i] == MissingValue ) || ( s[sb2, i] == MissingValue ) || ( s[sb3, i] == MissingValue ) ) {
						d[db, i] = MissingValue;
					} else {
						d[db, i] = ( s[sb1, i] + s[sb2, i] + s[sb3, i] ) / 3.0;
					}
				}
			}
		}
	}
}
