namespace DravoTec.WinForms.Financial
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Drawing.Drawing2D;

	using DravoTec.WinForms;
	using DravoTec.WinForms.Internal;
	using DravoTec.WinForms.Financial.Internal;

	/// <summary>
	/// This is a base class for all drawing features.
	/// </summary>
	public abstract class DrawingFeature : PropertyGridCustomizer, IPersistable
	{
		private const SourceData defaultDataSeries = SourceData.ClosePrice;
		internal const int HitTolerance = 4;

		internal Analytical Owner;
		internal string customName = String.Empty;
		internal bool freeDraw;

		internal bool visible = true;

		private Line lineValue;
		internal double startPriceValue;
		internal double endPriceValue;
		internal double startXValue;
		internal double endXValue;

		internal bool dirty = true;

		internal bool recalcPending = true;

		internal SourceData dataSeriesValue = defaultDataSeries;

		internal DrawSeries drawSeriesValue = DrawSeries.ClosePrice;

		private double currentStartPrice;
		private double currentEndPrice;
		private double currentStartX;
		private double currentEndX;
		internal int startIndex;
		internal int endIndex;

		internal Point startPoint = Point.Empty;
		internal Point endPoint = Point.Empty;

		private bool highlightForced = false;

		/// <summary>
		/// Creates a default <see cref="DrawingFeature"/>.
		/// </summary>
		public DrawingFeature()
		{
			this.customName = String.Empty;
			this.startPoint = Point.Empty;
			this.endPoint = Point.Empty;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DrawingFeature"/> class.
		/// </summary>
		/// <param name="startDateTime">Start date.</param>
		/// <param name="endDateTime">End date.</param>
		public DrawingFeature(double startDateTime, double endDateTime) : this()
		{
			this.startXValue = startDateTime;
			this.endXValue = endDateTime;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DrawingFeature"/> class.
		/// </summary>
		/// <param name="startDateTime">Start date.</param>
		/// <param name="endDateTime">End date.</param>
		public DrawingFeature(DateTime startDateTime, DateTime endDateTime) : this(startDateTime.ToOADate(), endDateTime.ToOADate())
		{
		}

		internal abstract string BuildDefaultName();

		internal virtual void ApplyLineAmbient()
		{
			if (IsAttached && Owner.IsAttached && Owner.ParentChart.IsAttached && lineValue != null)
			{
				((IRequiresAmbient)lineValue).SetAmbient(Owner.ParentChart.Ambient);
			}
		}

		internal virtual void Attach(Analytical a)
		{
			Owner = a;
			ApplyLineAmbient();
		}

		internal virtual void Detach()
		{
			this.Visible = false;
			this.Owner = null;
		}

		internal bool IsAttached
		{
			get
			{
				return this.Owner != null;
			}
		}

		internal virtual void UpdateVisibility()
		{
			if (this.IsAttached)
				if (this.Owner.IsActive)
				{
					this.Owner.RepaintAmbient();
					this.Owner.LegendBox.Invalidate();
				}
		}

		/// <summary>
		/// Returns a <see cref="Pen"/> instance using the specified <c>Line</c> object.
		/// </summary>
		/// <remarks>
		/// Note that default <c>Line.Color and Line.Width</c> values provide the best look, using other values may cause strange things.
		/// </remarks>
		protected internal Pen CreatePen(bool bDetect)
		{
			return CreatePen(this.Line.Style, bDetect);
		}

		/// <summary>
		/// Returns a <see cref="Pen"/> instance using the specified <c>Line</c> object.
		/// </summary>
		/// <remarks>
		/// Note that default <c>Line.Color and Line.Width</c> values provide the best look, using other values may cause strange things.
		/// </remarks>
		protected internal Pen CreatePen(DashStyle style, bool bDetect)
		{
			Line line = this.Line;
			return this.CreatePen(line.Color, line.Width, style, line.StartCap, line.EndCap, bDetect);
		}

		private Pen CreatePen(Color color, int width, DashStyle style, LineCap startCap, LineCap endCap, bool bDetect)
		{
			Pen pen;
			if (bDetect)
				pen = new Pen(Color.Black, (float)width + 4);
			else
			{
				pen = new Pen(color, width);
				pen.DashStyle = style;
			}

			pen.StartCap = startCap;
			pen.EndCap = endCap;

			return pen;
		}

		/// <summary>
		/// Returns a <see cref="Brush"/> instance using the <c>Text.Color</c> value.
		/// </summary>
		protected internal Brush CreateTextBrush(bool bDetect)
		{
			Color color;
			if (bDetect)
				color = Color.Black;
			else
				color = this.Line.Color;

			return new SolidBrush(color);
		}

		/// <summary>
		/// Returns a <see cref="Font"/> instance based on the default font name and size, using the <c>Text.Font.Style</c> value.
		/// </summary>
		protected internal Font CreateTextFont()
		{
			return new Font("Arial", 8);
		}

		protected internal virtual bool IsHit(Point pt, Rectangle r)
		{
			if (!Visible)
				return false;

			Bitmap bmp = new Bitmap(1, 1);
			bmp.SetPixel(0, 0, Color.White);
			Graphics g = Graphics.FromImage(bmp);
			g.TranslateTransform(-pt.X, -pt.Y);
			IGraphicsEx gx = new GraphicsEx(g);

			Recalculate();
			this.IntPaint(gx, r, true);

			Color color = bmp.GetPixel(0, 0);
			bool bHit = (color.R != 255 || color.G != 255 || color.B != 255);

			bmp.Dispose();
			gx.Dispose();

			return bHit;
		}

		/// <devdoc>
		/// Subclasses must to provide implementation for this method.
		/// </devdoc>
		protected abstract void IntPaint(IGraphicsEx gx, Rectangle r, bool hitTest);

		/// <summary>
		/// Renders this drawing feature using the specified graphics context and client rectangle.
		/// </summary>
		protected internal virtual void Paint(IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY)
		{
			if (!Visible)
				return;

			Recalculate();

			if (startPoint.Equals(endPoint))
				return;

			IntPaint(gx, r, false);
		}

		/// <summary>
		/// Returns <b>true</b> if the feature has to be recalculated, otherwise <b>false</b>.
		/// </summary>
		internal virtual bool IsDirty
		{
			get
			{
				return dirty;
			}

			set
			{
				this.dirty = value;
				if (value)
					this.recalcPending = value;
			}
		}

		internal virtual bool NeedRecalc
		{
			get
			{
				return this.recalcPending;
			}
			set
			{
				this.recalcPending = value;
			}
		}

		internal virtual bool HasSeriesData(int count)
		{
			if (IsFreeDraw)
				return true;

			DataBindingSettings settings = Owner.ParentChart.DataBindingSettings;

			switch (this.DataSeries) 
			{
				case SourceData.LowPrice:
					return settings.HasLowSeriesData;
				case SourceData.OpenPrice:
					return settings.HasOpenSeriesData;
				case SourceData.ClosePrice:
					return settings.HasCloseSeriesData;				
				case SourceData.HighPrice:
					return settings.HasHighSeriesData;
				case SourceData.Volume:
					return settings.HasVolumeSeriesData;
			}

			int seriesIndex = (int) DataSeries;
			if (seriesIndex < 0)
				return false;

			return seriesIndex < count;
		}

		/// <summary>
		/// Reports that some data of the feature was changed and a recalculation of the indicator series is required.
		/// </summary>
		internal virtual void MarkDirty()
		{
			IsDirty = true;

			if (!Visible)
				return;

			if (!IsAttached)
				return;

			if (!Owner.IsActive)
				return;

			if (!Owner.AutoRecalc)
				return;

			Recalculate();
		}

		/// <summary>
		/// Recalculates the series of the indicator.
		/// </summary>
		internal virtual bool Recalculate()
		{
			if (IsDirty)
			{
				IChartDataSource source = Owner.ParentChart.ChartData;
				if (!HasSeriesData(source.SeriesCount()))
					return false;

				ComputeIndexRange();
				ComputeEdgePrice(true);
				ComputeEdgePrice(false);

				IsDirty = false;
			}

			if (NeedRecalc)
			{
				RefreshPoints();
				NeedRecalc = false;
			}
			return true;
		}

		internal virtual void ComputeIndexRange()
		{
			IChartDataSource source = Owner.ParentChart.ChartData;

			if (!source.HasXValues())
			{
				this.startIndex = (int)this.startXValue;
				this.startIndex = Math.Min(this.startIndex, source.ItemCount() - 1);
				this.startIndex = Math.Max(this.startIndex, 0);
				this.currentStartX = this.startIndex;

				this.endIndex = (int)this.endXValue;
				this.endIndex = Math.Min(this.endIndex, source.ItemCount() - 1);
				this.endIndex = Math.Max(this.endIndex, 0);
				this.currentEndX = this.endIndex;
				return;
			}

			this.startIndex = this.endIndex = -1;
			IDataArrayEx xValues = (IDataArrayEx)source.SecondaryData();

			for (int i = 0; i < source.ItemCount(); i++)
			{
				if (this.startIndex == -1 && xValues[0, i] >= this.startXValue)
					this.startIndex = i;

				if (this.endIndex == -1 && xValues[0, i] >= this.endXValue)
					this.endIndex = i;

				if (this.startIndex != -1 && this.endIndex != -1)
					break;
			}

			if (this.startIndex == -1)
				this.startIndex = source.ItemCount() - 1;

			if (this.endIndex == -1)
				this.endIndex = source.ItemCount() - 1;

			this.currentStartX = xValues[0, this.startIndex];
			this.currentEndX = xValues[0, this.endIndex];
		}

		internal virtual void ComputeEdgePrice(bool isStart)
		{
			double price = isStart ? this.startPriceValue : this.endPriceValue;

			if (!IsFreeDraw)
			{
				int index = isStart ? this.startIndex : this.endIndex;
				IDataArrayEx prices = (IDataArrayEx)Owner.ParentChart.ChartData.PrimaryData();
				int row = Owner.ParentChart.DataBindingSettings.GetSeriesIndex(DataSeries);
				price = prices[row, index];
			}

			if (isStart)
				this.currentStartPrice = price;
			else
				this.currentEndPrice = price;
		}

		internal virtual void UpdatePoints()
		{
			Axis priceAxis = Owner.PriceAxis;
			Axis xAxis = Owner.XAxis;

			startPoint.Y = priceAxis.ValueToPixel(this.currentStartPrice);
			startPoint.X = xAxis.ValueToPixel(startIndex + 1);

			endPoint.Y = priceAxis.ValueToPixel(this.currentEndPrice);
			endPoint.X = xAxis.ValueToPixel(endIndex + 1);
		}

		internal virtual void RefreshPoints()
		{
			UpdatePoints();
		}

		internal bool HighlightForced
		{
			get
			{
				return highlightForced;
			}
		}

		internal void Highlight(int widthChange)
		{
			highlightForced = (widthChange > 0);
			Line.Width += widthChange;
		}

		// from IPersistable
		void IPersistable.Serialize(bool write, IPersistBase persist)
		{
			this.SerializeState(write, persist);
		}

		internal virtual void SerializeState(bool write, IPersistBase persist)
		{
			persist.Serialize("Name", ref customName);
			this.dataSeriesValue = (SourceData)persist.Serialize("DataSeries", dataSeriesValue, SourceData.ClosePrice);
			persist.Serialize("Visible", ref this.visible, true);
			persist.Serialize("FreeDraw", ref this.freeDraw, false);
			this.lineValue = (Line)persist.Serialize("Line", Line, null, ObjFlags.AllowDelayedLoading);
			persist.Serialize("StartPrice", ref this.startPriceValue, 0d);
			persist.Serialize("EndPrice", ref this.endPriceValue, 0d);
			persist.Serialize("StartX", ref this.startXValue, 0d);
			persist.Serialize("EndX", ref this.endXValue, 0d);

			if (!write)
			{
				this.drawSeriesValue = this.freeDraw ? DrawSeries.CustomPrice : (DrawSeries)this.dataSeriesValue;
				this.currentStartPrice = this.startPriceValue;
				this.currentEndPrice = this.endPriceValue;
				this.currentStartX = this.startXValue;
				this.currentEndX = this.endXValue;
			}
		}

		/// <summary>
		/// Gets or sets the visible display name of this <see cref="DrawingFeature"/>.
		/// </summary>
		public virtual string Name
		{
			get
			{
				if (IsAttached && customName.Length == 0) 
				{
					customName = this.BuildDefaultName();
				}
				return customName;
			}

			set
			{
				customName = value;
			}
		}

		/// <summary>
		/// Gets or sets a flag value indicating whether the feature is visible.
		/// </summary>
		[Browsable(false), DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return visible;
			}
			
			set
			{
				if (this.visible != value)
				{
					this.visible = value;
					UpdateVisibility();
				}
			}
		}

		internal bool IsFreeDraw
		{
			get
			{
				return this.freeDraw;
			}
			
			set
			{
				if (this.freeDraw != value)
				{
					this.freeDraw = value;

					MarkDirty();
					UpdateVisibility();
				}
			}
		}

		/// <summary>
		/// Gets or sets a <c>SourceData</c> enum value specifying on what data the drawing is based.
		/// </summary>
		[DefaultValue(SourceData.ClosePrice)]
		internal SourceData DataSeries
		{
			get
			{
				return this.dataSeriesValue;
			}
			
			set
			{
				if (this.dataSeriesValue != value)
				{
					this.dataSeriesValue = value;

					MarkDirty();
					UpdateVisibility();
				}
			}
		}

		/// <summary>
		/// Gets or sets a <c>DrawSeries</c> enum value specifying on what data the drawing is based.
		/// </summary>
		[Editor("DravoTec.WinForms.Financial.Editors.ExternalEditor", typeof(UITypeEditor))]
		[DefaultValue(DrawSeries.CustomPrice)]
		public DrawSeries DrawSeries
		{
			get
			{
				return this.drawSeriesValue;
			}
			
			set 
			{
				if (value != DrawSeries.CustomPrice)
				{
					SourceData _dataSeries = dataSeriesValue;
					bool _isFreeDraw = freeDraw;
					freeDraw = false;
					dataSeriesValue = (SourceData)value;

					IChartDataSource source = IsAttached ? Owner.ParentChart.ChartData : null;
					if (source == null || HasSeriesData(source.SeriesCount()))
					{
						MarkDirty();
						UpdateVisibility();
					}
					else
					{
						dataSeriesValue = _dataSeries;
						freeDraw = _isFreeDraw;
						return;
					}
				}
				else
					IsFreeDraw = true;
				drawSeriesValue = value;
			}
		}

		/// <summary>
		/// Gets a <c>Line</c> instance which specifies how the indicator pine should be drawn.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[NotifyParentProperty(true)]
		public Line Line
		{
			get
			{
				if (this.lineValue == null)
				{
					this.lineValue = new Line(ElementColor.ChartSeriesElem);
					ApplyLineAmbient();
				}
				return this.lineValue;
			}
			
			set 
			{
				this.lineValue = value;
				UpdateVisibility();
			}
		}

		/// <summary>
		/// Gets or sets the start price of the feature.
		/// </summary>
		public double StartPrice
		{
			get
			{
				return this.currentStartPrice;
			}

			set
			{
				if (value == this.startPriceValue)
					return;

				this.currentStartPrice = this.startPriceValue = value;
				this.drawSeriesValue = DrawSeries.CustomPrice;
				this.freeDraw = true;

				MarkDirty();
				UpdateVisibility();
			}
		}

		/// <summary>
		/// Gets or sets the end price of the feature.
		/// </summary>
		public double EndPrice
		{
			get
			{
				return this.currentEndPrice;
			}

			set
			{
				if (value == this.endPriceValue)
					return;

				this.currentEndPrice = this.endPriceValue = value;
				this.drawSeriesValue = DrawSeries.CustomPrice;
				this.freeDraw = true;

				MarkDirty();
				UpdateVisibility();
			}
		}

		/// <summary>
		/// Gets or sets the start date time of the feature.
		/// </summary>
		public DateTime StartDate
		{
			get
			{
				return DateTime.FromOADate(StartX);
			}

			set
			{
				StartX = value.ToOADate();
			}
		}

		/// <summary>
		/// Gets or sets the end date time of the feature.
		/// </summary>
		public DateTime EndDate
		{
			get
			{
				return DateTime.FromOADate(EndX);
			}

			set
			{
				EndX = value.ToOADate();
			}
		}

		/// <summary>
		/// Gets or sets the start x value of the feature.
		/// </summary>
		[Browsable(false)]
		public double StartX
		{
			get
			{
				return this.currentStartX;
			}

			set
			{
				if (value == this.startXValue)
					return;

				this.currentStartX = this.startXValue = value;

				MarkDirty();
				UpdateVisibility();
			}
		}

		/// <summary>
		/// Gets or sets the end x getion of the feature.
		/// </summary>
		[Browsable(false)]
		public double EndX
		{
			get
			{
				return this.currentEndX;
			}

			set
			{
				if (value == this.endXValue)
					return;

				this.currentEndX = this.endXValue = value;

				MarkDirty();
				UpdateVisibility();
			}
		}

		/// <summary>
		/// Returns <b>true</b> if the feature is used in the chart, otherwise <b>false</b>.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public override bool IsRunTime
		{
			get
			{
				return Owner != null && !Owner.ParentChart.IsDesignMode;
			}
		}

		internal static void PointOnLine(int x, int y, int x1, int y1, ref int x2, ref int y2) 
		{
			double slope, xlen, ylen;

			if (x > x1)
				xlen = -(x - x1 + 1);
			else
				xlen = x1 - x + 1;

			if (y > y1)
				ylen = -(y - y1 + 1);
			else
				ylen = y1 - y + 1;

			slope = ylen / xlen;
			if (y2 == -1)
				y2 = y + (int)(slope * (x2 - x));
			else
				x2 = x + (int)((y2 - y) / slope);
		}

		internal static double GetSegmentLength(int x, int y, int x1, int y1) 
		{
			int xlen, ylen;

			if (x > x1)
				xlen = -(x - x1 + 1);
			else
				xlen = x1 - x + 1;

			if (y > y1)
				ylen = -(y - y1 + 1);
			else
				ylen = y1 - y + 1;

			return Math.Sqrt(xlen * xlen + ylen * ylen);
		}

		internal static void DrawLabelAt(IGraphicsEx g, string text, Font font, Brush brush, int left, int top, int right, int bottom, int percent)
		{
			Point pt = new Point();
			pt.X = left + ((right - left) * percent) / 100;
			pt.Y = top + ((bottom - top) * percent) / 100;
			g.DrawString(text, font, brush, pt.X, pt.Y, new StringFormat(StringFormatFlags.NoClip));
		}

		internal void GetPixelBounds(int start, int end, out int maxX, out int maxY, out int minX, out int minY)
		{
			double minimum, maximum, xmin, xmax;
			if (start > end)
				DrawingHelper.Swap(ref start, ref end);

			maximum = Double.MinValue;
			minimum = Double.MaxValue;
			xmax = end;
			xmin = start;
			IDataArrayEx data = (IDataArrayEx)Owner.ParentChart.ChartData.PrimaryData();
			int row = Owner.ParentChart.DataBindingSettings.GetSeriesIndex(DataSeries);
			for (int i = start; i <= end; i++)
			{
				double value = data[row, i];
				if (value > maximum)
				{
					maximum = value;
					xmax = i;
				}
				if (value < minimum)
				{
					minimum = value;
					xmin = i;
				}
			}

			maxY = Owner.PriceAxis.ValueToPixel(maximum);
			minY = Owner.PriceAxis.ValueToPixel(minimum);
			maxX = Owner.XAxis.ValueToPixel(xmax);
			minX = Owner.XAxis.ValueToPixel(xmin);
		}

		internal string DisplayName
		{
			get
			{
				return Name + " " + StartDate.ToShortDateString() + "-" + EndDate.ToShortDateString();
			}
		}
	}
}
