/*
 * Draws a single straight line from the start point to the end point with the feature's pen.
 */
using System;
using System.Drawing;
using System.Text;
using DravoTec.WinForms.Financial;
using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial
{
	public class TrendLine : DrawingFeature
	{
		public TrendLine()
		{
		}

		public TrendLine(double startDateTime, double endDateTime) : base(startDateTime, endDateTime)
		{
		}

		public TrendLine(DateTime startDateTime, DateTime endDateTime) : this(startDateTime.ToOADate(), endDateTime.ToOADate())
		{
		}

		/// <summary>
		/// Anchors the line on explicit prices rather than going through the date-only base
		/// constructor. It sets both prices and both X values itself, selects the CustomPrice
		/// series and sets the free-draw flag.
		/// </summary>
		public TrendLine(double startPrice, double endPrice, double startDateTime, double endDateTime)
		{
			this.startPriceValue = startPrice;
			this.endPriceValue = endPrice;
			this.startXValue = startDateTime;
			this.endXValue = endDateTime;
			this.drawSeriesValue = DrawSeries.CustomPrice;
			this.freeDraw = true;
		}

		/// <summary>
		/// DateTime anchors are turned into OLE Automation dates and passed on to the price
		/// constructor.
		/// </summary>
		public TrendLine(double startPrice, double endPrice, DateTime startDateTime, DateTime endDateTime) : this(startPrice, endPrice, startDateTime.ToOADate(), endDateTime.ToOADate())
		{
		}

		internal override string BuildDefaultName()
		{
			// The owning chart must implement IResourceProvider, or this cast throws
			// InvalidCastException.
			return ((IResourceProvider)Owner.ParentChart).GetString("TrendLine_Name");
		}

		protected override void IntPaint(IGraphicsEx gx, Rectangle r, bool hitTest)
		{
			Pen pen = CreatePen(hitTest);
			gx.DrawLine(pen, this.startPoint.X, this.startPoint.Y, this.endPoint.X, this.endPoint.Y);
			pen.Dispose();
		}
	}
}
