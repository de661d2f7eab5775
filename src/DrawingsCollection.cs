/*
 * Holds the drawing features on an Analytical chart and keeps each one attached to the owner.
 * Items added while the owner is attached are attached to it, and removed or cleared items are
 * detached through the CollectionBase hooks. The chart-facing members paint visible features
 * clipped to the price pane, test mouse points against them and flag every feature for
 * recalculation or redraw.
 */
namespace DravoTec.WinForms.Financial {
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.ComponentModel;
	using DravoTec.WinForms.Internal;
	
	public class DrawingsCollection : BaseCollection, IPersistable {
		void IPersistable.Serialize(bool write, IPersistBase persistBase) {
		}

		#region Constructors\Destructors
		public DrawingsCollection() {
		}  // constructor
		public DrawingsCollection(Analytical analytical) :	base(analytical) {
		}  // constructor
		#endregion

		#region Public members
		public DrawingFeature this [int n] {
			get {
				return (DrawingFeature)List[n];
			}
		}
		public void Add(DrawingFeature obj) {
			// Checked before the item enters the list, which also initializes the parent chart
			// when it is attached; the chart is refreshed afterwards so the new drawing appears.
			bool attach = CanAttach();
			List.Add(obj);
			if (attach)
				obj.Attach(Analytical);
			if (FinancialExtension != null)
				FinancialExtension.Chart.Refresh();
		}
		/// <summary>
		/// Creates the drawing matching the kind, adds it through Add above and returns it; an enum
		/// value with no case here gives null and adds nothing.
		/// </summary>
		public DrawingFeature Add(AnalyticalDrawing drawingID) {
			DrawingFeature drawing = null;
			switch (drawingID) {
				case AnalyticalDrawing.FibonacciArcs:
					drawing = new FibonacciArcs();
					break;
				case AnalyticalDrawing.FibonacciFan:
					drawing = new FibonacciFan();
					break;
				case AnalyticalDrawing.FibonacciTimeZones:
					drawing = new FibonacciTimeZones();
					break;
				case AnalyticalDrawing.FibonacciRetracement:
					drawing = new FibonacciRetracement();
					break;
				case AnalyticalDrawing.GannFan:
					drawing = new GannFan();
					break;
				case AnalyticalDrawing.QuadrantLines:
					drawing = new QuadrantLines();
					break;
				case AnalyticalDrawing.MeanTironeLevels:
					drawing = new MeanTironeLevels();
					break;
				case AnalyticalDrawing.MidpointTironeLevels:
					drawing = new MidpointTironeLevels();
					break;
				case AnalyticalDrawing.SpeedResistanceLines:
					drawing = new SpeedResistanceLines();
					break;
				case AnalyticalDrawing.TrendLine:
					drawing = new TrendLine();
					break;
			}
			if (drawing != null)
				Add(drawing);
			return drawing;
		}
		public void Insert(int index, DrawingFeature obj) {
			bool attach = CanAttach();
			List.Insert(index, obj);
			if (attach)
				obj.Attach(Analytical);
		}
		public void Remove(DrawingFeature obj) {
			List.Remove(obj);
		}
		public bool Contains(DrawingFeature obj) {
			return List.Contains(obj);
		}
		public void CopyTo(DrawingFeature[] array, int index) {
			List.CopyTo(array, index);
		}
		public int IndexOf(DrawingFeature obj) {
			return List.IndexOf(obj);
		}
		#endregion Public members

		#region Internal members
		/// <summary>
		/// Scans in list order for the first item whose exact runtime type equals type, so
		/// subclasses do not match; index gets its position and its Visible flag is returned. For
		/// example, with a TrendLine then a GannFan, looking for GannFan sets index to 1. With no
		/// match, index is -1 and the result is false.
		/// </summary>
		internal bool FindIndexOfType(Type type, ref int index) {
			index = 0;
			foreach (DrawingFeature drawing in this) {
				if (drawing.GetType() == type)
					return drawing.Visible;
				index++;
			}
			index = -1;
			return false;
		}
		#endregion Internal members
		#region Event handlers
		/// <summary>
		/// Detaching in this hook covers Remove, RemoveAt and every other removal path of
		/// CollectionBase.
		/// </summary>
		protected override void OnRemove(int index, object value) {
			((DrawingFeature)value).Detach();
			base.OnRemove (index, value);
		}
		/// <summary>
		/// Items are detached before the list is emptied, while they can still be reached.
		/// </summary>
		protected override void OnClear() {
			foreach (DrawingFeature drawing in List)
				drawing.Detach();
			base.OnClear ();
		}
		#endregion Event handlers

		#region Properties
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddRange(DrawingFeature[] items) {
			foreach (DrawingFeature drawing in items)
				Add(drawing);
		}
		internal bool IsEmpty {
			get {
				return Count == 0;
			}
		}
		#endregion Properties

		internal void PaintFeatures(IGraphicsEx graphics, Rectangle r, bool printing, int scaleY, int translY) {
			if (IsEmpty)
				return;
			// Painting is clipped to the price pane intersected with any clip already set, and the
			// caller's clip is put back afterwards.
			Rectangle rPane = this.Analytical.PriceAxis.Pane.BoundingRectangle;
			Region clipRegion = graphics.Clip;
			Region paneRegion = new Region(rPane);
			if (clipRegion != null)
				paneRegion.Intersect(clipRegion);
			graphics.Clip = paneRegion;
			foreach (DrawingFeature drawing in this)
				if (drawing.Visible)
					drawing.Paint(graphics, rPane, printing, scaleY, translY);
			paneRegion.Dispose();
			graphics.Clip = clipRegion;
		}

		internal void MarkForRecalc(Rectangle r, bool printing) {
			foreach (DrawingFeature drawing in this) {
				drawing.NeedRecalc = true;
			}
		}

		/// <summary>
		/// Returns the first visible drawing, in list order, that reports a hit at the point, or
		/// null when the collection is empty or nothing is hit.
		/// </summary>
		public DrawingFeature FindHit(Point ptMouse) {
			Rectangle rect;

			if (IsEmpty)
				return null;
			rect = this.Analytical.PriceAxis.Pane.BoundingRectangle;
			foreach (DrawingFeature drawing in this)
				if (drawing.Visible && drawing.IsHit(ptMouse, rect))
					return drawing;
			return null;
		}
		internal void MarkDirty() {
			foreach (DrawingFeature drawing in this)
				drawing.IsDirty = true;
		}
	} // class DrawingsCollection
} // namespace DravoTec.WinForms.Financial
