using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;


namespace DravoTec.WinForms.Financial
{
#region JapaneseGallery
	/// <summary>
	/// Base class for Japanese galleries such as <see cref="UpDownBox"/>.
	/// </summary>
	public abstract class JapaneseGallery : FinancialGallery
	{
		#region constants
		private const SourceData DEFAULT_DATA_SERIES = SourceData.ClosePrice;
		#endregion constants

		#region fields
		private SourceData dataSeries;
		private bool userConfigured;
		private bool defaultDataSeriesConfigured;
		internal JapaneseSeriesAttributes UpPointsAttributes;
		internal JapaneseSeriesAttributes DownPointsAttributes;
		#endregion fields

		#region variables
		/// <summary>
		/// Trading tip for each calculated point: positive for buying tips,
		/// negative for selling tips, zero for none
		/// </summary>
		internal int[] tradingTips;
		#endregion variables

    #region constructors
		/// <summary>
		/// Constructs a JapaneseGallery
		/// </summary>
		public JapaneseGallery()
		{
			tradingTips = null;
			userConfigured = defaultDataSeriesConfigured = false;
		}
		#endregion constructors

		#region methods
		#region public
		/// <summary>
		/// Returns the total series using the gallery
		/// </summary>
		/// <returns>Total series using the gallery</returns>
		protected internal override int GetNumberOfSeries()
		{
			return 1;
		}

		/// <summary>
		/// Returns a gallery attribute. For <see cref="GalleryAttribute.SeriesTypeXAxis"/>
		/// it returns 0 when the second value of the current point is greater than the first one,
		/// otherwise 1; other attributes are handled by the base gallery.
		/// </summary>
		/// <param name="nGallery">Gallery</param>
		/// <param name="nAttr">GalleryAttribute identifying attribute to retrieve</param>
		/// <param name="param">depending on nAttr</param>
		/// <param name="pms"><see cref="PaintMarkBase"/></param>
		/// <returns>The attribute value</returns>
		protected internal override object GetGalleryAttr(int nGallery, GalleryAttribute nAttr, 
			object param, PaintMarkBase pms)
		{
			// Chooses between the two series by comparing Y[1] with Y[0] of the current point. A
			// rising point goes to series 0 (up); an equal or falling point goes to series 1
			// (down).
			if (nAttr == GalleryAttribute.SeriesTypeXAxis)
			{
				IDataArray dy = ParentChart.ChartData.GetData().Y;
				if (dy [1, pms.m_currentPoint] > dy [0, pms.m_currentPoint])
					return 0;
				else
					return 1;
			}

			return base.GetGalleryAttr(nGallery, nAttr, param, pms);
		}

		/// <summary>
		/// Set default gallery settings
		/// </summary>
		protected internal override void SetDefaults()
		{
			base.SetDefaults();
			ConfigurePerSeriesAttributes();

			dataSeries = DEFAULT_DATA_SERIES;
			userConfigured = defaultDataSeriesConfigured = false;
		}

		/// <summary>
		/// Performs serialization operation for chart
		/// </summary>
		/// <param name="bSaving">Flag whether it is saving or loading chart</param>
		/// <param name="pers">Serializer</param>
		protected internal override void SerializeChart(bool bSaving, IPersistBase pers)
		{
			base.SerializeChart(bSaving, pers);

			// The flag is handled before DataSeries, so on load it decides whether a stored
			// DataSeries is read at all. When it is false, nothing is written, and the value is
			// derived again from the bound data.
			pers.Serialize("UserConfiguredDataSeries", ref userConfigured, false);
			if (userConfigured)
			{
				dataSeries = (SourceData)pers.Serialize("DataSeries", dataSeries,
					DEFAULT_DATA_SERIES);
			}

			// After a load the cached default must be worked out again, because the bound series
			// may differ from when the chart was saved.
			if (!bSaving)
				defaultDataSeriesConfigured = false;

			UpPointsAttributes = (JapaneseSeriesAttributes)pers.Serialize("UpPointsSeriesAttributes",
				UpPointsAttributes,null,ObjFlags.EmbeddedSerialization);
			DownPointsAttributes = (JapaneseSeriesAttributes)pers.Serialize("DownPointsSeriesAttributes",
				DownPointsAttributes,null,ObjFlags.EmbeddedSerialization);

			// Loaded attribute objects do not know their gallery, so they are linked back here.
			// Both must exist, or neither is linked.
			if (!bSaving && DownPointsAttributes != null && UpPointsAttributes != null)
			{
				UpPointsAttributes.FinancialGallery = DownPointsAttributes.FinancialGallery=this;
			}
		}

		/// <summary>
		/// Links the gallery with a chart
		/// </summary>
		/// <param name="finext">The chart object</param>
		protected internal override void Attach(Financial finext)
		{
			base.Attach(finext);
			if (finext == null)
				return;

			if (UpPointsAttributes == null)
				return;

			// Ambient is pushed only while loading or building from designer output. Per-series
			// defaults are reapplied only in the designer case. The method assumes
			// DownPointsAttributes exists whenever UpPointsAttributes does.
			if (isLoading || finext.IsInitializingFromDesignerOutput)
			{
				((IRequiresAmbient) UpPointsAttributes).SetAmbient(finext.Ambient);
				((IRequiresAmbient) DownPointsAttributes).SetAmbient(finext.Ambient);

				if (finext.IsInitializingFromDesignerOutput)
				{
					ConfigurePerSeriesAttributes ();
				}

				isLoading = false;
			}
		}

		/// <summary>
		/// Perform any operations after data is changed such as recalculation of data points
		/// that depend on visible data
		/// </summary>
		protected internal override void OnDataChanged()
		{
			// New data can change which series are bound, so the derived default DataSeries is
			// dropped before the base reacts.
			defaultDataSeriesConfigured = false;
			base.OnDataChanged();
		}

		protected internal override void PreProcessGallery (bool bActivate)
		{
			base.PreProcessGallery(bActivate);
			if (bActivate)
			{
				ParentChart.SortWarning.SetEnabled(false);
			}
		}

		protected internal override void ProcessGallery (bool bActivate)
		{
			base.ProcessGallery (bActivate);
			ActivateGallerySeries (bActivate);
			ParentChart.Chart.RecalculateScale();
		}

		protected internal override void ConfigureChartData (IDualData chartData)
		{
			ParentChart.ChartData.EnableDualData();
		}
		#endregion public

		#region protected
		
		/// <summary>
		/// CalculateChart in <see cref="JapaneseGallery"/> has the same objective than normally
		/// have CalculateChart in any gallery, but using this function the datadriven can
		/// calculate the quantity of new points and fill values in new points.
		/// </summary>
		protected internal override void CalculateChart()
		{
			IDataEx data = ParentChart.ChartData.GetData();

			// Data is rebuilt as two series of newCount points. If FillNewDataPoints does not
			// produce exactly that many, the data is cleared instead of being left half filled.
			int newCount = CountNewDataPoints();
			if (newCount > 0)
			{
				data.Clear();
				// Two series always
				data.Series = 2;
				data.Points = newCount;
				data.CommitChanges();

				if (FillNewDataPoints() != newCount)
					newCount = 0;
				else
				{
					// Trading tips are thrown away and recomputed only after a complete fill, so
					// their indexes match the new points.
					DeleteTradingAnalysis();
					DoTradingAnalysis();
				}
			}

			if (newCount <= 0)
				FinancialChartData.ClearData(data);
		}

		/// <summary>
		/// It's supposed that CalculateChart is processing the common gallery Y arrays.
		/// CountNewDataPoints count and in the datadriven return the quantity of new points
		/// that we want to calculate. this function have to be overridden by the new galleries.
		/// </summary>
		/// <returns>The quantity of new data points that we want to calculate</returns>
		protected internal virtual int CountNewDataPoints()
		{
			return 0;
		}
		/// <summary>
		/// Default behaviour
		/// </summary>
		/// <returns></returns>
		protected internal virtual int FillNewDataPoints()
		{
			return 0;
		}
		/// <summary>
		/// Default behaviour
		/// </summary>
		/// <returns>Default</returns>
		protected internal override GoodSourceDataFlags GetRequiredDataSeries()
		{
			return GetGoodSeriesFromSourceDataSeries(DataSeries);
		}
		/// <summary>
		/// Associated with <see cref="GetRequiredDataSeries"/> this function maps
		/// the requested source series to the internal data flags
		/// </summary>
		/// <param name="sourceData">Data requested</param>
		/// <returns>Internal flags of values used for data</returns>
		private GoodSourceDataFlags GetGoodSeriesFromSourceDataSeries(SourceData sourceData)
		{
			switch(sourceData)
			{
				case SourceData.LowPrice:     return GoodSourceDataFlags.Low;
				case SourceData.OpenPrice:    return GoodSourceDataFlags.Open;
				case SourceData.ClosePrice:   return GoodSourceDataFlags.Close;
				case SourceData.HighPrice:    return GoodSourceDataFlags.High;
				case SourceData.Volume:       return GoodSourceDataFlags.Volume;
			}
			// Any value outside the five prices gives None, which IsGoodSourceData-style checks
			// treat as requiring nothing specific.
			return GoodSourceDataFlags.None;
		}
		/// <summary>
		/// Zooms the X axis to the indicated range and the Y axis to the data shown in it
		/// </summary>
		/// <param name="min">X minimun</param>
		/// <param name="max">X maximun</param>
		internal override void OnRangeChanged(double min, double max)
		{
			AxisY axY = ParentChart.Chart.AxisY;
			AxisX axX = ParentChart.Chart.AxisX;
			axX.Zoom(min,max);
			// The layout is updated so that GetScrollView reports the range just zoomed rather
			// than the previous one.
			ParentChart.Chart.UpdateSizeNow();
			double nMax=0, nMin=0;
			axX.GetScrollView(out nMin, out nMax);
			ZoomToDataRange(nMin,nMax,ref nMin,ref nMax);
			axY.Zoom(nMin,nMax);
			ParentChart.IsZoomed=true;
		}
		internal override void OnSeriesChanged()
		{
			ParentChart.Chart.AxisY.ZoomOff();
			ParentChart.Chart.AxisX.ZoomOff();
			ParentChart.IsZoomed=false;
		}
		internal void ZoomToDataRange (double nMin, double nMax, ref double nMinY,ref double nMaxY)
		{
			AxisY axY = ParentChart.Chart.AxisY;
			// The starting values are crossed (min from the axis max, max from the axis min), so
			// the first point in range replaces both.
			nMinY = axY.Max;
			nMaxY = axY.Min;
			IDataArray y = ParentChart.ChartData.GetData().Y;
			// nMin and nMax are by-value copies, so the loop bounds stay fixed while the ref
			// outputs change. The loop starts one before nMin.
			for(int i=(int)nMin-1;i<nMax;i++)
			{
				double currentY0 = y[0,i], currentY1 = y[1,i];
				if(currentY0 < currentY1)
				{
					nMaxY = Math.Max(currentY1, nMaxY);
					nMinY = Math.Min(currentY0, nMinY);
				}
				else
				{
					nMaxY = Math.Max(currentY0, nMaxY);
					nMinY = Math.Min(currentY1, nMinY);
				}
			}
			// Adds 5% of the span on each side. For example, values 100 to 120 give a margin of 1,
			// so the Y zoom is 99 to 121.
			double nMargin = (nMaxY-nMinY)*.05;
			axY.Zoom(nMinY-nMargin,nMaxY+nMargin);
		}
		#region Series related

		/// <summary>
		/// Configure gallery series for the first time
		/// </summary>
		protected internal void ConfigureGallerySeries()
		{
			// Series attributes are created lazily, once. Reading UpPointsSeries or
			// DownPointsSeries is enough to create them.
			if (UpPointsAttributes != null)
				return;

			CreateUpDownSeriesObject ();
			ConfigurePerSeriesAttributes();
		}

		/// <summary>
		/// Create internal series attributes
		/// </summary>
		protected internal virtual void CreateUpDownSeriesObject()
		{
			UpPointsAttributes = new JapaneseSeriesAttributes(this, 0);
			DownPointsAttributes = new JapaneseSeriesAttributes(this, 1);
		}

		/// <summary>
		/// Configures the per-series appearance attributes
		/// </summary>
		/// <returns>Whether it is necessary to configure attributes</returns>
		protected internal virtual bool ConfigurePerSeriesAttributes()
		{
			// Returns false while the attributes are not created or the gallery is not attached.
			// Overrides stop there and configure nothing.
			if (UpPointsAttributes == null || !IsAttached)
				return false;

			return true;
		}

		/// <summary>
		/// Activate / Deactivate all series of current gallery
		/// </summary>
		/// <param name="bActivate">Activate / Deactivate</param>
		protected internal virtual void ActivateGallerySeries (bool bActivate)
		{
			if (!bActivate)
				return;

			// The cache is rebuilt in a fixed order, up series at index 0 and down series at index
			// 1, matching the series indexes used in drawing and hit testing.
			SeriesAttributesCollection seriesAttributes = ParentChart.ChartData.CachedSeriesAttributes;
			seriesAttributes.Clear ();
			seriesAttributes.Insert (0, UpPointsSeries);
			seriesAttributes.Insert (1, DownPointsSeries);
		}
		#endregion Series related

		#region Trading Analysis Support
		/// <summary>
		/// Performs the trading analysis of the calculated points; does nothing by default
		/// </summary>
		protected internal virtual void DoTradingAnalysis()
		{
		}
		/// <summary>
		/// Allocate int[] for trading information
		/// </summary>
		protected internal virtual void StartTradingAnalysis()
		{
			// The array is sized to the point count at the moment of the first call. Later calls
			// reuse it even if the count changed.
			if (tradingTips == null)
				tradingTips = new int[ParentChart.ChartData.GetData().Points] ;
		}
		/// <summary>
		/// Releases the trading information
		/// </summary>
		protected internal virtual void DeleteTradingAnalysis()
		{
			if (tradingTips != null)
				tradingTips=null;
		}
		/// <summary>
		/// Set if must be show a trading announcement (Buy/Sell) in the chart near the point index
		/// </summary>
		/// <param name="index">Index of the point relative to place where is drawn the announcement</param>
		/// <param name="tipNumber">Integer that represents the letter (A = 1, B = 2...) </param>
		/// <param name="buyingTip">If true is for buying, if is false is for selling</param>
		protected internal virtual void SetTradingData(int index, int tipNumber, bool buyingTip)
		{
			if (tradingTips == null)
				StartTradingAnalysis();
			// The sign stores the direction: tip 2 for buying is stored as 2, for selling as -2.
			// The index must be below the point count used at allocation.
			tradingTips[index] = buyingTip ? tipNumber : -tipNumber;
		}

		/// <summary>
		/// Is called if we must show the trading information
		/// </summary>
		/// <param name="label">We does ref modifications to put in this variable the 
		/// information to show the user</param>
		/// <param name="nPointIndex">The index of the point that we want its associated trading information</param>
		/// <returns>True if have trading information to show the user, otherwise false</returns>
		protected internal virtual bool GetTradingLabel(ref string label, int nPointIndex)
		{
			if (tradingTips==null)
			{
				return false;
			}
			label="";
			// For example, a stored value of 2 gives "B2", -3 gives "S3", and 0 gives no label.
			if (tradingTips[nPointIndex]>0)
			{
				label = "B" + tradingTips[nPointIndex];
				return true;
			}
			if (tradingTips[nPointIndex]<0)
			{
				label = "S" + (-tradingTips[nPointIndex]);
				return true;
			}
			return false;
		}
		#endregion Trading Analysis Support
		#endregion protected
		#region internal
		/// <summary>
		/// If is necessary put the default for some of the DataSeries
		/// </summary>
		internal protected void DefaultDataSeriesConfiguration()
		{
			// A user choice always wins. The derived default is cached until data changes or a
			// chart is loaded.
			if (userConfigured)
				return;

			if (defaultDataSeriesConfigured)
				return;

			DataBindingSettings settings = ParentChart.DataBindingSettings;
			// The order of preference is Close, Low, High, then Open. Volume is never picked here.
			// With none bound, the enum's default value is used.
			if (settings.HasCloseSeriesData)
				dataSeries = SourceData.ClosePrice;
			else
			if (settings.HasLowSeriesData)
				dataSeries = SourceData.LowPrice;
			else
			if (settings.HasHighSeriesData)
				dataSeries = SourceData.HighPrice;
			else
			if (settings.HasOpenSeriesData)
				dataSeries = SourceData.OpenPrice;
			else
				dataSeries = default(SourceData);
			defaultDataSeriesConfigured=true;
		}
		#endregion internal
		#endregion methods
		#region properties
		#region public
		/// <summary>
		/// Specifies up candle series
		/// </summary>
		[NotifyParentProperty(true)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		public virtual JapaneseSeriesAttributes UpPointsSeries
		{
			get
			{
				ConfigureGallerySeries();
				return UpPointsAttributes;
			}
		}
		/// <summary>
		/// Specifies down candle series
		/// </summary>
		[NotifyParentProperty(true)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		public virtual JapaneseSeriesAttributes DownPointsSeries
		{
			get
			{
				ConfigureGallerySeries();
				return DownPointsAttributes;
			}
		}
		/// <summary>
		/// Specifies the data series against of which data series must be calculated open / close, high / low...
		/// </summary>
		[DefaultValue(DEFAULT_DATA_SERIES)]
		public SourceData DataSeries
		{
			get
			{
				DefaultDataSeriesConfiguration();
				return dataSeries;
			}
			set
			{
				// Assigning the current value neither marks the series as user configured nor
				// recalculates.
				if (dataSeries!=value)
				{
					dataSeries = value;
					userConfigured=true ;
					RecalculateChart();
				}
			}
		}
		#endregion public
		#endregion properties
	}
	#endregion JapaneseGallery
}
