/*
 * Draws five horizontal lines between the start and end X: the top and bottom pixel bounds of the
 * data between the two anchor indices, their centre, and the two quarter levels between the centre
 * and each bound. No line uses the signal pen.
 */
using System;
using System.Drawing;
using System.Text;
using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial
{
	public class QuadrantLines : SignalDrawingFeature
	{
		public QuadrantLines()
		{
		}

		public QuadrantLines(double startDateTime, double endDateTime) : base(startDateTime, endDateTime)
		{
		}

		public QuadrantLines(DateTime startDateTime, DateTime endDateTime) : this(startDateTime.ToOADate(), endDateTime.ToOADate())
		{
		}

		internal override string BuildDefaultName()
		{
			return ((IResourceProvider)Owner.ParentChart).GetString("QuadrantLines_Name");
		}

		protected override void IntPaint(IGraphicsEx gx, Rectangle r, bool hitTest)
		{
			int top;
			int bottom;
			int maxX;
			int minX;
			int center;
			int level;
			var pen = CreatePen(hitTest);
			this.GetPixelBounds(this.startIndex, this.endIndex, out maxX, out top, out minX, out bottom);
			// Integer division truncates: top 100 and bottom 400 give a centre of 250 and quarter
			// levels of 175 and 325.
			center = (top + bottom) / 2;
			gx.DrawLine(pen, this.startPoint.X, center, this.endPoint.X, center);
			pen.Dispose();
			pen = CreatePen(hitTest);
			gx.DrawLine(pen, this.startPoint.X, top, this.endPoint.X, top);
			gx.DrawLine(pen, this.startPoint.X, bottom, this.endPoint.X, bottom);
			level = (top + center) / 2;
			gx.DrawLine(pen, this.startPoint.X, level, this.endPoint.X, level);
			level = (bottom + center) / 2;
			gx.DrawLine(pen, this.startPoint.X, level, this.endPoint.X, level);
			pen.Dispose();
		}
	}
}
