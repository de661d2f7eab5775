/*
 * Draws vertical lines across the full height of the paint rectangle at X-axis values. The values
 * step forward from the earlier anchor by growing gaps of 1, 2, 3, 5, 8 and so on. The first line
 * uses the signal pen and every later one the level pen.
 */
using System;
using System.Drawing;
using System.Text;
using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial
{
	public class FibonacciTimeZones : SignalDrawingFeature
	{
		public FibonacciTimeZones()
		{
		}

		public FibonacciTimeZones(double startDateTime, double endDateTime) : base(startDateTime, endDateTime)
		{
		}

		public FibonacciTimeZones(DateTime startDateTime, DateTime endDateTime) : this(startDateTime.ToOADate(), endDateTime.ToOADate())
		{
		}

		internal override string BuildDefaultName()
		{
			return ((IResourceProvider)Owner.ParentChart).GetString("FibonacciTimeZones_Name");
		}

		protected override void IntPaint(IGraphicsEx gx, Rectangle r, bool hitTest)
		{
			int step;
			int nextStep;
			int top;
			int bottom;
			bool levelPenSet;
			double start;
			double end;
			Pen pen;
			step = 1;
			nextStep = 2;
			levelPenSet = false;
			pen = CreateSignalPen(hitTest);
			top = r.Top;
			bottom = r.Bottom;
			int right = r.Right;
			// Order the indices so the walk moves left to right however the feature was drawn.
			if (this.StartX > this.EndX)
			{
				start = this.endIndex;
				end = this.startIndex;
			}
			else
			{
				start = this.startIndex;
				end = this.endIndex;
			}
			double value = (int)start;
			while (value <= end)
			{
				// Each line sits one unit past its value: starting from value 10, lines land at
				// 11, 12, 14, 17 and 22. Drawing stops once a line would pass the right edge or
				// the value passes the later anchor.
				var pixel = Owner.XAxis.ValueToPixel(value + 1);
				if (pixel > right)
				{
					break;
				}
				gx.DrawLine(pen, pixel, top, pixel, bottom);
				if (!levelPenSet)
				{
					pen.Dispose();
					pen = CreatePen(hitTest);
					levelPenSet = true;
				}
				value += step;
				int previousStep = step;
				step = nextStep;
				// Each new gap is the sum of the previous two.
				nextStep = nextStep + previousStep;
			}
			pen.Dispose();
		}
	}
}
