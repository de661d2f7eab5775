/*
 * Draws the signal line from the start point to the end point, then three circles centred on the
 * end point whose radii are fixed fractions of that line's length. The signal pen is disposed
 * before the level pen is created, so only one pen is alive at a time.
 */
using System;
using System.Drawing;
using System.Text;
using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial
{
	public class FibonacciArcs : SignalDrawingFeature
	{
		private static double[] s_ArcRatios = new double[] { 0.382, 0.5, 0.618 };

		public FibonacciArcs()
		{
		}

		public FibonacciArcs(double startDateTime, double endDateTime) : base(startDateTime, endDateTime)
		{
		}

		/// <summary>
		/// DateTime anchors are turned into OLE Automation dates, so both overloads end up on the
		/// double-based base constructor.
		/// </summary>
		public FibonacciArcs(DateTime startDateTime, DateTime endDateTime) : this(startDateTime.ToOADate(), endDateTime.ToOADate())
		{
		}

		internal override string BuildDefaultName()
		{
			// The owning chart must implement IResourceProvider, or this cast throws
			// InvalidCastException; the name is read from its string resources by key.
			return ((IResourceProvider)Owner.ParentChart).GetString("FibonacciArcs_Name");
		}

		protected override void IntPaint(IGraphicsEx gx, Rectangle r, bool hitTest)
		{
			double length;
			int radius;
			Rectangle rectangle;
			Pen pen;
			rectangle = new Rectangle(0, 0, 0, 0);
			pen = CreateSignalPen(hitTest);
			gx.DrawLine(pen, this.startPoint.X, this.startPoint.Y, this.endPoint.X, this.endPoint.Y);
			pen.Dispose();
			pen = CreatePen(hitTest);
			length = DrawingFeature.GetSegmentLength(this.startPoint.X, this.startPoint.Y, this.endPoint.X, this.endPoint.Y);
			for (int i = 0; i < 3; i++)
			{
				// Radii are truncated to whole pixels: a 100-pixel line gives 38, 50 and 61. The
				// reused square is then centred on the end point with side 2 * radius.
				radius = (int)(length * s_ArcRatios[i]);
				rectangle.X = this.endPoint.X - radius;
				rectangle.Y = this.endPoint.Y - radius;
				rectangle.Height = (rectangle.Width = 2 * radius);
				gx.DrawEllipse(pen, rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
			}
			pen.Dispose();
		}
	}
}
