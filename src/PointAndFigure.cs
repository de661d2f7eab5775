/*
 * Builds a point-and-figure chart on top of UpDownBox. RunChartAlgorith walks the close series, or
 * the high and low series when enabled, and condenses price moves into columns of whole boxes,
 * passing each finished column to the callback. AddNewPoint stores a point's box count and widens
 * the visible value range. ScaleResize pads the Y axis by that range plus one box and aligns its
 * steps to the box size. DrawOneBox paints rising columns as stacks of crosses and falling ones as
 * circles, using pens built in OnPaintBefore and released in OnPaintAfter.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;

using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Financial.Internal;

namespace DravoTec.WinForms.Financial
{
	[
	TypeConverter(typeof(ExpandableObjectConverter))
	]
	public sealed class PointAndFigure : UpDownBox
	{
		public PointAndFigure()
		{
		}

		#region Special_Methods

		protected internal override System.Drawing.Bitmap GetGalleryBitmap() 
		{
			return DrawingHelper.LoadImageResource("PointAndFigure");
		}

		protected internal override string[] GetGalleryString()
		{
			return new string[1] { ((IResourceProvider)ParentChart).GetString("pointandfigure_chart_name") };
		}

		/// <summary>
		/// Returns one fixed flag value whatever nGallery is.
		/// </summary>
		protected internal override DravoTec.WinForms.Internal.GalleryProp GetGalleryProperties(int nGallery )
		{
			return unchecked((GalleryProp)0x80817040L);
		}

		/// <summary>
		/// Both high/low flags are cleared, so the next read of UseHighLowPrices derives the
		/// setting from the bound data again.
		/// </summary>
		protected internal override void SetDefaults()
		{
			base.SetDefaults();
			m_boxSize = DefaultBoxSize;
			m_percentualBox = DefaultPercentualBox;
			m_reversalAmount = DefaultReversalAmount;
			m_rectangularMarkers = DefaultRectangularMarkers;

			m_keepUseHighLow = m_userConfiguredUseHighLow = DefaultUserConfiguredUseHighLow;
			m_showGridLines = DefaultShowHorizontalGridLines;
			m_invertedAxis = DefaultInvertedAxis;
		}

		protected internal override void SerializeChart(bool bSaving,
			IPersistBase pers)
		{
			base.SerializeChart(bSaving, pers);

			pers.Serialize("BoxSize", ref m_boxSize, DefaultBoxSize);
			pers.Serialize("PercentualBox", ref m_percentualBox, DefaultPercentualBox);
			pers.Serialize("ReversalAmount", ref m_reversalAmount, DefaultReversalAmount);
			pers.Serialize("RectangularMarkers", ref m_rectangularMarkers, DefaultRectangularMarkers);
			// The computed box size and visible range are persisted with a default of 0, so a
			// loaded chart has them before the algorithm runs again.
			pers.Serialize("CalcBoxSize", ref m_calcBoxSize, 0.0);
			pers.Serialize("HighVisVal", ref m_highVisible, 0.0);
			pers.Serialize("LowVisVale", ref m_lowVisible, 0.0);

			pers.Serialize("DrawShadows", ref m_drawShadows, DefaultDrawShadows);

            // UseHighLowPrices is written or read only when it was set explicitly; otherwise it
            // stays derived from the data.
            pers.Serialize("UserConfiguredUseHighLow", ref this.m_userConfiguredUseHighLow, false);
            if (this.m_userConfiguredUseHighLow)
            {
                pers.Serialize("UseHighLowPrices", ref m_useHighLowPrices, false);
            }
            if (!bSaving)
            {
                // After loading, m_keepUseHighLow is cleared so RefreshHighLowAvailability may
                // re-derive the setting, unless the loaded user-configured flag is true.
                m_keepUseHighLow = false;
            }
		}

		protected internal override GoodSourceDataFlags GetRequiredDataSeries()
		{
			// With high/low prices on, the chart needs the high and low series instead of the base
			// requirement.
			if (UseHighLowPrices)
				return GoodSourceDataFlags.High | GoodSourceDataFlags.Low;

			return base.GetRequiredDataSeries();
		}

		internal override bool OnPaintBefore(IGraphicsEx gx, Rectangle rect,
			bool printing, int nLogicalX, int nLogicalY)
		{
			bool bRet = base.OnPaintBefore(gx, rect, printing, nLogicalX, nLogicalY);

			// Pens are rebuilt on every paint so series colour and width changes take effect.
			DisposePens();
			CreatePens(false);

			// Unzoomed paints reset m_boxHeight to -1 so DrawOneBox measures it again from the
			// first column drawn; while zoomed the earlier height is kept.
			if (!ParentChart.IsZoomed)
				m_boxHeight = -1;

			return bRet;
		}

		internal override bool OnPaintAfter(IGraphicsEx gx, Rectangle rect,
			bool printing, int nLogicalX, int nLogicalY)
		{
			bool bRet = base.OnPaintAfter(gx, rect, printing, nLogicalX, nLogicalY);

			if (!ParentChart.IsZoomed)
				m_boxHeight = -1;

			DisposePens();

			return bRet;
		}

		protected internal override bool ScaleResize(int nGallery, IGraphicsEx gx,
			ref Rectangle pRect, bool printing)
		{
			bool bRet = base.ScaleResize(nGallery, gx, ref pRect, printing);

			// m_recursion makes a nested call during the adjustment below return only the base
			// result.
			if (m_recursion)
				return bRet;

			Axis axisY = ParentChart.Chart.AxisY;

			m_recursion = true;
			((IDualData) ParentChart.Chart).RecalculateScaleIfNeeded();	//Max & Min are precalced
			// The axis is padded one box past the visible range: low 10, high 30 and box 2 give
			// Min at most 8 and Max at least 32.
			axisY.Min = Math.Min(axisY.Min, m_lowVisible - m_calcBoxSize);
			axisY.Max = Math.Max(axisY.Max, m_highVisible + m_calcBoxSize);
			axisY.AutoScale = true;

			double yStep = Math.Abs(axisY.Step);

			// Only negative steps are replaced. Step -1.5 with box 2 becomes -2. With Step -5, a
			// negative MinorStep and box 2, MinorStep becomes -2 and Step becomes Ceiling(5/2)*2 =
			// 6, a positive value.
			if (axisY.Step < 0 && yStep <= m_calcBoxSize)
				axisY.Step = -m_calcBoxSize;
			else if (axisY.MinorStep < 0 && yStep > m_calcBoxSize)
			{
				axisY.MinorStep = -m_calcBoxSize;
				if (axisY.Step < 0)
					axisY.Step = Math.Ceiling(yStep / m_calcBoxSize) * m_calcBoxSize;
			}
			m_recursion = false;
			return bRet;
		}

		protected internal override void SaveChartInfo(Chart chart)
		{
			base.SaveChartInfo(chart);

			AxisY axisY = ParentChart.Chart.AxisY;
			// Records the axis grid and inversion state in effect before this gallery, so
			// RestoreChartInfo can put them back.
			m_bKeepHorZGrid = axisY.Grids.Major.Visible;

			m_bKeepInvertedAxis = (axisY.Style & AxisStyles.Inverted) != 0;
		}

		protected internal override void RestoreChartInfo(Chart chart)
		{
			AxisY axisY = ParentChart.Chart.AxisY;

			// The axis state is restored before the base call.
			axisY.Grids.Major.Visible = m_bKeepHorZGrid;

			if (m_bKeepInvertedAxis)
				axisY.Style |= AxisStyles.Inverted;
			else
				axisY.Style &= ~AxisStyles.Inverted;

			base.RestoreChartInfo(chart);
		}

		protected internal override void PreProcessGallery(bool bActivate)
		{
			base.PreProcessGallery(bActivate);

			AxisY axisY = ParentChart.Chart.AxisY;

			// On activation this gallery's own grid and inversion choices are applied; inversion
			// is only set here, never cleared.
			if (bActivate)
			{
				axisY.Grids.Major.Visible = m_showGridLines;
				if (m_invertedAxis)
					axisY.Style |= AxisStyles.Inverted;
			}
			else
			{
				// On deactivation the current axis choices are captured, so they come back on the
				// next activation.
				m_showGridLines = axisY.Grids.Major.Visible;
				m_invertedAxis = (axisY.Style & AxisStyles.Inverted) != 0;
			}
		}
		#endregion


		#region Candle_Chart


		[
		System.ComponentModel.DefaultValue(DefaultBoxSize)
		]
		public double BoxSize
		{
			// Box height in price units, or a percentage of the first valid close when
			// IsPercentualBox is true.
			get { return m_boxSize; }
			set
			{
				if (m_boxSize == value)
					return;
				m_boxSize = value;
				RecalculateChart();
			}
		}


		#region Specific
		[
		System.ComponentModel.DefaultValue(DefaultPercentualBox)
		]
		public bool IsPercentualBox
		{
			get { return m_percentualBox; }
			set
			{
				if (m_percentualBox == value)
					return;
				m_percentualBox = value;
				RecalculateChart();
			}
		}

		[System.ComponentModel.DefaultValue(DefaultRectangularMarkers)]
		public bool IsRectangularMarker
		{
			get { return m_rectangularMarkers; }
			set
			{
				if(m_rectangularMarkers == value)
					return;
				m_rectangularMarkers = value;
				RepaintAmbient();
			}
		}

		public bool UseHighLowPrices
		{
			// Each read calls RefreshHighLowAvailability, so without an explicit setting the value
			// follows whether both high and low series hold data.
			get
			{
				RefreshHighLowAvailability();
				return m_useHighLowPrices;
			}
			set
			{
				if (m_useHighLowPrices == value)
					return;

				m_useHighLowPrices = value;
				// An explicit set stops that derivation and makes ShouldSerializeUseHighLowPrices
				// return true.
				m_userConfiguredUseHighLow = true;
				RecalculateChart();
			}
		}

		[System.ComponentModel.DefaultValue(DefaultDrawShadows)]
		public bool DrawShadows
		{
			get { return m_drawShadows; }
			set
			{
				// Repaints even when the value is unchanged.
				m_drawShadows = value;
				RepaintAmbient();
			}
		}

		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeUseHighLowPrices()
		{
			return m_userConfiguredUseHighLow;
		}

		#endregion

		#region Protected_Methods
		internal double ComputeBoxSize(double dReferenceValue)
		{
			// Example: BoxSize 2 as a percentage of reference 150 gives a box of 3.
			if (IsPercentualBox)
				return (BoxSize * dReferenceValue) / 100.0;
			return BoxSize;
		}

		protected internal override int RunChartAlgorith(NewPointCallback newpointFunc)
		{
			// Values equal to this constant are skipped as hidden points.
			const double HiddenValue = 1e108;

			double columnStart = 0;
			double columnEnd = 0;

			int xIndex = 0;

			bool useHighLow = UseHighLowPrices;

			bool bAddPointDefined = newpointFunc != null;

			IChartDataSource source = ParentChart.ChartData;
			IDataArray values = source.PrimaryData();
			IDataArray xValues = source.SecondaryData();
			bool useXValue = source.HasXValues();
			int pointCount = source.ItemCount();
			int seriesIndex = ParentChart.DataBindingSettings.GetSeriesIndex(DataSeries);

			int closeIndex = seriesIndex;

			int highIndex = seriesIndex;
			int lowIndex = seriesIndex;

			// No bound close series means no columns.
			if (closeIndex == -1)
				return 0;

			if (useHighLow)
			{
				highIndex = ParentChart.DataBindingSettings.HighSeries;
				lowIndex = ParentChart.DataBindingSettings.LowSeries;

				if (highIndex == -1 || lowIndex == -1)
					return 0;
			}

			double firstValue;

			int firstIndex;
			// The box size is computed once from the first valid close, so a percentual box keeps
			// the same size for the whole run.
			firstValue = FinancialChartData.FindFirstValid(values, closeIndex, pointCount,
													out firstIndex);

			if (firstIndex == -1)
				return 0;

			int iCurrentIndex = firstIndex;

			int newPointNumber = 0;
			m_currentBoxCount = 0;
			m_calcBoxSize = ComputeBoxSize(firstValue);
			int direction = 0;

			if (!useHighLow)
			{
				// Close-only mode starts with a one-box column at the first value; direction 0
				// means no direction yet.
				columnStart = columnEnd = firstValue;
				m_currentBoxCount = 1;
			}
			else
			{
				// High/low mode scans for the first bar spanning at least m_reversalAmount boxes.
				// With box 2, high 20 and low 13, boxes = 3. If the first close is 14, the high is
				// farther away, so a rising column runs from 13 to 19 with 4 boxes.
				while (iCurrentIndex < pointCount)
				{
					double high = values[highIndex, iCurrentIndex];
					double low = values[lowIndex, iCurrentIndex];
					int boxes = (int)(Math.Abs(high - low) / m_calcBoxSize);

					if (boxes >= m_reversalAmount)
					{
						xIndex = iCurrentIndex;
						m_currentBoxCount = boxes + 1;

						if (Math.Abs(high - firstValue) > Math.Abs(low - firstValue))
						{
							direction = 1;
							columnStart = low;
							columnEnd = columnStart + boxes * m_calcBoxSize;
						}
						else
						{
							direction = 2;
							columnStart = high;
							columnEnd = columnStart - boxes * m_calcBoxSize;
						}
						break;
					}

					iCurrentIndex++;
				}

				// No bar was wide enough to seed a column, so nothing is charted.
				if (iCurrentIndex == pointCount)
					return 0;
			}

			// The range starts at int extremes so the first AddNewPoint replaces both bounds.
			m_lowVisible = int.MaxValue;
			m_highVisible = int.MinValue;

			// Moves past the point that seeded the first column.
			iCurrentIndex++;

			while (iCurrentIndex < pointCount)
			{
				double close = values[closeIndex, iCurrentIndex];
				double max = close;
				double min = close;

				if (useHighLow)
				{
					max = values[highIndex, iCurrentIndex];
					min = values[lowIndex, iCurrentIndex];
				}

				if (close != HiddenValue && max != HiddenValue && min != HiddenValue)
				{
					bool newPoint = false;

					// Step 0 tries to extend the current direction (direction 0 counts as rising)
					// and step 1 tries a reversal. The loop stops as soon as either produces a
					// move.
					for (int step = 0; step < 2 && !newPoint; step++)
					{
						bool rising = (direction != 2) == (step == 0);
						int boxes;

						if (rising)
						{
							// Counts whole boxes beyond the column end. An extension is always
							// taken; a reversal needs m_reversalAmount boxes. Example: end 20, box
							// 2, high 25.5 gives 2 boxes and a new end of 24.
							if (max > columnEnd && (boxes = (int)((max - columnEnd) / m_calcBoxSize)) > 0)
							{
								newPoint = direction != 2 || boxes >= m_reversalAmount;

								// On a reversal the finished column is emitted, and the new column
								// starts at the old end with its count reset. Example: a falling
								// end of 10, reversal 3, box 2 and a high of 16.5 give 3 boxes, a
								// new column from 10 to 16 and a count of 3.
								if (direction == 2 && boxes >= m_reversalAmount)
								{
									if (bAddPointDefined)
										newpointFunc(columnStart, columnEnd, useXValue,
											useXValue ? xValues[0, xIndex] : 0, xIndex, newPointNumber);
									newPointNumber++;
									columnStart = columnEnd;
									m_currentBoxCount = 0;
								}

								if (newPoint)
								{
									columnEnd += boxes * m_calcBoxSize;
									direction = 1;
									// xIndex keeps the data index that last moved the column; it
									// becomes the x position of the emitted point.
									xIndex = iCurrentIndex;
									m_currentBoxCount += boxes;
								}
							}
						}
						else
						{
							if (min < columnEnd && (boxes = (int)((columnEnd - min) / m_calcBoxSize)) > 0)
							{
								newPoint = direction != 1 || boxes >= m_reversalAmount;

								if (direction == 1 && boxes >= m_reversalAmount)
								{
									if (bAddPointDefined)
										newpointFunc(columnStart, columnEnd, useXValue,
											useXValue ? xValues[0, xIndex] : 0, xIndex, newPointNumber);
									newPointNumber++;
									columnStart = columnEnd;
									m_currentBoxCount = 0;
								}

								if (newPoint)
								{
									columnEnd -= boxes * m_calcBoxSize;
									direction = 2;
									xIndex = iCurrentIndex;
									m_currentBoxCount += boxes;
								}
							}
						}
					}
				}

				iCurrentIndex++;
			}

			// The open column is always emitted, so a run reaching this point returns at least 1
			// as the column count.
			if (bAddPointDefined)
				newpointFunc(columnStart, columnEnd, useXValue,
					useXValue ? xValues[0, xIndex] : 0, xIndex, newPointNumber);
			newPointNumber++;

			return newPointNumber;
		}


		internal void CreatePens(bool detecting)
		{
			// Thick pens come from the series settings; the thin 1 px pens reuse their colours.
			m_penBox = DrawingHelper.CreatePen(this.UpPointsSeries, detecting);
			m_penBox2 = DrawingHelper.CreatePen(this.DownPointsSeries, detecting);

			m_penThin = DrawingHelper.CreatePen(m_penBox.Color, 1.0f);
			m_penThin2 = DrawingHelper.CreatePen(m_penBox2.Color, 1.0f);

			m_shadowOffset = DrawingHelper.ClampToMinimumOne(this.UpPointsSeries.Line.Width,
											 this.DownPointsSeries.Line.Width);

			// The shadow colour is picked to contrast with the chart background and both series
			// colours.
			Color shadowColor = DrawingHelper.ChooseContrastColor(ParentChart.Chart.BackColor,
				this.UpPointsSeries.Color, this.DownPointsSeries.Color);

			m_shadowPen = DrawingHelper.CreatePen(shadowColor, this.UpPointsSeries.Line.Width);
			m_shadowPen2 = DrawingHelper.CreatePen(shadowColor, this.DownPointsSeries.Line.Width);
            ChangeJapanesePixels((Bitmap)this.DownPointsSeries.Picture, this.DownPointsSeries.Color);
			ChangeJapanesePixels((Bitmap)this.UpPointsSeries.Picture,	this.UpPointsSeries.Color);
		}

		internal void DisposePens()
		{
			// Each pen is released through a ref argument.
			DrawingHelper.ReleasePen(ref m_penBox);
			DrawingHelper.ReleasePen(ref m_penThin);

			DrawingHelper.ReleasePen(ref m_penBox2);
			DrawingHelper.ReleasePen(ref m_penThin2);

			DrawingHelper.ReleasePen(ref m_shadowPen);
			DrawingHelper.ReleasePen(ref m_shadowPen2);
		}

		internal void DrawCircleBox(PaintMarkBase pms, Rectangle rect, Pen defaultPen,
			Pen shadowPen, int shadowOffset)
		{
			DrawCircleMarker(pms, defaultPen, shadowPen, rect.Left, rect.Top,
						   rect.Width, rect.Height, shadowOffset);
		}

		internal void DrawCircleMarker(PaintMarkBase pms, Pen defaultPen, Pen shadowPen, int x, int y,
							  int width, int height, int shadowOffset)
		{
			// Shadows are drawn offset first and skipped in detection mode; the outline is drawn
			// again shifted 1 px right to thicken it.
			if (!pms.m_bDetecting && shadowOffset > 0)
				pms.m_gx.DrawEllipse(shadowPen, x + 1 + shadowOffset, y + shadowOffset, width, height);

			pms.m_gx.DrawEllipse(defaultPen, x, y, width, height);
			pms.m_gx.DrawEllipse(defaultPen, x + 1, y, width, height);

			if (!pms.m_bDetecting && shadowOffset > 0)
				pms.m_gx.DrawEllipse(shadowPen, x + shadowOffset, y + shadowOffset, width, height);

			pms.m_gx.DrawEllipse(defaultPen, x, y, width, height);
		}

		internal void DrawCrossMarker(PaintMarkBase pms, Rectangle rect,
			Pen defaultPen, Pen shadowPen, int shadowOffset)
		{
			// Each diagonal is drawn three times, shifted by -1, 0 and +1 px horizontally, to
			// thicken the cross.
			if (!pms.m_bDetecting && shadowOffset > 0)
			{
				pms.m_gx.DrawLine(shadowPen, rect.Left + shadowOffset, rect.Top + shadowOffset,
					rect.Right + shadowOffset, rect.Bottom + shadowOffset);

				pms.m_gx.DrawLine(shadowPen, rect.Left + shadowOffset, rect.Bottom + shadowOffset,
					rect.Right + shadowOffset, rect.Top + shadowOffset);
			}

			pms.m_gx.DrawLine(defaultPen, rect.Left, rect.Top, rect.Right, rect.Bottom);

			pms.m_gx.DrawLine(defaultPen, rect.Left - 1, rect.Top, rect.Right + 1, rect.Bottom);
			pms.m_gx.DrawLine(defaultPen, rect.Left + 1, rect.Top, rect.Right - 1, rect.Bottom);

			pms.m_gx.DrawLine(defaultPen, rect.Left, rect.Bottom, rect.Right, rect.Top);

			pms.m_gx.DrawLine(defaultPen, rect.Left - 1, rect.Bottom, rect.Right + 1, rect.Top);
			pms.m_gx.DrawLine(defaultPen, rect.Left + 1, rect.Bottom, rect.Right - 1, rect.Top);
		}
		#endregion

		#endregion

		#region Specialization_Methods

		/// <summary>
		/// Holds the chart's axis settings from before activation, as recorded by SaveChartInfo.
		/// </summary>
		bool m_bKeepHorZGrid = DefaultShowHorizontalGridLines;
		bool m_bKeepInvertedAxis;

		/// <summary>
		/// Holds this gallery's own grid and inversion choices between activations.
		/// </summary>
		bool m_showGridLines = DefaultShowHorizontalGridLines,
			m_invertedAxis = DefaultInvertedAxis;

		internal override bool FilterSeriesLegend(SeriesAttributes attr, bool bValue)
		{
			// Returns false for series whose marker is a picture.
			return !(attr.MarkerShape == MarkerShape.Picture);
		}

		internal override bool FilterSeriesMarkers(SeriesAttributes attr, bool bValue)
		{
			// Returns true when the line width differs from the default of 2, or when the line
			// style is set to be serialized.
			if (attr.Line.Width != DefaultLineWidthOfPointAndFigure)
				return true;
			return attr.Line.ShouldSerializeStyle();
		}


		protected internal override void DoTradingAnalysis()
		{
		} // intentionally left empty

		protected internal override bool ConfigurePerSeriesAttributes()
		{
			if (!base.ConfigurePerSeriesAttributes())
				return false;

			IResourceProvider res = ParentChart;

			// Series 0 holds the rising (cross) columns and series 1 the falling (circle) ones,
			// each with width 2, legend text and a picture.
			UpPointsSeries.Line.Width = DefaultLineWidthOfPointAndFigure;
			UpPointsSeries.InternalText =  res.GetString("pointandfigure_series_legendUp");
			LoadSeriesAttributesPicture(UpPointsSeries, res.GetBitmap("res.X.png"));

			DownPointsSeries.Line.Width = DefaultLineWidthOfPointAndFigure;
			DownPointsSeries.InternalText = res.GetString("pointandfigure_series_legendDown");
			LoadSeriesAttributesPicture(DownPointsSeries, res.GetBitmap("res.O.png"));


			return true;
		}

		internal override void OnRangeChanged(double min, double max)
		{
			base.OnRangeChanged(min, max);
			// The previous visible range is kept so OnSeriesChanged can restore it after the
			// current scroll view replaces it.
			m_dOldVisMin = m_lowVisible;
			m_dOldVisMax = m_highVisible;
			ParentChart.Chart.AxisY.GetScrollView(out m_lowVisible, out m_highVisible);
		}

		internal override void OnSeriesChanged()
		{
			base.OnSeriesChanged();
			m_lowVisible = m_dOldVisMin;
			m_highVisible = m_dOldVisMax;
		}

		protected internal override bool DrawOneBox(PaintMarkBase pms, int x, int yIni,
			int yValue, int nBarWidth)
		{
			if (m_penBox == null)
				CreatePens(pms.m_bDetecting);

		
			// Pixel y grows downward, so an end above the start means a rising column.
			bool isUpColumn =(yIni > yValue );
			int boxCount = BoxesCount[pms.m_currentPoint];

			// A column with no boxes draws nothing and reports no hit.
			if (boxCount == 0)
				return false;

			Rectangle containingBox = new Rectangle(x, isUpColumn ? yValue : yIni,
				nBarWidth, 0);

			AxisY axisY = ParentChart.Chart.AxisY;
			
			double valueToPaintFrom = axisY.PixelToValue(containingBox.Y);

			// Falling columns after the first start one box lower, below the end of the previous
			// column.
			if (!isUpColumn && pms.m_currentPoint > 0)
			{
				valueToPaintFrom -= m_calcBoxSize;
				containingBox.Y = axisY.ValueToPixel(valueToPaintFrom);
			}

			int heightPerBox, totalHeight = System.Math.Abs(yIni - yValue);

			// Integer split; leftover pixels are given one each to the first boxes. Example: 50 px
			// and 4 boxes give 12 px per box with a remainder of 2.
			heightPerBox = totalHeight / boxCount;

			int remainder = totalHeight - heightPerBox * boxCount;

			if (m_boxHeight == -1)
			{
				// The first unzoomed falling column measures one extra box of pixels and drops the
				// remainder; its result fixes m_boxHeight for later columns.
				if (!isUpColumn && !ParentChart.IsZoomed)
				{
					valueToPaintFrom -= m_calcBoxSize;
					int extra = axisY.ValueToPixel(valueToPaintFrom) - containingBox.Y;
					heightPerBox = (totalHeight + extra) / boxCount;
					remainder = 0;
				}

				m_boxHeight = heightPerBox;
			}

			containingBox.Height = m_boxHeight;


			if (ParentChart.IsZoomed)
				boxCount = Math.Min(boxCount, Math.Abs(yIni - yValue) / Math.Max(m_boxHeight, 1));


			if (this.m_rectangularMarkers)
			{
				// Square markers are centred by narrowing: a 30 px bar with 12 px boxes moves
				// right 9 px and becomes 12 px wide.
				if (nBarWidth > containingBox.Height)
				{
					containingBox.X += (nBarWidth - containingBox.Height) / 2;
					containingBox.Width = m_boxHeight;
				}
			}

			// Shrinks the box 1 px on every side.
			containingBox.Inflate(-1, -1);
			Pen pen = null;

			int shadowOffset = 0;

			if (isUpColumn)
			{
				// The thick pen, and with it any shadow, is used when the marker is wider than 10
				// px or the width was set explicitly.
				if (containingBox.Width > ThinMarkerWidth || UpPointsSeries.Line.ShouldSerializeWidth())
				{
					pen = m_penBox;
					shadowOffset = DrawShadows ? m_shadowOffset : 0;
				}
				else
					pen = m_penThin;
			}
			else
			{
				if (containingBox.Width > ThinMarkerWidth || DownPointsSeries.Line.ShouldSerializeWidth())
				{
					pen = m_penBox2;
					shadowOffset = DrawShadows ? m_shadowOffset : 0;
				}
				else
					pen = m_penThin2;
			}

			bool highlight = false;

			// Highlight detection uses series index 0 for up and 1 for down; a highlighted column
			// gets a temporary pen, disposed after the loop, and no shadow.
			if (((int)pms.m_modeHighlight & (int)Highlight_Sight.Detecting) != 0)
			{
				AttributesBase attr = ParentChart.Core.GetAttributesBase(isUpColumn ? 0 : 1, pms.m_currentPoint, null);
				pms.m_attributesThis = attr;

				if (pms.DimOrHighlight(isUpColumn ? 0 : 1, pms.m_currentPoint, false))
				{
					pen = new Pen(attr.color, pen.Width);
					shadowOffset = 0;
					highlight = true;
				}
				else
					pms.m_highlightManager.ApplyHighlight(attr);
			}


			for (int i = 0; i < boxCount; i++)
			{
				// Stops before a box would pass the plot area bottom.
				if(containingBox.Top + containingBox.Height>ParentChart.Core.PlotArea.Bottom)
					break;

				if(pms.m_bDetecting)
				{
					// Detection mode fills plain black rectangles for hit testing instead of
					// drawing markers.
					pms.m_gx.DrawRectangle(Pens.Black, containingBox);
					pms.m_gx.FillRectangle(Brushes.Black,containingBox);
				}
				else
				{
					if (isUpColumn)
						this.DrawCrossMarker(pms, containingBox, pen, m_shadowPen, shadowOffset);
					else
						this.DrawCircleBox(pms, containingBox, pen, m_shadowPen2, shadowOffset);
				}

				// Each box advances by its height plus a 2 px gap, plus one more pixel while the
				// remainder lasts.
				containingBox.Y = 
					containingBox.Y + (containingBox.Height + ((remainder>0)?1:0) + 2);
				if(remainder> 0)
					remainder--;
			}

			if (highlight && pen != null)
				pen.Dispose();

			// After an unzoomed detection pass the height is reset so the next pass measures it
			// again.
			if (!ParentChart.IsZoomed && pms.m_bDetecting)
				m_boxHeight = -1;

			if (pms.m_bDetecting && pms.DetectCheck())
			{
				// On a hit, the series is reported as 0 for up or 1 for down.
				pms.m_currentSeries = yIni > yValue ? 0 : 1;
				return true;
			}

			return false;
		}

		internal void RefreshHighLowAvailability()
		{
			// The value is derived from the data only when it was never set explicitly and no keep
			// flag is set.
			if (this.m_userConfiguredUseHighLow)
				return;

			if (m_keepUseHighLow)
				return;

			m_useHighLowPrices = ParentChart.DataBindingSettings.HasHighSeriesData &&
				ParentChart.DataBindingSettings.HasLowSeriesData;
		}

		protected internal override void AddNewPoint(double iniValue, double Value,
			bool bUseXValue, double xValue,
			int originalDataIndex, int pointIndex)
		{

			double min, max;

			base.AddNewPoint(iniValue, Value, bUseXValue, xValue, originalDataIndex,
				pointIndex);

			// Stores the box count that RunChartAlgorith held when this column was emitted.
			BoxesCount[pointIndex] = m_currentBoxCount;

			if (Value > iniValue)
			{
				min = iniValue;
				max = Value;
			}
			else
			{
				min = Value;
				max = iniValue;
			}
			// The lower bound drops one extra box: a start of 20, an end of 14 and box 2 give a
			// min of 12 and a max of 20.
			min -= m_calcBoxSize;
			m_lowVisible = System.Math.Min(m_lowVisible, min);
			m_highVisible = System.Math.Max(m_highVisible, max);
		}
		#endregion

		#region Fields
		const double DefaultBoxSize = 2d;
		const bool DefaultPercentualBox = false;
		const int DefaultReversalAmount = 1;
		const bool DefaultRectangularMarkers = true;
		const bool DefaultDrawShadows = true;
		const int DefaultLineWidthOfPointAndFigure = 2;
		/// <summary>
		/// Marker width in pixels above which the thick pens are used.
		/// </summary>
		const int ThinMarkerWidth = 10;
		const bool DefaultUserConfiguredUseHighLow = false;
		const bool DefaultShowHorizontalGridLines = true;
		const bool DefaultInvertedAxis = false;

		double m_boxSize = DefaultBoxSize;
		bool m_percentualBox;
		int m_reversalAmount = DefaultReversalAmount;
		double m_lowVisible = int.MaxValue;
		double m_highVisible = int.MinValue;
		double m_dOldVisMin;
		double m_dOldVisMax;
		/// <summary>
		/// -1 means the box height has not been measured for this paint yet.
		/// </summary>
		int m_boxHeight = -1;

		bool m_useHighLowPrices;
		bool m_userConfiguredUseHighLow;
		bool m_keepUseHighLow;

		int m_currentBoxCount;
		double m_calcBoxSize;

		/// <summary>
		/// Set while ScaleResize adjusts the axis.
		/// </summary>
		bool m_recursion;

		// local routine buffer
		Pen m_penBox;
		Pen m_penThin;

		Pen m_penBox2;
		Pen m_penThin2;

		int m_shadowOffset;

		bool m_rectangularMarkers = DefaultRectangularMarkers;
		bool m_drawShadows = DefaultDrawShadows;

		Pen m_shadowPen = null;
		Pen m_shadowPen2 = null;

		#endregion
	}

}
