/*
 * Draws the signal line and finds where its extension meets the left or right side of the paint
 * rectangle. From the start point it then fans three rays toward that side, each ending at a fixed
 * fraction of the vertical span up to that meeting point. Rays that would leave the rectangle
 * vertically are shortened at its top or bottom edge.
 */
using System;
using System.Drawing;
using System.Text;
using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial
{
	public class FibonacciFan : SignalDrawingFeature
	{
		private static double[] s_FanRatios = new double[] { 0.382, 0.5, 0.618 };

		public FibonacciFan()
		{
		}

		public FibonacciFan(double startDateTime, double endDateTime) : base(startDateTime, endDateTime)
		{
		}

		public FibonacciFan(DateTime startDateTime, DateTime endDateTime) : this(startDateTime.ToOADate(), endDateTime.ToOADate())
		{
		}

		internal override string BuildDefaultName()
		{
			return ((IResourceProvider)Owner.ParentChart).GetString("FibonacciFan_Name");
		}

		protected override void IntPaint(IGraphicsEx gx, Rectangle r, bool hitTest)
		{
			double range;
			int edgeX;
			int edgeY;
			int x;
			int mappedX;
			Pen pen;
			pen = CreateSignalPen(hitTest);
			gx.DrawLine(pen, this.startPoint.X, this.startPoint.Y, this.endPoint.X, this.endPoint.Y);
			pen.Dispose();
			pen = CreatePen(hitTest);
			// The fan opens toward the side the end point lies on; when both X values are equal it
			// opens to the right.
			if (this.startPoint.X <= this.endPoint.X)
			{
				edgeX = r.Right;
			}
			else
			{
				edgeX = r.Left;
			}
			edgeY = -1;
			DrawingFeature.PointOnLine(this.startPoint.X, this.startPoint.Y, this.endPoint.X, this.endPoint.Y, ref edgeX, ref edgeY);
			// Range keeps the sign of the direction and counts both end pixels. Start Y 200 and
			// edge Y 100 give -101, so the 0.382 ray ends at 200 + (int)(-38.58) = 162.
			if (edgeY <= this.startPoint.Y)
			{
				range = -(this.startPoint.Y - edgeY + 1);
			}
			else
			{
				range = edgeY - this.startPoint.Y + 1;
			}
			for (int i = 0; i < 3; i++)
			{
				int y = this.startPoint.Y + (int)(range * s_FanRatios[i]);
				x = edgeX;
				// Clamp y into the rectangle and take the x where the ray reaches that clamped
				// height, so the line stops at the top or bottom edge.
				if (y < r.Top || y > r.Bottom)
				{
					mappedX = -1;
					int mappedY = Math.Max(y, r.Top);
					mappedY = Math.Min(mappedY, r.Bottom);
					DrawingFeature.PointOnLine(this.startPoint.X, this.startPoint.Y, x, y, ref mappedX, ref mappedY);
					x = mappedX;
					y = mappedY;
				}
				gx.DrawLine(pen, this.startPoint.X, this.startPoint.Y, x, y);
			}
			pen.Dispose();
		}
	}
}
