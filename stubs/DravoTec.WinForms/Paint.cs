// Stand-in for the chart core (DravoTec.WinForms): paint state, graphics wrapper, 3-D engine, plain galleries and paint helpers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms.Internal
{
	public interface IGraphicsEx : IDisposable
	{
		Graphics Graphics { get; }
		Region Clip { get; set; }
		void DrawLine(Pen pen, int x1, int y1, int x2, int y2);
		void DrawEllipse(Pen pen, int x, int y, int width, int height);
		void DrawRectangle(Pen pen, Rectangle r);
		void FillRectangle(Brush brush, Rectangle r);
		void FillPolygon(Brush brush, Point[] points);
		void DrawString(string s, Font font, Brush brush, float x, float y, StringFormat format);
		SizeF MeasureString(string s, Font font);
	}

	public class GraphicsEx : IGraphicsEx
	{
		readonly Graphics g;

		public GraphicsEx(Graphics g)
		{
			this.g = g;
		}

		public Graphics Graphics => g;

		// The bounds of the last figure drawn, for PaintMarkBase.DetectCheck.
		internal Rectangle LastBounds;

		// As in GDI+, the getter hands out a copy: changing it does not change the clip.
		public Region Clip
		{
			get { return g.Clip; }
			set { g.Clip = value; }
		}

		public void DrawLine(Pen pen, int x1, int y1, int x2, int y2)
		{
			g.DrawLine(pen, x1, y1, x2, y2);
			LastBounds = Rectangle.FromLTRB(Math.Min(x1, x2), Math.Min(y1, y2), Math.Max(x1, x2) + 1, Math.Max(y1, y2) + 1);
		}

		public void DrawEllipse(Pen pen, int x, int y, int width, int height)
		{
			g.DrawEllipse(pen, x, y, width, height);
			LastBounds = new Rectangle(x, y, width + 1, height + 1);
		}

		public void DrawRectangle(Pen pen, Rectangle r)
		{
			g.DrawRectangle(pen, r);
			LastBounds = new Rectangle(r.X, r.Y, r.Width + 1, r.Height + 1);
		}

		public void FillRectangle(Brush brush, Rectangle r)
		{
			g.FillRectangle(brush, r);
			LastBounds = r;
		}

		public void FillPolygon(Brush brush, Point[] points)
		{
			g.FillPolygon(brush, points);
			using (GraphicsPath path = new GraphicsPath())
			{
				path.AddPolygon(points);
				LastBounds = Rectangle.Round(path.GetBounds());
			}
		}

		public void DrawString(string s, Font font, Brush brush, float x, float y, StringFormat format)
		{
			g.DrawString(s, font, brush, x, y, format);
		}

		public SizeF MeasureString(string s, Font font)
		{
			return g.MeasureString(s, font);
		}

		public void Dispose()
		{
			g.Dispose();
		}
	}

	public struct Point3D
	{
		public int x;
		public int y;
		public int z;
	}

	[Flags]
	public enum Flag3D
	{
		None = 0,
		Border = 1,
	}

	[Flags]
	public enum Face
	{
		None = 0,
		Front = 0x00010000,
	}

	[Flags]
	public enum AttributesFlags
	{
		None = 0,
		Border = 0x02000000,
	}

	public enum Highlight_Sight
	{
		None = 0,
		Detecting = 1,
	}

	public class AttributesBase
	{
		public Color color;
	}

	// The 3-D engine: plain 2-D figures, a depth z draws the box's top and side shifted by z.
	public class Engine3D
	{
		public void Cuboid(IGraphicsEx gx, Point3D p1, Point3D p2, Brush brush, Pen pen, Brush brushSide, Face faces, Flag3D flags)
		{
			Rectangle r = Rectangle.FromLTRB(Math.Min(p1.x, p2.x), Math.Min(p1.y, p2.y), Math.Max(p1.x, p2.x), Math.Max(p1.y, p2.y));
			int z = Math.Max(p1.z, p2.z);
			if (z > 0)
			{
				Point[] side = { new Point(r.Left, r.Top), new Point(r.Left + z, r.Top - z), new Point(r.Right + z, r.Top - z), new Point(r.Right + z, r.Bottom - z), new Point(r.Right, r.Bottom), new Point(r.Right, r.Top) };
				gx.FillPolygon(brushSide ?? brush, side);
			}
			if (brush != null)
				gx.FillRectangle(brush, r);
			if (pen != null && (flags & Flag3D.Border) != 0)
				gx.DrawRectangle(pen, r);
		}
	}

	public class PaintMarkBase
	{
		public IGraphicsEx m_gx;
		public Engine3D m_engine3D = new Engine3D();
		public HighlightManager m_highlightManager = new HighlightManager();
		public HighlightModes m_modeHighlight;
		public int m_highlightedSeries = -1;
		public int m_firstSeries;
		public int m_lastSeries;
		public int m_currentSeries;
		public int m_currentSeriesAttributes;
		public int m_seriesSign = 1;
		public int m_firstPoint;
		public int m_lastPoint;
		public int m_currentPoint;
		// Pixels: y of the value, x of the point's slot start, and the distance between points.
		public int m_xyValue;
		public int m_xyIndex;
		public int m_xyDist;
		public Point3D m_p3DMarker;
		public Brush m_brushFill;
		public Pen m_penBorder;
		public AttributesBase m_attributesThis;
		public AttributesFlags m_flags;
		public bool m_bDetecting;
		public Point m_ptDetect;
		// For the plain galleries: the value scale of the series being painted.
		internal Axis m_axisY;
		// The bar width in percent of the distance between points (SeriesAttributes.Volume).
		internal int m_volume = 60;

		public bool IsFlag(AttributesFlags flag)
		{
			return (m_flags & flag) != 0;
		}

		// In detecting mode: whether the figure drawn last covers the point looked for.
		public bool DetectCheck()
		{
			GraphicsEx g = m_gx as GraphicsEx;
			return m_bDetecting && g != null && Rectangle.Inflate(g.LastBounds, 2, 2).Contains(m_ptDetect);
		}

		// True when series is dimmed because another one is highlighted; m_attributesThis is dimmed then.
		public bool DimOrHighlight(int series, int point, bool legend)
		{
			if (m_highlightedSeries < 0 || series == m_highlightedSeries)
				return false;
			HighlightManager.ApplyHighlight(m_attributesThis, HighlightState.Dimmed);
			return true;
		}

		public void ApplyHighlight(HighlightState state)
		{
			HighlightManager.ApplyHighlight(m_attributesThis, state);
		}

		public void CreateGDIObjects(bool detecting)
		{
			Color c = m_attributesThis != null ? m_attributesThis.color : Color.Black;
			m_brushFill = new SolidBrush(c);
			m_penBorder = new Pen(detecting ? Color.Black : ControlPaint.Dark(c));
		}
	}
}

namespace DravoTec.WinForms
{
	public delegate void GetTipEventHandler(object sender, GetTipEventArgs e);

	public class GetTipEventArgs : EventArgs
	{
		public GetTipEventArgs(int series, int point, string text)
		{
			Series = series;
			Point = point;
			Text = text;
		}

		public int Series { get; }
		public int Point { get; }
		public string Text { get; set; }
	}

	public delegate void AxisEventHandler(object sender, AxisEventArgs e);

	public class AxisEventArgs : EventArgs
	{
		public AxisEventArgs(Axis axis)
		{
			Axis = axis;
		}

		public Axis Axis { get; }
	}

	public static class AdornmentPainter
	{
		// Paints onto g, at its origin, the chart background that lies behind rect (chart coordinates).
		public static void Draw(Graphics g, Rectangle rect, Chart chart)
		{
			using (Brush b = new SolidBrush(chart.BackColor))
				g.FillRectangle(b, 0, 0, rect.Width, rect.Height);
		}

		public static void Draw(Graphics g, Rectangle rect, Chart chart, Brush brush)
		{
			g.FillRectangle(brush, 0, 0, rect.Width, rect.Height);
		}
	}
}

namespace DravoTec.WinForms.Galleries
{
	// The chart's own plain galleries, drawn point by point from the PaintMarkBase the chart fills.
	public class PlainGallery : IGalleryType
	{
		readonly Gallery kind;
		int lastSeries = -1, lastPoint = -1, lastX, lastY;
		readonly List<int> group = new List<int>();

		public PlainGallery(Gallery kind)
		{
			this.kind = kind;
		}

		public Gallery Kind => kind;

		public void Reset()
		{
			lastSeries = lastPoint = -1;
			group.Clear();
		}

		public virtual int GetNumSeries(int nGallery)
		{
			return kind == Gallery.OpenHighLowClose || kind == Gallery.Candlestick ? 4 : 1;
		}

		public GalleryProp GetProperties(int nGallery)
		{
			return 0;
		}

		public object GetAttr(int nGallery, GalleryAttribute nAttr, object param, PaintMarkBase pms)
		{
			return null;
		}

		public void Paint(int nGallery, PaintMarkBase pms, out int pnChangeSeries, out int pnChangePoint)
		{
			pnChangeSeries = 0;
			pnChangePoint = 1;
			IGraphicsEx gx = pms.m_gx;
			int x = pms.m_xyIndex + pms.m_xyDist / 2, y = pms.m_xyValue;
			int half = Math.Max(1, pms.m_xyDist * 3 / 10);
			bool joined = pms.m_currentSeries == lastSeries && pms.m_currentPoint == lastPoint + 1;
			switch (kind)
			{
				case Gallery.Lines:
					if (joined)
						gx.DrawLine(pms.m_penBorder, lastX, lastY, x, y);
					break;
				case Gallery.Area:
					if (joined)
					{
						int b = BasePixel(pms);
						gx.FillPolygon(pms.m_brushFill, new[] { new Point(lastX, b), new Point(lastX, lastY), new Point(x, y), new Point(x, b) });
					}
					break;
				case Gallery.Bar:
					{
						int b = BasePixel(pms);
						half = Math.Max(1, pms.m_xyDist * pms.m_volume / 200);
						Rectangle r = Rectangle.FromLTRB(x - half, Math.Min(y, b), x + half, Math.Max(y, b));
						gx.FillRectangle(pms.m_brushFill, r);
						gx.DrawRectangle(pms.m_penBorder, r);
					}
					break;
				default:
					if (pms.m_currentSeries == pms.m_firstSeries)
						group.Clear();
					group.Add(y);
					if (pms.m_currentSeries == pms.m_lastSeries && group.Count >= 2)
						PaintGroup(pms, x, half);
					break;
			}
			lastSeries = pms.m_currentSeries;
			lastPoint = pms.m_currentPoint;
			lastX = x;
			lastY = y;
		}

		// group holds the pixels of low, (open,) close, high: the series order of a financial chart.
		void PaintGroup(PaintMarkBase pms, int x, int half)
		{
			IGraphicsEx gx = pms.m_gx;
			int n = group.Count, low = group[0], high = group[n - 1];
			int open = n >= 4 ? group[1] : -1, close = n >= 3 ? group[n - 2] : -1;
			HighLow hl = this as HighLow;
			if (hl != null)
			{
				close = n > CloseIndex(hl) + 1 ? group[CloseIndex(hl)] : -1;
				open = -1;
			}
			if (kind == Gallery.Candlestick && open >= 0)
			{
				gx.DrawLine(pms.m_penBorder, x, high, x, low);
				Rectangle body = Rectangle.FromLTRB(x - half, Math.Min(open, close), x + half, Math.Max(open, close) + 1);
				// A falling day (close under open, so a larger pixel) is filled, a rising one hollow.
				if (close > open)
					gx.FillRectangle(pms.m_brushFill, body);
				else
					gx.FillRectangle(Brushes.White, body);
				gx.DrawRectangle(pms.m_penBorder, body);
				return;
			}
			gx.DrawLine(pms.m_penBorder, x, high, x, low);
			if (open >= 0)
				gx.DrawLine(pms.m_penBorder, x - half, open, x, open);
			if (close >= 0)
				gx.DrawLine(pms.m_penBorder, x, close, x + half, close);
		}

		static int CloseIndex(HighLow hl)
		{
			return hl.HighLowClose4Series ? 2 : 1;
		}

		static int BasePixel(PaintMarkBase pms)
		{
			Axis a = pms.m_axisY;
			return a.ValueToPixel(Math.Min(Math.Max(0, a.Min), a.Max));
		}
	}

	public class HighLow : PlainGallery
	{
		public HighLow() : base(Gallery.HighLow)
		{
		}

		// With 4 series (low, open, close, high) the open is skipped; otherwise low, close, high.
		public bool HighLowClose4Series { get; set; }

		public override int GetNumSeries(int nGallery)
		{
			return HighLowClose4Series ? 4 : 3;
		}
	}
}
