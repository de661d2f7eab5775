/*
 * Builds a Kagi chart from one data series: a single scan of the source values emits a line each
 * time the values reverse by at least the reversal threshold, and each line is classed by
 * thickness and drawn as linked horizontal and vertical segments. RunChartAlgorith reports each
 * line through a callback. AddNewPoint receives the same values per line, plus its index, and
 * stores a Level code in BoxesCount by comparing the line's end with the previous line's start.
 * DrawOneBox reads those codes, along with the start and end values in the chart data, to choose
 * the thick Yang or thin Yin pen, switching pens midway when a line crosses the previous start.
 * Pens are shared fields built before painting and released after, and changing a reversal setting
 * recalculates the chart.
 */
using System;
using System.Drawing;
using DravoTec.WinForms;
using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;
using System.ComponentModel;


namespace DravoTec.WinForms.Financial
{
	/// <summary>
	/// Series index 0 is the thick Yang series and index 1 the thin Yin series; the expandable
	/// converter shows the chart's settings as a nested group in property grids.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]

	public sealed class Kagi : UpDownBox
	{
        /// <summary>
        /// These defaults are shared by SetDefaults, SerializeChart and the DefaultValue
        /// attributes, so all three agree on what counts as unchanged.
        /// </summary>
        const bool DefaultIsPercentualReversal = true;
		const double DefaultReversalAmount = 5.0;
        /// <summary>
        /// FilterSeriesMarkers compares a series' line width against these widths to tell a user
        /// change from the built-in value.
        /// </summary>
        private const int YangLineWidth = 3;
        private const int YinLineWidth = 1;
        /// <summary>
        /// Returned unchanged for every gallery index.
        /// </summary>
        private const GalleryProp KagiGalleryProperties = (GalleryProp)0x80817040L;

        /// <summary>
        /// Trend state of the scan in RunChartAlgorith; it stays unknown until the first move
        /// reaches the reversal threshold.
        /// </summary>
        private const int DirectionUnknown = 0;
        private const int DirectionRising = 1;
        private const int DirectionFalling = 2;

		public Kagi()
		{
		}

        private bool isPercentualReversal = true;

        private double reversalAmount = DefaultReversalAmount;

        /// <summary>
        /// Built by CreatePens and released by DisposePens; the Mid pens draw an offset shadow in a
        /// contrast colour behind each segment, and lineShift is that offset in both x and y.
        /// </summary>
        private Pen penYang = null;
		private Pen penYin = null;
        private Pen penMidYang = null;
        private Pen penMidYin = null;
        private int lineShift = 0;
        
        protected internal override Bitmap GetGalleryBitmap()
        {
            return DrawingHelper.LoadImageResource("Kagi");
        }

        protected internal override string[] GetGalleryString()
        {
            return new string[] { ((IResourceProvider)ParentChart).GetString("kagi_chart_name")};
        }

        protected internal override GalleryProp GetGalleryProperties(int nGallery)
        {
            return KagiGalleryProperties;
        }
 
        protected internal override object GetGalleryAttr(int nGallery, GalleryAttribute nAttr, 
            object param, PaintMarkBase pms)
        {
            // Kagi lines have no contour colour; every other attribute falls through to the base.
            switch (nAttr)
            {
            case GalleryAttribute.ContourColor:
                return null;
            }
            return base.GetGalleryAttr(nGallery, nAttr, param, pms);
        }

		protected internal override void SetDefaults()
		{
			// The reversal settings are restored after the base defaults, giving a 5 percent
			// reversal.
			base.SetDefaults();
			// Kagi-specific
			isPercentualReversal = DefaultIsPercentualReversal;
			reversalAmount = DefaultReversalAmount;
		}

		protected internal override void SerializeChart(bool bSaving, IPersistBase pers)
		{
			// Runs for both saving and loading; the ref fields are either written out or filled
			// depending on bSaving, and each is passed with its default.
			base.SerializeChart (bSaving, pers);

			pers.Serialize("PercentualReversal", ref isPercentualReversal, DefaultIsPercentualReversal);
			pers.Serialize("ReversalAmount", ref reversalAmount, DefaultReversalAmount);
		}
    
        internal override bool OnPaintBefore(IGraphicsEx g, Rectangle rc, bool printing, int nLogicalX, int nLogicalY)
        {
            // Pens are rebuilt for every paint so they pick up the current series colours and
            // widths; disposing first releases any left over from a lazy creation in DrawOneBox.
            bool bResult = base.OnPaintBefore(g, rc, printing, nLogicalX, nLogicalY);
            DisposePens();
            CreatePens(false);
            return (bResult);
        }

        internal override bool OnPaintAfter(IGraphicsEx g, Rectangle rc, bool printing, int nLogicalX, int nLogicalY)
        {
            bool bResult = base.OnPaintAfter(g, rc, printing, nLogicalX, nLogicalY);
            DisposePens();
            return (bResult);
        }

		/// <summary>
		/// Returns true when the series line width differs from its Kagi width (3 for Yang, 1 for
		/// Yin); at that width the answer depends only on ShouldSerializeStyle.
		/// </summary>
		internal override bool FilterSeriesMarkers(SeriesAttributes sa, bool bValue)
		{
			int nWidth;

			if (sa == YangSeries)
				nWidth = YangLineWidth;
			else
				nWidth = YinLineWidth;

			if (sa.Line.Width == nWidth)
				return sa.Line.ShouldSerializeStyle();

			return true;
		}

        /// <summary>
        /// Overridden with no body, so the base trading analysis never runs for Kagi.
        /// </summary>
        protected internal override void DoTradingAnalysis()
        {
            return;
        }

        /// <summary>
        /// Index 0 becomes the Yang (up) series and index 1 the Yin (down) series; DrawOneBox and
        /// SelectSeriesAttributes rely on this numbering.
        /// </summary>
        protected internal override void CreateUpDownSeriesObject()
        {
            UpPointsAttributes = new KagiSeriesAttributes(this, 0);
            DownPointsAttributes = new KagiSeriesAttributes(this, 1);
        }

        /// <summary>
        /// Once the base configuration succeeds, each series gets its Kagi line width, legend text
        /// and legend picture; a base failure skips all of it.
        /// </summary>
        protected internal override bool ConfigurePerSeriesAttributes()
        {
            if (!base.ConfigurePerSeriesAttributes())
                return false;

            IResourceProvider res = ParentChart;
            SeriesAttributes sa;

            sa = YangSeries;
            sa.Line.Width = YangLineWidth;
            sa.InternalText = res.GetString("kagi_series_legendYang");
            LoadSeriesAttributesPicture(sa, res.GetBitmap("res.Yang.png"));

            sa = YinSeries;
            sa.Line.Width = YinLineWidth;
            sa.InternalText = res.GetString("kagi_series_legendYin");
            LoadSeriesAttributesPicture(sa, res.GetBitmap("res.Yin.png"));

            return true;
        }

        internal override bool FilterSeriesLegend(SeriesAttributes sa, bool bValue)
        {
            // Series whose marker is a candle are left out of the legend.
            return (sa.MarkerShape != MarkerShape.Candle);
        }

        /// <summary>
        /// The inherited up/down properties are hidden from designers and code completion;
        /// YangSeries and YinSeries expose the same objects under Kagi names.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never),
        Browsable( false ), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public override JapaneseSeriesAttributes UpPointsSeries
        {
            get
            {
                return base.UpPointsSeries;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never),
        Browsable( false ), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public override JapaneseSeriesAttributes DownPointsSeries
        {
            get
            {
                return base.DownPointsSeries;
            }
        }

        /// <summary>
        /// Draws one Kagi line as up to four segments: a horizontal link from the previous line at
        /// the start height, a vertical part up to where the previous start is crossed, a vertical
        /// part to the new value, and a horizontal link toward the next line. In detection mode it
        /// stops at the first segment that is hit and returns true.
        /// </summary>
        protected internal override bool DrawOneBox(PaintMarkBase pms, int xVal, int yIni, int yValue, int nBarWidth)
        {
            Level boxType;
            IDataEx data;
            int xMidLine, xEndLine; //x coordinates of middle and right line 
            Pen pen, midPen; //pens to draw the line and its detection shadow
            bool bYang;
            bool bHighlightPen;
            bool bDetected;
            Point midPoint;
            int midLineExtraLength;
            int contourWidthShift;
            AttributesBase attr;

            midLineExtraLength = 0;
            data = ParentChart.ChartData.GetData();
            // Level codes from AddNewPoint: Low is thin throughout, Medium thick throughout,
            // Maximum thin then thick, High thick then thin.
            boxType = (Level)this.BoxesCount[pms.m_currentPoint];
            bHighlightPen = false;
            bDetected = false;

            //---------------------------------------
            // reversal boxes: length of the line part before the thickness changes
            //---------------------------------------
            if ((boxType == Level.Maximum) || (boxType == Level.High))
            {
                double openValue, lineRange, rangeToPrevious;

                // Reads this line's start (row 0) and end (row 1) and the previous line's start;
                // AddNewPoint gives the first line only Low or Medium, so a split line always has
                // an index current - 1.
                openValue = data.Y[0, pms.m_currentPoint];
                lineRange = data.Y[1, pms.m_currentPoint] - openValue;
                rangeToPrevious = data.Y[0, pms.m_currentPoint - 1] - openValue;

                // The split point is scaled from values to pixels. Example: start 100, end 120,
                // previous start 110 and a pixel span of -80 give lineRange 20, rangeToPrevious 10
                // and an extra length of -40, halfway along the line.
                midLineExtraLength = yValue - yIni;
                midLineExtraLength = (int)(rangeToPrevious * midLineExtraLength / lineRange);
            }

            // The vertical parts sit at xEndLine, half a bar width right of xMidLine, which is
            // itself half a bar width right of xVal; with odd widths both halves round down.
            xMidLine = xVal + nBarWidth / 2;
            xEndLine = xMidLine + (nBarWidth / 2);

            // When called outside OnPaintBefore and OnPaintAfter, the pens are built here using
            // the detection flag.
            if (penYang == null)
                CreatePens(pms.m_bDetecting);
            contourWidthShift = lineShift;

            //--------------------------------------
            // pens for the first part of the line
            //--------------------------------------
            bYang = (boxType == Level.Medium) || (boxType == Level.High);
            // The first part is thick for Medium and High.
            if (bYang)
            {
                pen = penYang;
                midPen = penMidYang;
            }
            else
            {
                pen = penYin;
                midPen = penMidYin;
            }

            // When bit 0 of the highlight mode is set and the point is dimmed or highlighted, the
            // line gets its own pen in the attribute colour, without the shadow offset; that pen
            // must be disposed later.
            attr = ParentChart.Core.GetAttributesBase(bYang ? 0 : 1, pms.m_currentPoint, null);
            if ((((int)pms.m_modeHighlight) & 1) != 0)
            {
                pms.m_attributesThis = attr;
                if (pms.DimOrHighlight(bYang ? 0 : 1, pms.m_currentPoint, false))
                {
                    pen = new Pen(attr.color, pen.Width);
                    contourWidthShift = 0;
                    bHighlightPen = true;
                }
                else
                    pms.m_highlightManager.ApplyHighlight(attr);
            }

            //---------------------------
            // horizontal line joining the previous box
            //---------------------------
            if (pms.m_currentPoint > 0)
            {
                // Skipped for the first line, which has nothing to join; after each segment, a hit
                // in SelectSeriesAttributes stops further drawing.
                DrawSegment(pms, pen, midPen, xMidLine - 1, yIni, xEndLine, yIni, contourWidthShift);
                bDetected = SelectSeriesAttributes(pms, pen);
            }

            if (!bDetected)
            {
                midPoint = new Point(xEndLine, yIni);

                //---------------------------------
                // vertical line up to the previous extreme
                //---------------------------------
                if (midLineExtraLength != 0)
                {
                    // Runs from the start height to the split point, only for Maximum and High
                    // lines.
                    DrawSegment(pms, pen, midPen, midPoint.X, midPoint.Y, xEndLine, yIni + midLineExtraLength, contourWidthShift);
                    bDetected = SelectSeriesAttributes(pms, pen);

                    if (!bDetected)
                    {
                        // The first part's highlight pen is released because the second part gets
                        // a new pen; while m_highlightedSeries is -1 the flag stays set, so a
                        // fresh pen is made from the same attributes, otherwise the flag is
                        // recomputed below.
                        if (((((int)pms.m_modeHighlight) & 1) != 0) && bHighlightPen)
                        {
                            pen.Dispose();
                            if (pms.m_highlightedSeries != -1)
                                bHighlightPen = false;
                        }

                        //--------------------------------------
                        // pens for the part after the thickness changes
                        //--------------------------------------
                        bYang = (boxType == Level.Maximum);
                        // The second part is thick only for Maximum.
                        if (bYang)
                        {
                            pen = penYang;
                            midPen = penMidYang;
                        }
                        else
                        {
                            pen = penYin;
                            midPen = penMidYin;
                        }

                        if (((((int)pms.m_modeHighlight) & 1) != 0) && (pms.m_highlightedSeries != -1))
                        {
                            // The second part is judged by the attributes at the following point
                            // index.
                            int nextPoint = pms.m_currentPoint + 1;
                            attr = ParentChart.Core.GetAttributesBase(bYang ? 0 : 1, nextPoint, null);
                            pms.m_attributesThis = attr;
                            if (pms.DimOrHighlight(bYang ? 0 : 1, nextPoint, false))
                                bHighlightPen = true;
                            else
                                pms.m_highlightManager.ApplyHighlight(attr);
                        }

                        if (bHighlightPen)
                            pen = new Pen(attr.color, pen.Width);

                        // The final vertical now starts from the split point instead of the start
                        // height.
                        midPoint.X = xEndLine;
                        midPoint.Y = yIni + midLineExtraLength;
                    }
                }

                // Final vertical to the end value, then a horizontal link that the last point
                // leaves out.
                if (!bDetected)
                {
                    //---------------------------------
                    // vertical line to the new value
                    //---------------------------------
                    DrawSegment(pms, pen, midPen, midPoint.X, midPoint.Y, xEndLine, yValue, contourWidthShift);
                    bDetected = SelectSeriesAttributes(pms, pen);

                    //---------------------------------
                    // horizontal line towards the next box
                    //---------------------------------
                    if (!bDetected && (pms.m_currentPoint != pms.m_lastPoint))
                    {
                        // The link ends one pixel past xMidLine + nBarWidth.
                        DrawSegment(pms, pen, midPen, xEndLine, yValue, xMidLine + nBarWidth + 1, yValue, contourWidthShift);
                        bDetected = SelectSeriesAttributes(pms, pen);
                    }
                }
            }

            //---------------------------------------
            // dispose of custom pen if it was used
            //---------------------------------------
            if (bHighlightPen)
                pen.Dispose();

            return bDetected;
        }

        /// <summary>
        /// Builds the main pens from the Yang and Yin settings, takes the shadow offset from both
        /// line widths via ClampToMinimumOne, and makes shadow pens in a colour chosen against the
        /// chart background and both series colours. It also passes each series picture and colour
        /// to ChangeJapanesePixels. Each call allocates new pens, so DisposePens must run first
        /// when pens already exist, as in OnPaintBefore.
        /// </summary>
        internal void CreatePens(bool bDetecting)
        {
            penYang = DrawingHelper.CreatePen(YangSeries, bDetecting);
            penYin = DrawingHelper.CreatePen(YinSeries, bDetecting);
            lineShift = DrawingHelper.ClampToMinimumOne(YangSeries.Line.Width, YinSeries.Line.Width);
			Color contrastColor = DrawingHelper.ChooseContrastColor(ParentChart.Chart.BackColor, UpPointsSeries.Color, DownPointsSeries.Color);
            penMidYang = DrawingHelper.CreatePen(contrastColor, UpPointsSeries.Line.Width);
            penMidYin = DrawingHelper.CreatePen(contrastColor, DownPointsSeries.Line.Width);
            ChangeJapanesePixels((Bitmap)DownPointsSeries.Picture, DownPointsSeries.Color);
            ChangeJapanesePixels((Bitmap)UpPointsSeries.Picture, UpPointsSeries.Color);
        }

        /// <summary>
        /// Releases all four pens; lineShift is left as it is.
        /// </summary>
        internal void DisposePens() // clean-up and disposing of temporary variables
        {
            DrawingHelper.ReleasePen(ref penYang);
            DrawingHelper.ReleasePen(ref penYin);
            DrawingHelper.ReleasePen(ref penMidYang);
            DrawingHelper.ReleasePen(ref penMidYin);
        }

        /// <summary>
        /// The shadow is drawn first, shifted by lineWidthShift in x and y, so the main line paints
        /// over it; in detection mode only the main line is drawn, so hit testing uses the main
        /// pen's shape.
        /// </summary>
        internal void DrawSegment(PaintMarkBase pms, Pen basePen, Pen altPen, int xBegin, int yBegin, int xEnd, int yEnd, int lineWidthShift)
        {
            if ( !pms.m_bDetecting )
                pms.m_gx.DrawLine (altPen, xBegin + lineWidthShift, yBegin + lineWidthShift,
                            xEnd + lineWidthShift, yEnd + lineWidthShift );

            pms.m_gx.DrawLine(basePen, xBegin, yBegin, xEnd, yEnd);
        }

        /// <summary>
        /// In detection mode, when DetectCheck reports a hit, the segment is attributed to series 0
        /// if it was drawn with penYang and to series 1 for any other pen; returning true ends the
        /// drawing of the line.
        /// </summary>
        internal bool SelectSeriesAttributes(PaintMarkBase pms, Pen pen)
        {
            if ( pms.m_bDetecting && pms.DetectCheck() )
            {

                if (pen.Equals(penYang))
                {
                    pms.m_currentSeries = 0;
                    pms.m_currentSeriesAttributes = 0;
                }
                else
                {
                    pms.m_currentSeries = 1;
                    pms.m_currentSeriesAttributes = 1;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Typed views of the inherited up/down series, valid because CreateUpDownSeriesObject
        /// creates KagiSeriesAttributes; the designer serialises their contents.
        /// </summary>
        [NotifyParentProperty(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public KagiSeriesAttributes YangSeries
        {
            get
            {
                return (KagiSeriesAttributes)base.UpPointsSeries;
            }
        }

        [NotifyParentProperty(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public KagiSeriesAttributes YinSeries
        {
            get
            {
                return (KagiSeriesAttributes)base.DownPointsSeries;
            }
        }


        [DefaultValue(DefaultIsPercentualReversal)]
		public bool IsPercentualReversal
        {
            get
            {
                return isPercentualReversal;
            }
            set
            {
                // Only an actual change triggers a recalculation.
                if( isPercentualReversal != value )
                {
                    isPercentualReversal = value;
                    RecalculateChart();
                }
            }
        }



        [DefaultValue(DefaultReversalAmount)]
		public double ReversalAmount
        {
            get
            {
                return reversalAmount;
            }
            set
            {
                // Only an actual change triggers a recalculation.
                if( reversalAmount != value )
                {
                    reversalAmount = value;
                    RecalculateChart();
                }
            }
        }

        /// <summary>
        /// Threshold for a reversal measured from referenceValue. Example: with a percentual amount
        /// of 5, a reference of 40 or -40 gives 2; otherwise the amount is used as is. A reference
        /// of 0 in percentual mode gives 0, so the ratios in RunChartAlgorith become infinite and
        /// any strict move counts as a reversal.
        /// </summary>
        internal double GetReversalValue(double referenceValue)
        {
            if (IsPercentualReversal)
                return (reversalAmount * Math.Abs(referenceValue)) / 100.0;

            return reversalAmount;
        }




        /// <summary>
        /// Tracks the direction, the value where the current line began and the extreme reached so
        /// far. Each reversal emits a line from iniValue to the previous extreme and starts the
        /// next line there. The callback also gets the extreme's x value and index; with a null
        /// callback only the count is produced. No valid value gives 0, and one valid value gives
        /// one line of zero length.
        /// </summary>
        protected internal override int RunChartAlgorith(UpDownBox.NewPointCallback newpointFunc) //returns how many boxes calculated
        {//newpointFunc is null count the number of points only
			double reversalThreshold;
			int iPoint, iExtreme, lineCount;
			IChartDataSource dataSource;
			IDataArray srcArr, xValuesArr;
			bool bUseXValue;
			int pointsCount;
			int nSeries;
			int direction;
			double iniValue, extremeValue;
			iExtreme = 0;
			lineCount = 0;
			dataSource = ParentChart.ChartData;
			srcArr = dataSource.PrimaryData();
			xValuesArr = dataSource.SecondaryData();
			bUseXValue = dataSource.HasXValues();
			pointsCount = dataSource.ItemCount();
			nSeries = ParentChart.DataBindingSettings.GetSeriesIndex(DataSeries);
			bool bCanInvoke = newpointFunc != null;
			// The first valid value is both start and extreme; iPoint receives its index, or -1 if
			// there is none.
			iniValue = extremeValue = FinancialChartData.FindFirstValid(srcArr, nSeries, pointsCount, out iPoint);

			if (iPoint == -1)
				return 0;

			direction = DirectionUnknown;

			for (iPoint++; iPoint < pointsCount; iPoint++)
			{
				double newValue = srcArr[nSeries, iPoint];

				// Points equal to 1e108 are skipped without touching any state.
				if (newValue == 1e108)
					continue;

				reversalThreshold = GetReversalValue(extremeValue);

				if (newValue > extremeValue)
				{ // new value is higher than the previous value

					// Example at 5 percent from 100: 103 gives 3 / 5 = 0.6 and changes nothing,
					// since the direction is still unknown; 106 gives 1.2 and sets Rising with
					// extreme 106, without emitting; 108 raises the extreme; 102 gives 6 / 5.4 >=
					// 1, emits 100 to 108, and starts a falling line at 108 with extreme 102.
					if (((newValue - extremeValue) / reversalThreshold) >= 1.0)
					{ // reversal occurred from direction 
						if (direction == DirectionFalling)
						{
							if ( bCanInvoke )
								newpointFunc (iniValue, extremeValue, bUseXValue, (bUseXValue ? xValuesArr[0, iExtreme] : 0.0d), iExtreme, lineCount);
							lineCount++;
							iniValue = extremeValue;
						}

						direction = DirectionRising;
					}

					// The extreme follows new highs only while rising; a higher value during a
					// fall that misses the threshold is ignored.
					if (direction == DirectionRising)
					{
						extremeValue = newValue;
						iExtreme = iPoint;
					}
				}
				else if (newValue < extremeValue)
				{ // new value is lower than the previous value

					if (((extremeValue - newValue) / reversalThreshold) >= 1.0)
					{
						if (direction == DirectionRising)
						{
							if ( bCanInvoke )
								newpointFunc (iniValue, extremeValue, bUseXValue, (bUseXValue ? xValuesArr[0, iExtreme] : 0.0d), iExtreme, lineCount);
							lineCount++;
							iniValue = extremeValue;
						}

						direction = DirectionFalling;
					}

					if (direction == DirectionFalling)
					{
						extremeValue = newValue;
						iExtreme = iPoint;
					}
				}
			}

			// The line still in progress is emitted after the loop, such as 108 to 102 in the
			// example above, for a count of 2.
			if ( bCanInvoke )
				newpointFunc (iniValue, extremeValue, bUseXValue, (bUseXValue ? xValuesArr[0, iExtreme] : 0.0d), iExtreme, lineCount);
			lineCount++;

			return lineCount;

		}

		


        /// <summary>
        /// Classifies line pointIndex by comparing its end with the previous line's start. Crossing
        /// that start makes a rising line thick and a falling line thin; the code also records
        /// whether the thickness changes along the line.
        /// </summary>
        protected internal override void AddNewPoint (double iniValue, double Value, bool bUseXValue, double xValue, int originalDataIndex, int pointIndex)
        {
            Level dir;
            Level prevDir;
            bool bPrevThin, bPrevThick;

            base.AddNewPoint (iniValue, Value, bUseXValue, xValue, originalDataIndex, pointIndex);

            // The first line has nothing to cross: it is thin if it falls and thick if it rises or
            // stays flat.
            if( pointIndex == 0 )
            {
                if (iniValue > Value)
                    dir = Level.Low;
                else
                    dir = Level.Medium;
            }
            else
            {
                prevDir = (Level)this.BoxesCount [pointIndex - 1];
                bPrevThin = (prevDir == Level.Low) || (prevDir == Level.High);
                bPrevThick = (prevDir == Level.Medium) || (prevDir == Level.Maximum);

                if (Value > iniValue)
                {
                    if (Value > ParentChart.ChartData.GetData().Y[0, pointIndex - 1])
                    {
                        //above the previous box
                        if (bPrevThin)
                            dir = Level.Maximum;
                        else
                            dir = Level.Medium;
                    }
                    else
                    {
                        // Without crossing, the line keeps the previous thickness in its unsplit
                        // form.
                        if (bPrevThin)
                            dir = Level.Low;
                        else
                            dir = Level.Medium;
                    }
                }
                else
                {
                    // Falling below the previous start turns a thick line into High; a thin one
                    // stays Low.
                    if (Value < ParentChart.ChartData.GetData().Y[0, pointIndex - 1])
                    {
                        //below the previous box
                        if (bPrevThick)
                            dir = Level.High;
                        else
                            dir = Level.Low;
                    }
                    else
                    {
                        if (bPrevThick)
                            dir = Level.Medium;
                        else
                            dir = Level.Low;
                    }
                }
            }

            // Stored as an int code that DrawOneBox reads back by point index.
            BoxesCount[pointIndex] = (int)dir;
        }

	}
}
