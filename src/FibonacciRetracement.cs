/*
 * Draws the signal line and six horizontal levels between the start and end X, each with a
 * percentage label. Each level sits at a fraction of the vertical distance, measured from the end
 * point back toward the start point. The fractions and labels are two static arrays, paired by
 * index and filled by the static constructor.
 */
using System;
using System.Drawing;
using System.Text;
using DravoTec.WinForms.Financial;
using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial
{
	public class FibonacciRetracement : SignalDrawingFeature
	{
		private static double[] s_RatioNumbers;

		private static string[] s_RatioText;

		public FibonacciRetracement()
		{
		}

		public FibonacciRetracement(double startDateTime, double endDateTime) : base(startDateTime, endDateTime)
		{
		}

		public FibonacciRetracement(DateTime startDateTime, DateTime endDateTime) : this(startDateTime.ToOADate(), endDateTime.ToOADate())
		{
		}

		internal override string BuildDefaultName()
		{
			return ((IResourceProvider)Owner.ParentChart).GetString("FibonacciRetracement_Name");
		}

		protected override void IntPaint(IGraphicsEx gx, Rectangle r, bool hitTest)
		{
			double range = 0;
			Pen pen = CreateSignalPen(hitTest);
			var levelPen = CreatePen(hitTest);
			var brush = CreateTextBrush(hitTest);
			var font = CreateTextFont();
			gx.DrawLine(pen, this.startPoint.X, this.startPoint.Y, this.endPoint.X, this.endPoint.Y);
			int left = this.startPoint.X;
			int right = this.endPoint.X;
			// Range is signed so levels move from the end point toward the start point. Start Y
			// 300 and end Y 100 give 201, which puts 0% at 100, 50% at 200 and 100% at 301.
			if (this.startPoint.Y <= this.endPoint.Y)
			{
				range = -(this.endPoint.Y - this.startPoint.Y + 1);
			}
			else
			{
				range = this.startPoint.Y - this.endPoint.Y + 1;
			}
			for (var i = 0; i < 6; i++)
			{
				var top = this.endPoint.Y + (int)(range * FibonacciRetracement.s_RatioNumbers[i]);
				// The outermost levels, indices 0 and 5, reuse the signal pen, so it is disposed
				// only after the loop.
				gx.DrawLine((i == 0 || i == 5) ? pen : levelPen, left, top, right, top);
				DrawingFeature.DrawLabelAt(gx, FibonacciRetracement.s_RatioText[i], font, brush, left, top, right, top + 2, 85);
			}
			pen.Dispose();
			levelPen.Dispose();
			brush.Dispose();
			font.Dispose();
		}

		static FibonacciRetracement()
		{
			// IntPaint loops six times, so both arrays must keep six entries in matching order.
			FibonacciRetracement.s_RatioNumbers = new double[]
			{
				0.0,
				0.236,
				0.382,
				0.5,
				0.618,
				1.0
			};
			FibonacciRetracement.s_RatioText = new string[]
			{
				"0%",
				"23.6%",
				"38.2%",
				"50.0%",
				"61.8%",
				"100%"
			};
		}
	}
}
