using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Financial.Internal;

namespace DravoTec.WinForms.Financial
{
	/// <summary>
	/// The <see cref="Renko"/> instance requires a single data series. Each box represents
	/// a price movement of the size given by <see cref="BoxSize"/>.
	///
	/// Price lines are plotted as rising lines corresponding to a bullish mode or as
	/// declining lines corresponding to a bearish mode, by placing a box above the
	/// previous box or below it.
	///
	/// You can alter the behavior of <strong>DravoTec Renko</strong> to operate over percentual or absolute values.
	/// </summary>
	[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public sealed class Renko : UpDownBox
	{
		/// <summary>
		/// With these defaults a box is 5% of the first valid value, for example 5 for a first
		/// value of 100.
		/// </summary>
		const double DefaultBoxSize = 5;
		const bool DefaultPercentualBox = true;
	
		//************************************************************************
		//	Method: GetGalleryBitmap
		/// <summary>
		/// Returns the bitmap used by the Designer in the gallery box.
		/// </summary>
		/// <returns>A pointer to a static bitmap.</returns>
		//************************************************************************
		protected internal override Bitmap GetGalleryBitmap() 
		{
			return DrawingHelper.LoadImageResource("Renko"); 
		}

		//************************************************************************
		//	Method: GetGalleryString
		/// <summary>
		/// Returns a string array with the names of the items in the studio gallery box.
		/// </summary>
		/// <returns>The string array with the names of the items in the studio gallery box.</returns>
		//************************************************************************
		protected internal override string [] GetGalleryString() 
		{
			return new string [] 
			{
				((IResourceProvider)ParentChart).GetString ("renko_chart_name")
			};
		}

		//************************************************************************
		//	Method: GetGalleryProperties
		/// <summary>
		/// This method must be provided by derived classes to describe the gallery properties.
		/// </summary>
		/// <param name="nGallery">0 based index of the gallery.</param>
		/// <returns>Gallery properties.</returns>
		//************************************************************************
		protected internal override GalleryProp GetGalleryProperties (int nGallery) 
		{
			return 
				GalleryProp.NotNewText |
				GalleryProp.DefaultItem;
		}

		//*******************************************************************
		//Method: SetDefaults
		/// <summary>
		/// This function sets the defaults for the chart.
		/// </summary>
		//*******************************************************************
		protected internal override void SetDefaults()
		{
			base.SetDefaults();
	
			// Same values as the field initializers, so a reset matches a new instance.
			m_dBoxSize = DefaultBoxSize;
			m_bIsPercentualBox = DefaultPercentualBox;
		}

		//*******************************************************************
		//Method: SerializeChart
		/// <summary>
		/// This function serializes the unique properties of this
		/// chart flavor.
		/// </summary>
		/// <param name="bSaving">Whether we are saving or loading</param>
		/// <param name="pers">IPersist interface.</param>
		//*******************************************************************
		protected internal override void SerializeChart (bool bSaving, IPersistBase pers)
		{
			base.SerializeChart(bSaving, pers);
			// The same calls serve both saving and loading. The key strings identify the stored
			// values.
			pers.Serialize ("BoxSize", ref m_dBoxSize, DefaultBoxSize);
			pers.Serialize ("PercentualBox", ref m_bIsPercentualBox, DefaultPercentualBox);
		}

		//*******************************************************************
		//Method: FilterSeriesVisibility
		/// <summary>
		/// Specified whether a border can be drawn for the given series.
		/// </summary>
		/// <param name="bShowProp">The series border appearance property.</param>
		/// <param name="series">The series in question.</param>
		/// <returns>true to draw border, false otherwise.</returns>
		//*******************************************************************
		internal override bool FilterSeriesVisibility(SeriesAttributes series, bool bShowProp)
		{
			// bShowProp is ignored; visibility follows ShouldSerializeBoxSeriesBorder alone.
			return ShouldSerializeBoxSeriesBorder(series);
		}

		//*******************************************************************
		//Method: DoTradingAnalysis
		/// <summary>
		/// This function runs the trading chart algorithm based on the underlying data.
		///
		/// Optionally, the derived classes can call SetTradingData to override the close
		/// and/or open values.
		/// </summary>
		//*******************************************************************
		protected internal override void DoTradingAnalysis()
		{
			// do the base's
			base.DoTradingAnalysis();

			// Counters start at 1 and advance only at a reversal. A point with row 1 above row 0,
			// following one with row 1 below row 0, takes the next down count with true. The
			// opposite flip takes the next up count with false. A point with equal rows breaks the
			// comparison for the point after it.
			int up = 1, down = 1;
			IData data = ParentChart.ChartData.GetData();
			for ( int i=1; i < data.Points; i++ )
			{
				if ( data.Y[ 1, i ] > data.Y[ 0, i ] )
				{
					if ( data.Y[ 1, i-1 ] < data.Y[ 0, i-1 ] )
						SetTradingData( i, down++, true );
				}
				else if ( data.Y[ 1, i ] < data.Y[ 0, i ] )
				{
					if ( data.Y[ 1, i-1 ] > data.Y[ 0, i-1 ] )
						SetTradingData( i, up++, false );
				}
			}
		}

		//*******************************************************************
		//Method: ConfigurePerSeriesAttributes
		/// <summary>
		/// Changes properties of the series to actual values.
		///
		///	In charts containing only one series all changes are applied 
		/// to the single existing series. In charts containing multiple series,
		/// the changes are applied only to new series.
		/// </summary>
		//*******************************************************************
		protected internal override bool ConfigurePerSeriesAttributes()
		{
			// Series are configured only when the base configuration succeeds.
			if ( !base.ConfigurePerSeriesAttributes() )
				return false;
			
			IResourceProvider res = ParentChart;
			ConfigureBoxSeries(UpPointsSeries, res.GetString ("renko_series_legendUp"));
			ConfigureBoxSeries(DownPointsSeries, res.GetString ("renko_series_legendDown"));
			return true;
		}

		//*******************************************************************
		/// <summary>
		/// The BoxSize property defines the size of each box, either as a
		/// percentage or as an absolute value depending on IsPercentualBox.
		/// </summary>
		[DefaultValue(DefaultBoxSize)]
		public double BoxSize 
		{ 
			get 
			{
				return m_dBoxSize; 
			}
			set 
			{
				if ( m_dBoxSize != value )
				{
					m_dBoxSize = value;
					RecalculateChart();
				}
			}
		}

		//*******************************************************************
		/// <summary>
		/// The IsPercentualBox property defines whether the size of the
		/// box will be Percentual or an absolute value.
		/// </summary>
		[DefaultValue(DefaultPercentualBox)]
		public bool IsPercentualBox
		{ 
			get 
			{
				return m_bIsPercentualBox; 
			}
			set 
			{
				if ( m_bIsPercentualBox != value )
				{
					m_bIsPercentualBox = value;
					RecalculateChart();	
				}
			}
		}
		
		//*******************************************************************
		//Method: ScaleToBox
		/// <summary>
		/// This method calculates the current BoxSize.
		/// </summary>
		/// <param name="referenceValue">The reference value to use for the percentual calculation.</param>
		/// <returns>The box size.</returns>
		//*******************************************************************
		internal double ScaleToBox( double referenceValue )
		{
			// Percentual example: BoxSize 5 and reference 80 give 4. Absolute mode returns 5
			// whatever the reference.
			if (IsPercentualBox)	
				return BoxSize * referenceValue / 100;
			else
				return BoxSize;
		}

		//*******************************************************************
		//	Method: RunChartAlgorith
		/// <summary>
		///	Builds the boxes of the chart. When newpointFunc is not null it is
		/// called for each new box.
		///</summary>
		/// <param name="newpointFunc">A valid callback or null.</param>
		/// <returns>Number of boxes.</returns>
		//************************************************************************
		protected internal override int RunChartAlgorith( UpDownBox.NewPointCallback newpointFunc )
		{
			// Builds boxes from one data series. The box size is fixed from the first valid value
			// and is not rescaled later. max and min track the top and bottom of the last box. A
			// new box needs a move of a full box beyond them; smaller moves are ignored. Example
			// with box 5 starting at 100: 112 adds 100-105 and 105-110 (max 110, min 105). Then 99
			// adds one box 105-100 (min 100, max 105). Returns the box count even when no callback
			// is given.
			int i, boxCount = 0;
			bool hasCallback = (newpointFunc != null);
			IChartDataSource data = ParentChart.ChartData;
			IDataArray values = data.PrimaryData();
			IDataArray secondary = data.SecondaryData();
			bool hasSecondary = data.HasXValues();
			int pointCount = data.ItemCount();
			int seriesIndex = ParentChart.DataBindingSettings.GetSeriesIndex(DataSeries);

			// get initial box value
			double firstValue = FinancialChartData.FindFirstValid( values, seriesIndex, pointCount, out i );
			// No valid point means no boxes.
			if ( i == -1 )
				return 0;

			// get initial box size
			double boxSize = ScaleToBox( firstValue );

			double max = firstValue, min = firstValue;
			// Create all the renko boxes
			for( i++; i<pointCount; i++ )
			{
				double value = values[ seriesIndex, i ];
				// Points holding the missing-value marker produce no boxes.
				if ( value == 1e108 )
					continue;

				if ( value > max )
				{
					// Truncation drops the fraction, so a move of 12 over a box of 5 gives 2
					// boxes.
					int boxes = (int)((value - max) / boxSize);
					if ( boxes <= 0 )
						continue;

					for ( int k = 0; k < boxes; k++ )
					{
						if( hasCallback )
							newpointFunc( max, max + boxSize, hasSecondary, hasSecondary ? secondary[ 0, i ] : 0, i, boxCount );
						max += boxSize;
						boxCount++;
					}
					// The new bottom is one box below the top, so a reversal must fall a full box
					// below the last box's bottom.
					min = max - boxSize;
				}
				else if ( value < min )
				{
					int boxes = (int)((min - value) / boxSize);
					if ( boxes <= 0 )
						continue;

					for ( int k = 0; k < boxes; k++ )
					{
						if( hasCallback )
							newpointFunc( min, min - boxSize, hasSecondary, hasSecondary ? secondary[ 0, i ] : 0, i, boxCount );
						min -= boxSize;
						boxCount++;
					}
					// Mirror of the rising case: a rise must clear the last box's top by a full
					// box.
					max = min + boxSize;
				}
			}

			// return points
			return boxCount;
		}

		/// <summary>
		/// Initialized to the defaults so the properties hold valid values before SetDefaults runs.
		/// </summary>
		double m_dBoxSize = DefaultBoxSize;
		bool 	 m_bIsPercentualBox = DefaultPercentualBox;
	};
}
