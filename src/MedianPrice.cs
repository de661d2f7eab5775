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

		internal override void CalculateValues( IDataArrayEx s, int sb, IDataArrayEx d, int db, int c, bool isok ) {
			MedianPrice.CalculateMedianPrice( s, owner.ParentChart.DataBindingSettings.HighSeries, owner.ParentChart.DataBindingSettings.LowSeries, d, db, c );
		}

		internal static void CalculateMedianPrice( IDataArrayEx s, int sb1, int sb2, IDataArrayEx d, int db, int c ) {
			if ( s == null || !s.HasData ) {
				for ( int i = 0 ; i < c ; i++ ) {
					d[db, i] = MissingValue;
				}
			} else {
				for ( int i = 0 ; i < c ; i++ ) {
					if ( ( s[sb1, i] == MissingValue ) || ( s[sb2, i] == MissingValue ) ) {
						d[db, i] = MissingValue;
					} else {
						d[db, i] = ( s[sb1, i] + s[sb2, i] ) / 2.0;
					}
				}
			}
		}
	}
}
