/*
 * Base for typed collections owned by an Analytical object; it exposes the owner and its attached
 * chart so derived collections attach items only while the owner is attached.
 */
namespace DravoTec.WinForms.Financial {
	using System.Collections;
	using System.Windows.Forms;
	using System.ComponentModel;
	
	public class BaseCollection : CollectionBase {
		private Analytical analytical;
		protected Analytical Analytical {
			get {
				return analytical;
			}
			set {
				analytical = value;
			}
		}
		/// <summary>
		/// Null whenever the owner is missing or not attached, so callers must check it before
		/// using the chart.
		/// </summary>
		protected Financial FinancialExtension {
			get {
				return (analytical != null && analytical.IsAttached) ? analytical.ParentChart : null;
			}
		}
		/// <summary>
		/// When attaching is possible, this also makes sure the parent chart is initialized before
		/// items are attached.
		/// </summary>
		protected virtual bool CanAttach() {
			bool canAttach;
			canAttach = analytical != null && analytical.IsAttached;
			if (canAttach)
				analytical.ParentChart.EnsureInitialized();
			return canAttach;
		}
		#region Initialization / Termination
		public BaseCollection() {
			this.analytical = null;
		}  // constructor
		public BaseCollection(Analytical analytical) {
			this.Analytical = analytical;
		}  // constructor
		#endregion
		#region Properties
		[Browsable(false)]
		public new int Capacity {
			get {
				return base.Capacity;
			}
			set {
				base.Capacity = value;
			}
		}
		#endregion
	} // class BaseCollection
} // namespace DravoTec.WinForms.Financial
