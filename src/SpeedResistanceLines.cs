/*
 * Draws the line from the start point to the end point and finds where its extension meets the
 * left or right side of the paint rectangle. It then draws two rays from the start point, ending
 * one third and two thirds of the signed vertical span toward that meeting point. One pen serves
 * every line.
 */
using System;
using System.Drawing;
using System.Text;
using DravoTec.WinForms.Financial;
using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial
{
	public class SpeedResistanceLines : DrawingFeature
	{
		public SpeedResistanceLines()
		{
		}

		public SpeedResistanceLines(double startDateTime, double endDateTime) : base(startDateTime, endDateTime)
		{
		}

		public SpeedResistanceLines(DateTime startDateTime, DateTime endDateTime) : this(startDateTime.ToOADate(), endDateTime.ToOADate())
		{
		}

		internal override string BuildDefaultName()
		{
			return ((IResourceProvider)Owner.ParentChart).GetString("SpeedResistanceLines_Name");
		}

		protected override void IntPaint(IGraphicsEx gx, Rectangle r, bool hitTest)
		{
			double range;
			int edgeX;
			int edgeY;
			int x;
			Pen pen;
			pen = CreatePen(hitTest);
			gx.DrawLine(pen, this.startPoint.X, this.startPoint.Y, this.endPoint.X, this.endPoint.Y);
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
			// The signed span counts both end pixels: start Y 200 and edge Y 100 give -101.
			if (edgeY <= this.startPoint.Y)
			{
				range = -(this.startPoint.Y - edgeY + 1);
			}
			else
			{
				range = edgeY - this.startPoint.Y + 1;
			}

			int step = 1;
			while (step < 3)
			{
				// For that span, steps 1 and 2 give offsets of (int)(-33.67) = -33 and
				// (int)(-67.33) = -67, truncating toward zero.
				var y = this.startPoint.Y + (int)(range * step / 3.0);
				x = edgeX;
				// Rays that would leave the rectangle vertically are cut at its top or bottom by
				// clamping y and taking the matching x on the ray.
				if (y < r.Top || y > r.Bottom)
				{
					int mappedX = -1;
					int mappedY = Math.Max(y, r.Top);
					mappedY = Math.Min(mappedY, r.Bottom);
					DrawingFeature.PointOnLine(this.startPoint.X, this.startPoint.Y, x, y, ref mappedX, ref mappedY);
					x = mappedX;
					y = mappedY;
				}
				gx.DrawLine(pen, this.startPoint.X, this.startPoint.Y, x, y);
				step++;
			}
			pen.Dispose();
		}
	}
}
