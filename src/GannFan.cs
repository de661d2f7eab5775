/*
 * Fans nine rays from the start point to the left or right side of the paint rectangle and labels
 * each one. Each ray rises or falls by the horizontal distance to that side times a fixed ratio.
 * The end point only picks the side and whether the rays go up or down; it does not change their
 * slopes. Labels and ratios are paired by index in two static arrays set up by the static
 * constructor.
 */
using System;
using System.Drawing;
using System.Text;
using DravoTec.WinForms.Financial;
using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial
{
	public class GannFan : DrawingFeature
	{
		private static string[] s_LabelsArray;

		private static double[] s_RatioValues;

		public GannFan()
		{
		}

		public GannFan(double startDateTime, double endDateTime) : base(startDateTime, endDateTime)
		{
		}

		public GannFan(DateTime startDateTime, DateTime endDateTime) : this(startDateTime.ToOADate(), endDateTime.ToOADate())
		{
		}

		internal override string BuildDefaultName()
		{
			return ((IResourceProvider)Owner.ParentChart).GetString("GannFan_Name");
		}

		protected override void IntPaint(IGraphicsEx gx, Rectangle r, bool hitTest)
		{
			double direction;
			int distance;
			int edge;
			// Direction is 1 when the end point's Y is not greater than the start's, so the rays
			// move toward smaller Y; otherwise they move toward larger Y.
			if (this.startPoint.Y >= this.endPoint.Y)
			{
				direction = 1;
			}
			else
			{
				direction = -1;
			}
			var pen = CreatePen(hitTest);
			var brush = CreateTextBrush(hitTest);
			var font = CreateTextFont();
			if (this.startPoint.X <= this.endPoint.X)
			{
				edge = r.Right;
				// Distance counts both end pixels. Start X 100 and right edge 499 give 400, so the
				// ray with ratio 1.0 ends at start Y minus 400 when direction is 1.
				distance = edge - this.startPoint.X + 1;
			}
			else
			{
				edge = r.Left;
				distance = this.startPoint.X - edge + 1;
			}
			for (var i = 0; i < 9; i++)
			{
				var y = (int)(this.startPoint.Y - distance * direction * s_RatioValues[i]);
				var x = edge;
				// A ray that leaves the rectangle vertically is cut at the top or bottom edge by
				// clamping y and taking the matching x on the ray.
				if (y < r.Top || y > r.Bottom)
				{
					var mappedX = -1;
					var mappedY = Math.Max(y, r.Top);
					mappedY = Math.Min(mappedY, r.Bottom);
					DrawingFeature.PointOnLine(this.startPoint.X, this.startPoint.Y, x, y, ref mappedX, ref mappedY);
					x = mappedX;
					y = mappedY;
				}
				gx.DrawLine(pen, this.startPoint.X, this.startPoint.Y, x, y);
				int labelPosition;
				if (i % 2 == 0)
				{
					labelPosition = 50;
				}
				else
				{
					labelPosition = 60;
				}
				DrawingFeature.DrawLabelAt(gx, s_LabelsArray[i], font, brush, this.startPoint.X, this.startPoint.Y, x, y, labelPosition);
			}
			pen.Dispose();
			brush.Dispose();
			font.Dispose();
		}

		static GannFan()
		{
			GannFan.s_LabelsArray = new string[]
			{
				"8x1",
				"4x1",
				"3x1",
				"2x1",
				"1x1",
				"1x2",
				"1x3",
				"1x4",
				"1x8"
			};
			GannFan.s_RatioValues = new double[]
			{
				0.1007845609029,
				0.2679491924311,
				0.3394542588634,
				0.4931454260313,
				1.0,
				2.027799401989,
				2.945905004546,
				3.732050807569,
				7.595754112725
			};
		}
	}
}
