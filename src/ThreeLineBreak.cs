using System;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Financial.Internal;

namespace DravoTec.WinForms.Financial
{
	/// <summary>
	/// The <strong>Three Line Break</strong> instance requires a single data series. When the market price
	/// moves in trends, this chart flavor builds rising and falling lines on a three
	/// line break basis. 
	///
	/// The Three Line Break (TLB) chart does not obey any time constraints or a minimum line
	/// length.
	/// </summary>
	[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public sealed class ThreeLineBreak : UpDownBox
	{
		//************************************************************************
		//	Constants																									
		//************************************************************************
		const int DefaultBreakDays = 3;
	
		//************************************************************************
		//	Method: GetGalleryBitmap
		/// <summary>
		/// Returns the bitmap used by the Designer in the gallery box.
		/// </summary>
		/// <returns>A pointer to a static bitmap.</returns>
		//************************************************************************
		protected internal override Bitmap GetGalleryBitmap() 
		{
			return DrawingHelper.LoadImageResource("ThreeLineBreak"); 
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
				((IResourceProvider)ParentChart).GetString ("threelinebreak_chart_name")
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
	
			m_nBreakDays = DefaultBreakDays;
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
			pers.Serialize ("BreakDays", ref m_nBreakDays, DefaultBreakDays);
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

			// build rising and falling lines that
			// identify trends in the market
			IData data = ParentChart.ChartData.GetData();
			// Sequence numbers passed to SetTradingData, counted separately for each flag value
			// and starting at 1.
			int up = 1, down = 1;
			int trendLength = 1;
			
			// The direction is taken from point 0: row 1 above row 0 starts a buy trend.
			bool buytrend = (data.Y[1, 0] > data.Y[0, 0]);
			// The bound keeps i+2 in range; with fewer than four points no trading data is set.
			for ( int i=1; i<data.Points-2; i++ )
			{
				if ( buytrend )
				{
					if ( data.Y[1,i] > data.Y[0,i] )
					{
						trendLength++;
						// trendLength counts the run including its first point. With BreakDays 3,
						// points 0 to 3 rising and points 4 and 5 falling, point 4 is marked with
						// the false flag.
						if ( trendLength > m_nBreakDays )
						{
							if ( data.Y[1,i+1] < data.Y[0,i+1] )
							{
								if ( data.Y[1,i+2] < data.Y[0,i+2] )
									SetTradingData( i+1, up++, false );
							}
						}
					}
					else
					{
						// Equal rows also end the run and flip the direction.
						trendLength=1;
						buytrend = false;
					}
				}
				else
				{
					if ( data.Y[1,i] < data.Y[0,i] )
					{
						trendLength++;
						if ( trendLength > m_nBreakDays )
						{
							if ( data.Y[1,i+1] > data.Y[0,i+1] )
							{
								if ( data.Y[1,i+2] > data.Y[0,i+2] )
									SetTradingData( i + 1, down++, true );
							}
						}
					}
					else
					{
						trendLength=1;
						buytrend = true;
					}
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
			if ( !base.ConfigurePerSeriesAttributes() )
				return false;
			
			IResourceProvider res = ParentChart;
			ConfigureBoxSeries(UpPointsSeries, res.GetString ("threelinebreak_series_legendUp"));
			ConfigureBoxSeries(DownPointsSeries, res.GetString ("threelinebreak_series_legendDown"));
			return true;
		}

		//*******************************************************************
		/// <summary>
		/// How many negative breakout days to take into account.
		/// </summary>
		[DefaultValue(DefaultBreakDays)]
		public int BreakDays 
		{ 
			get 
			{
				return m_nBreakDays; 
			}
			set 
			{
				if ( m_nBreakDays != value )
				{
					m_nBreakDays = value;
					RecalculateChart();
				}
			}
		}
	
		//*******************************************************************
		//Method: Offset
		/// <summary>
		/// This helper method will "shift-left" the given array
		/// and assign the last value that's been given with the
		/// value parameter.
		/// </summary>
		/// <param name="lines">Array to operate on.</param>
		/// <param name="value">Value to be assigned to the last element of lines.</param>
		//*******************************************************************
		void Offset( double[] lines, double value )
		{
			// Only the first m_nBreakDays entries move. With BreakDays 3, [a, b, c] and value d
			// give [b, c, d].
			for ( int i= 0 ; i < m_nBreakDays - 1 ; i++ )	
				lines[i] = lines[i+1];
			
			lines[ m_nBreakDays - 1 ] = value;
		}


		//************************************************************************
		//	Method: RunChartAlgorith
		/// <summary>
		///	Builds the lines of the chart. When newpointFunc is not null it is
		/// called for each new line.
		///</summary>
		/// <param name="newpointFunc">A valid callback or null.</param>
		/// <returns>Number of lines.</returns>
		//************************************************************************
		protected internal override int RunChartAlgorith( UpDownBox.NewPointCallback newpointFunc )
		{
			int line = 0;
			bool falling = false;
			// Throughout this method 1e108 marks an empty value: such points are skipped, and
			// bottomline[0] holding it means no line has been built yet.
			double firstValue = 1e108;
			// Slot line holds the newest line of the current run and slot 0 the oldest one kept.
			// BreakDays must be at least 1, or bottomline[0] is out of range.
			double[] bottomline = new double[ m_nBreakDays ];
			double[] topline = new double[ m_nBreakDays ];

			IChartDataSource source = ParentChart.ChartData;
			IDataArray values = source.PrimaryData();
			IDataArray secondary = source.SecondaryData();
			bool hasSecondary = source.HasXValues();
			int points = source.ItemCount();
			int seriesIndex = ParentChart.DataBindingSettings.GetSeriesIndex(DataSeries);
			bool hasCallback = (newpointFunc != null);

			int i;
			firstValue = FinancialChartData.FindFirstValid( values, seriesIndex, points, out i );
			// No valid value means no lines.
			if ( i == -1 )
				return 0;

			int lineCount = 0;
			bottomline[0] = 1e108;

			for( i++; i < points; i++ )
			{
				double value = values[ seriesIndex, i ];
				if( value == 1e108 )
					continue;

				// The first line spans firstValue to the first later value that differs from it.
				if( bottomline[0] == 1e108 )
				{
					// first line
					if( firstValue == value )
						continue;

					if( firstValue < value )
					{
						bottomline[0] = firstValue;
						topline[0] = value;
						falling = false;
					}
					else
					{
						topline[0] = firstValue;
						bottomline[0] = value;
						falling = true;
					}
					// The value then reaches the direction test below, where it equals the bound
					// just set, so the same point never adds a second line.
					line = 0;
					if( hasCallback )
						newpointFunc( firstValue, value, hasSecondary, hasSecondary ? secondary[ 0, i ] : 0, i, lineCount );
					lineCount++;
				}

				if( falling )
				{
					if( value < bottomline[ line ] )
					{
						// Until BreakDays lines are held, a new line takes the next slot; after
						// that the window shifts, so the arrays keep the last BreakDays lines and
						// line stays at BreakDays-1.
						if( line != m_nBreakDays - 1 )
						{
							topline[ line + 1 ] = bottomline[ line ];
							bottomline[ line + 1 ] = value;
							line++;
						}
						else
						{
							Offset( topline, bottomline[ line ] );
							Offset( bottomline, value );
						}
						if( hasCallback )
							newpointFunc( topline[ line ], bottomline[ line ], hasSecondary,
								hasSecondary ? secondary[ 0, i ] : 0, i, lineCount );
						lineCount++;
					}
					else if( value > topline[0] )
					{
						// With a single slot the new line replaces slot 0.
						if( m_nBreakDays <= 1 )
						{
							bottomline[0] = topline[ line ];
							topline[0] = value;
							line = 0;
						}
						else
						{
							topline[0] = topline[ line ];
							bottomline[0] = bottomline[ line ];
							bottomline[1] = topline[ line ];
							topline[1] = value;
							line = 1;
						}
						falling = false;
						if( hasCallback )
							newpointFunc( bottomline[ line ], topline[ line ], hasSecondary,
								hasSecondary ? secondary[ 0, i ] : 0, i, lineCount );
						lineCount++;
					}
				}
				else
				{
					if( value > topline[ line ] )
					{
						if( line != m_nBreakDays - 1 )
						{
							bottomline[ line + 1 ] = topline[ line ];
							topline[ line + 1 ] = value;
							line++;
						}
						else
						{
							Offset( bottomline, topline[ line ] );
							Offset( topline, value );
						}
						if( hasCallback )
							newpointFunc( bottomline[ line ], topline[ line ], hasSecondary,
								hasSecondary ? secondary[ 0, i ] : 0, i, lineCount );
						lineCount++;
					}
					else if( value < bottomline[0] )
					{
						if( m_nBreakDays <= 1 )
						{
							topline[0] = bottomline[ line ];
							bottomline[0] = value;
							line = 0;
						}
						else
						{
							bottomline[0] = bottomline[ line ];
							topline[0] = topline[ line ];
							topline[1] = bottomline[ line ];
							bottomline[1] = value;
							line = 1;
						}
						falling = true;
						if( hasCallback )
							newpointFunc( topline[ line ], bottomline[ line ], hasSecondary,
								hasSecondary ? secondary[ 0, i ] : 0, i, lineCount );
						lineCount++;
					}
				}
			}

			// Includes the first line; each callback receives the zero-based index of its line.
			return lineCount;
		}

		int m_nBreakDays = DefaultBreakDays;
	};
}
