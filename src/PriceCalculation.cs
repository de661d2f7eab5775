using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial {
	/// <summary>
	/// Abstract base class for price calculations.
	/// </summary>
	public abstract class PriceCalculation: PricesStudy {
		/// <summary>
		/// Hide base data series.
		/// </summary>
		new SourceData DataSeries {
			// Forwards to the base property, so this class keeps no separate storage for the
			// series.
			get {
				return base.DataSeries;
			}
			set {
				base.DataSeries = value;
			}
		}

		/// <summary>
		/// Creates new instance of the study.
		/// </summary>
		protected PriceCalculation() {
		}
	}
}
