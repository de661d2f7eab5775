/*
 * Paints horizontal levels between the start and end X, derived from the pixel bounds of the data
 * between the two anchor indices. PaintTironeLevels serves both this midpoint layout and the mean
 * layout of the derived class, chosen by its flag. The centre line uses the signal pen and the
 * other levels the level pen.
 */
using System;
using System.Drawing;
using System.Text;
using DravoTec.WinForms.Financial;
using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial
{
	public class MidpointTironeLevels : SignalDrawingFeature
	{
		public MidpointTironeLevels()
		{
		}

		public MidpointTironeLevels(double startDateTime, double endDateTime) : base(startDateTime, endDateTime)
		{
		}

		public MidpointTironeLevels(DateTime startDateTime, DateTime endDateTime) : this(startDateTime.ToOADate(), endDateTime.ToOADate())
		{
		}

		protected void PaintTironeLevels(bool bMidPoint, IGraphicsEx gx, Rectangle r, bool hitTest)
		{
			int top;
			int bottom;
			int maxX;
			int minX;
			int level;
			int center;
			this.GetPixelBounds(this.startIndex, this.endIndex, out maxX, out top, out minX, out bottom);
			if (bMidPoint)
			{
				// For the midpoint centre, top 100 and bottom 400 give -150 + 400 = 250. The two
				// inner levels below then land at 200 and 300, one third from each bound.
				center = (top - bottom) / 2 + bottom;
			}
			else
			{
				// The mean centre averages both bounds with the end point's Y: 100, 400 and 250
				// give 250. The four levels below then fall at -50, 100, 400 and 550, and integer
				// division truncates toward zero throughout.
				center = (top + bottom + this.endPoint.Y) / 3;
			}
			var pen = CreateSignalPen(hitTest);
			gx.DrawLine(pen, this.startPoint.X, center, this.endPoint.X, center);
			pen.Dispose();
			pen = CreatePen(hitTest);
			if (bMidPoint)
			{
				level = top - (top - bottom) / 3;
				gx.DrawLine(pen, this.startPoint.X, level, this.endPoint.X, level);
				level = bottom + (top - bottom) / 3;
				gx.DrawLine(pen, this.startPoint.X, level, this.endPoint.X, level);
			}
			else
			{
				level = center + (top - bottom);
				gx.DrawLine(pen, this.startPoint.X, level, this.endPoint.X, level);
				level = center * 2 - bottom;
				gx.DrawLine(pen, this.startPoint.X, level, this.endPoint.X, level);
				level = center * 2 - top;
				gx.DrawLine(pen, this.startPoint.X, level, this.endPoint.X, level);
				level = center - (top - bottom);
				gx.DrawLine(pen, this.startPoint.X, level, this.endPoint.X, level);
			}
			pen.Dispose();
		}

		internal override string BuildDefaultName()
		{
			return ((IResourceProvider)Owner.ParentChart).GetString("MidpointTironeLevels_Name");
		}

		protected override void IntPaint(IGraphicsEx gx, Rectangle r, bool hitTest)
		{
			this.PaintTironeLevels(true, gx, r, hitTest);
		}
	}
}
