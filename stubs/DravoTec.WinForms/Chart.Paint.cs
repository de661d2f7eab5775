// Stand-in for the chart core (DravoTec.WinForms): painting through the gallery protocol, mouse forwarding, right-click menus, legend, and the plug-in host (IContainerX).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DravoTec.WinForms.Galleries;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public partial class Chart : IContainerX
	{
		readonly Dictionary<Gallery, PlainGallery> plainGalleries = new Dictionary<Gallery, PlainGallery>();
		Point lastMove = new Point(-1, -1);
		bool validateSeriesGallery = true;

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			UpdateLayout();
			RecalculateScaleIfNeeded();
			Graphics g = e.Graphics;
			IGraphicsEx gx = new GraphicsEx(g);
			Rectangle client = ClientRectangle;
			IPaintX px = GalleryAttributes as IPaintX;
			IGalleryTypeEx gallery = GalleryAttributes as IGalleryTypeEx;
			Rectangle plot = PlotArea;
			if (gallery != null)
				gallery.ScaleResize((int)Gallery, gx, ref plot, false);
			if (px != null)
				px.PaintRecalc(gx, client, false);
			if (px == null || !px.PaintBackground(gx, client, false, 96, 96))
				g.Clear(BackColor);
			PaintAxes(g);
			if (px == null || !px.PaintBefore(gx, client, false, 96, 96))
				PaintSeries(gx);
			PaintLegend(gx);
			if (px != null)
				px.PaintAfter(gx, client, false, 96, 96);
		}

		void PaintAxes(Graphics g)
		{
			Pane last = null;
			foreach (Pane pane in Panes)
			{
				Rectangle r = pane.BoundingRectangle;
				if (!pane.Visible || r.Height <= 0)
					continue;
				last = pane;
				AxisY axis = pane.AxisY;
				double lo, hi;
				axis.GetScrollView(out lo, out hi);
				double step = Math.Abs(axis.Step);
				int decimals = Math.Max(axis.LabelsFormat.Decimals, step < 1 ? (int)Math.Ceiling(-Math.Log10(step)) : 0);
				using (Pen grid = new Pen(axis.Grids.Major.Color))
				using (Brush text = new SolidBrush(axis.TextColor))
				using (StringFormat sf = new StringFormat { LineAlignment = StringAlignment.Center, Alignment = axis.Position == AxisPosition.Near ? StringAlignment.Far : StringAlignment.Near })
					for (double v = Math.Ceiling(lo / step) * step; v <= hi + step * 1e-9 && step > 0; v += step)
					{
						int y = axis.ValueToPixel(v);
						if (axis.Grids.Major.Visible)
							g.DrawLine(grid, r.Left, y, r.Right, y);
						double shown = v / (axis.ScaleUnit != 0 ? axis.ScaleUnit : 1);
						string label = axis.LabelsFormat.Format == AxisFormat.Percentage ? ( shown * 100 ).ToString("F" + Math.Max(0, decimals - 2)) + "%" : shown.ToString("F" + decimals);
						float x = axis.Position == AxisPosition.Near ? r.Left - 4 : r.Right + 4;
						g.DrawString(label, axis.Font, text, x, y, sf);
					}
				g.DrawRectangle(Pens.Gray, r);
				if (!string.IsNullOrEmpty(pane.Title.Text))
					using (Brush text = new SolidBrush(ForeColor))
						g.DrawString(pane.Title.Text, pane.Title.Font, text, r.Left, r.Top - pane.Title.Font.Height - 1);
			}
			if (last == null)
				return;
			ChartValues values = DisplayValues;
			Rectangle bottom = last.BoundingRectangle;
			double from, to;
			AxisX.GetScrollView(out from, out to);
			int every = Math.Max(1, (int)Math.Abs(AxisX.Step));
			using (Brush text = new SolidBrush(AxisX.TextColor))
			using (StringFormat sf = new StringFormat { Alignment = StringAlignment.Center })
				for (int p = Math.Max(0, (int)Math.Ceiling(from) - 1); p < values.Points && p + 1 <= to; p += every)
				{
					int x = AxisX.ValueToPixel(p + 1);
					g.DrawLine(Pens.Gray, x, bottom.Bottom, x, bottom.Bottom + 3);
					double date = values.X.HasData ? values.X[0, p] : 1e108;
					string label = date != 1e108 ? DateTime.FromOADate(date).ToShortDateString() : (p + 1).ToString();
					g.DrawString(label, AxisX.Font, text, x, bottom.Bottom + 4, sf);
				}
		}

		// Each visible series is painted by the active gallery, or, when its own Gallery was set, by the chart's plain gallery.
		// Series that one gallery paints together form a group, painted point by point, series by series.
		void PaintSeries(IGraphicsEx gx)
		{
			ChartValues values = DisplayValues;
			SeriesAttributesCollection attrs = values.GetSeriesAttributes();
			IGalleryType active = GalleryAttributes as IGalleryType;
			List<KeyValuePair<IGalleryType, List<int>>> groups = new List<KeyValuePair<IGalleryType, List<int>>>();
			for (int s = 0; s < values.Series; s++)
			{
				SeriesAttributes a = s < attrs.Count ? attrs[s] : null;
				if (a != null && !a.Visible)
					continue;
				IGalleryType g = active != null && (a == null || !a.GallerySet) ? active : GetPlainGallery(a != null ? a.Gallery : Gallery);
				KeyValuePair<IGalleryType, List<int>> last = groups.Count > 0 ? groups[groups.Count - 1] : default(KeyValuePair<IGalleryType, List<int>>);
				PlainGallery plain = g as PlainGallery;
				if (last.Key == g && (plain == null || plain.GetNumSeries(0) > 1))
					last.Value.Add(s);
				else
					groups.Add(new KeyValuePair<IGalleryType, List<int>>(g, new List<int> { s }));
			}
			if (values.Points == 0)
				return;
			Region clip = gx.Clip;
			foreach (KeyValuePair<IGalleryType, List<int>> group in groups)
			{
				SeriesAttributes first = group.Value[0] < attrs.Count ? attrs[group.Value[0]] : null;
				AxisY axis = first != null && first.AxisY != null ? first.AxisY : AxisY;
				if (axis.Pane == null || !axis.Pane.Visible)
					continue;
				gx.Clip = new Region(axis.Pane.BoundingRectangle);
				PaintGroup(gx, group.Key, group.Value, values, attrs);
			}
			gx.Clip = clip;
		}

		void PaintGroup(IGraphicsEx gx, IGalleryType gallery, List<int> series, ChartValues values, SeriesAttributesCollection attrs)
		{
			PlainGallery plain = gallery as PlainGallery;
			if (plain != null)
				plain.Reset();
			int nGallery = plain != null ? (int)plain.Kind : (int)Gallery;
			PaintMarkBase pms = new PaintMarkBase();
			pms.m_gx = gx;
			pms.m_firstSeries = series[0];
			pms.m_lastSeries = series[series.Count - 1];
			pms.m_firstPoint = 0;
			pms.m_lastPoint = values.Points - 1;
			pms.m_xyDist = Math.Max(1, AxisX.ValueToPixel(2) - AxisX.ValueToPixel(1));
			double from, to;
			AxisX.GetScrollView(out from, out to);
			int start = Math.Max(0, (int)Math.Floor(from) - 2), end = Math.Min(values.Points - 1, (int)Math.Ceiling(to));
			for (int p = start; p <= end; p++)
				foreach (int s in series)
				{
					double v = values.Y[s, p];
					if (v == 1e108)
						continue;
					SeriesAttributes a = s < attrs.Count ? attrs[s] : null;
					pms.m_axisY = a != null && a.AxisY != null ? a.AxisY : AxisY;
					pms.m_currentSeries = pms.m_currentSeriesAttributes = s;
					pms.m_currentPoint = p;
					pms.m_volume = a != null ? a.Volume : 60;
					int x = AxisX.ValueToPixel(p + 1);
					pms.m_xyIndex = x - pms.m_xyDist / 2;
					pms.m_xyValue = pms.m_axisY.ValueToPixel(v);
					pms.m_p3DMarker = new Point3D { x = x, y = pms.m_xyValue, z = 0 };
					// A gallery may paint a point with another series' attributes (up/down boxes).
					int look = s;
					object attr = plain == null ? gallery.GetAttr(nGallery, GalleryAttribute.SeriesTypeXAxis, null, pms) : null;
					if (attr is int && (int)attr >= 0 && (int)attr < attrs.Count)
					{
						look = (int)attr;
						a = attrs[look];
					}
					PointAttributes point = Points.Find(look, p);
					Color color = point != null && point.ShouldSerializeColor() ? point.Color : a != null ? a.Color : SeriesAttributes.Palette[look % SeriesAttributes.Palette.Length];
					pms.m_attributesThis = new AttributesBase { color = color };
					bool border = a != null && a.Border.Visible && (plain == null || plain.Kind == Gallery.Bar || plain.Kind == Gallery.Candlestick);
					pms.m_flags = border ? AttributesFlags.Border : AttributesFlags.None;
					using (Brush brush = new SolidBrush(color))
					using (Pen pen = border ? new Pen(a.Border.Color.IsEmpty ? ControlPaint.Dark(color) : a.Border.Color, a.Border.Width)
						: new Pen(color, a != null ? a.Line.Width : 1) { DashStyle = a != null ? a.Line.Style : System.Drawing.Drawing2D.DashStyle.Solid })
					{
						pms.m_brushFill = brush;
						pms.m_penBorder = pen;
						int changeSeries, changePoint;
						gallery.Paint(nGallery, pms, out changeSeries, out changePoint);
					}
				}
		}

		// The legend, at the top right of the plot: the visible series, then the active gallery's own items, by OrderIndex.
		void PaintLegend(IGraphicsEx gx)
		{
			List<KeyValuePair<int, KeyValuePair<string, object>>> items = new List<KeyValuePair<int, KeyValuePair<string, object>>>();
			SeriesAttributesCollection attrs = DisplayValues.GetSeriesAttributes();
			ILegendBoxItemCollection seriesItems = attrs as ILegendBoxItemCollection;
			for (int s = 0; s < attrs.Count && s < DisplayValues.Series; s++)
			{
				LegendItemAttributes la = seriesItems != null ? LegendBox.ItemAttributes.Find(seriesItems, s) : null;
				if (attrs[s].Visible && (la == null || la.Visible))
					items.Add(new KeyValuePair<int, KeyValuePair<string, object>>(la != null ? la.OrderIndex : 0, new KeyValuePair<string, object>(attrs[s].Text ?? "Series " + (s + 1), attrs[s].Color)));
			}
			ILegendItemCollection own = GalleryAttributes as ILegendItemCollection;
			if (own != null && own.ShowInLegend)
			{
				LegendItemAttributes la = LegendBox.ItemAttributes.Find(own, -1);
				PaintMarkBase pms = new PaintMarkBase { m_gx = gx, m_currentSeries = -1 };
				bool exit = false;
				own.BeforeLoop(pms, false, true, ref exit);
				string key, text;
				ILegendBoxItem mimic;
				int index;
				while (!exit && own.NextItem(pms, false, out key, out text, out mimic, out index))
				{
					CustomLegendItem custom = mimic as CustomLegendItem;
					object marker = custom != null && custom.Picture != null ? (object)custom.Picture : pms.m_attributesThis != null ? pms.m_attributesThis.color : Color.Black;
					items.Add(new KeyValuePair<int, KeyValuePair<string, object>>(la != null ? la.OrderIndex : 0, new KeyValuePair<string, object>(text, marker)));
				}
				own.AfterLoop(pms);
			}
			if (items.Count == 0)
				return;
			items = items.OrderBy(i => i.Key).ToList();
			Graphics g = gx.Graphics;
			Font font = Font;
			int line = font.Height + 2, width = 0;
			foreach (var item in items)
				width = Math.Max(width, (int)g.MeasureString(item.Value.Key ?? "", font).Width);
			Rectangle plot = PlotArea;
			Rectangle box = new Rectangle(plot.Right - width - 26, Math.Max(plot.Top, MainPane.BoundingRectangle.Top) + 2, width + 24, items.Count * line + 4);
			using (Brush back = new SolidBrush(Color.FromArgb(220, BackColor)))
				g.FillRectangle(back, box);
			g.DrawRectangle(Pens.Gray, box);
			int y = box.Top + 2;
			foreach (var item in items)
			{
				Rectangle mark = new Rectangle(box.Left + 4, y + (line - 10) / 2, 10, 10);
				Image picture = item.Value.Value as Image;
				if (picture != null)
					g.DrawImage(picture, mark);
				else
					using (Brush b = new SolidBrush((Color)item.Value.Value))
						g.FillRectangle(b, mark);
				g.DrawString(item.Value.Key, font, Brushes.Black, box.Left + 18, y);
				y += line;
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			IMouseX mouse = GalleryAttributes as IMouseX;
			if (mouse != null)
				mouse.MouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// A move to where the mouse already was (a menu shown under it) is no move for the gallery.
			if (e.Location == lastMove)
				return;
			lastMove = e.Location;
			IMouseX mouse = GalleryAttributes as IMouseX;
			if (mouse != null)
				mouse.MouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			IMouseX mouse = GalleryAttributes as IMouseX;
			if (mouse != null && mouse.MouseUp(e))
				return;
			if (e.Button == MouseButtons.Right)
				ShowObjectMenu(e.X, e.Y);
		}

		// The wheel scrolls a zoomed X axis by a tenth of its view (at least one point).
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			double from, to;
			AxisX.GetScrollView(out from, out to);
			AxisX.Scroll(-Math.Sign(e.Delta) * Math.Max(1, Math.Round((to - from) / 10)));
		}

		// A right click: the active gallery names the object under the mouse; its command menu is shown and the choice sent to it.
		void ShowObjectMenu(int x, int y)
		{
			IGalleryTypeHitTest hit = GalleryAttributes as IGalleryTypeHitTest;
			IUIObject obj;
			PaintMarkBase pms = new PaintMarkBase { m_bDetecting = true, m_ptDetect = new Point(x, y) };
			if (hit == null || !hit.HitTest((int)Gallery, pms, x, y, out obj) || obj == null || obj.HitType != HitType.MoreMenu)
				return;
			int index = obj.GetCommandMenu();
			if (index >= 0)
				ShowCommandMenu(index, new Point(x, y), obj);
		}

		// The plot starts at the top pane's values; the gap above it is where the extension writes its labels.
		Rectangle IContainerX.PlotArea => MainPane.Visible ? Rectangle.FromLTRB(PlotArea.Left, MainPane.BoundingRectangle.Top, PlotArea.Right, PlotArea.Bottom) : PlotArea;

		object IContainerX.Window => this;

		// 4: the chart is in a designer.
		int IContainerX.Flags => DesignMode ? 4 : 0;

		CommandCollection IContainerX.Commands => Commands;

		bool IContainerX.ValidateSeriesGallery
		{
			get { return validateSeriesGallery; }
			set { validateSeriesGallery = value; }
		}

		IGalleryType IContainerX.GetGalleryObj(Gallery gallery)
		{
			return GetPlainGallery(gallery);
		}

		internal PlainGallery GetPlainGallery(Gallery gallery)
		{
			PlainGallery g;
			if (!plainGalleries.TryGetValue(gallery, out g))
				plainGalleries[gallery] = g = gallery == Gallery.HighLow ? new HighLow() : new PlainGallery(gallery);
			return g;
		}

		AttributesBase IContainerX.GetAttributesBase(int series, int point, object reserved)
		{
			PointAttributes p = Points.Find(series, point);
			SeriesAttributesCollection attrs = DisplayValues.GetSeriesAttributes();
			Color c = p != null && p.ShouldSerializeColor() ? p.Color : series >= 0 && series < attrs.Count ? attrs[series].Color : SeriesAttributes.Palette[Math.Max(series, 0) % SeriesAttributes.Palette.Length];
			return new AttributesBase { color = c };
		}

		Color[] IContainerX.GetPaletteColors()
		{
			return (Color[])SeriesAttributes.Palette.Clone();
		}

		void IContainerX.AddBar(IDockableBar bar, bool visible)
		{
			DockBar(bar, visible);
		}

		void IContainerX.RemoveBar(IDockableBar bar)
		{
			UndockBar(bar);
		}
	}
}
