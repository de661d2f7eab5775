/*
 * Implements an analytical financial chart gallery that shows the low, open, close and high price
 * series in a price pane, technical studies in extra panes, and user drawing features on top.
 * Attach and InitializeCommands connect the gallery to its host chart, the legend bar and the
 * command menus. On activation, ProcessGallery registers the price series before the base
 * processing runs, then loads every registered series and study into the chart data and configures
 * galleries, legend and commands. RecalculateChart later rebinds the price data and invalidates
 * the studies. Mouse handlers share currentPointIndex, currentDrawing and the cached title
 * painters to draw pane titles during drags and to create drawings.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Galleries;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;
using DravoTec.WinForms.Financial.Internal;
namespace DravoTec.WinForms.Financial
{
	/// <summary>
	/// Financial gallery that combines the price series, studies and drawings in one chart. Price
	/// series are kept in four slots indexed by PriceSeriesKind, and every series shown by the
	/// gallery is also listed in seriesList. The PriceDisplay value, which is either set by the
	/// user or derived from the data bindings, selects the gallery used to draw the prices.
	/// </summary>
	[TypeConverter( typeof( ExpandableObjectConverter ) )]
	public class Analytical : FinancialGallery,
		ILegendItemCollection,
		IGalleryTypeHitTest
	{
		/// <summary>
		/// Default value reported for PriceTitleMask. PaintPriceTitle parses it: a letter after '%'
		/// picks a price value, an 'l' after it adds the series label, and a 'p' after 'D' adds a
		/// percent change.
		/// </summary>
		private const string DefaultPricesPaneTitle = "%T%Ll%Ol%ClChange =%Dp%Hl";
		/// <summary>
		/// Upper default for maxPanes. The MaxPanes setter never goes below MINPANES.
		/// </summary>
		private const int MAXPANES = 4;
		private const int MINPANES = 2;
		/// <summary>
		/// Proportion given to the price pane on activation when pricePaneProportion still holds
		/// its unset value of -1.
		/// </summary>
		private const double DefaultPricePaneProportion = 40d;
		private const bool DefaultShowIncompleteResult = true;
		/// <summary>
		/// Any computed value equal to this constant is drawn as hiddenString, or left blank,
		/// instead of as a number. FormatPriceLabel, FormatStudyLabel and DrawLegendMarker all test
		/// for it.
		/// </summary>
		private const double HiddenValue = 1e108;
		/// <summary>
		/// Key into commandCollection for the menu whose subcommands receive the legend command and
		/// the two pane-specific slots.
		/// </summary>
		private const int MenuCommandId = 29474;
		/// <summary>
		/// The legend command is inserted right after this subcommand, or at the end of the menu
		/// when this subcommand is absent.
		/// </summary>
		private const int AnchorCommandId = 29456;
		/// <summary>
		/// Inserted as the first subcommand of the DrawingFeatureUI command by InitializeCommands
		/// and removed again by RestoreCommands.
		/// </summary>
		private const int DrawingUiSubCommandId = 29468;
		/// <summary>
		/// A selectedDrawingFeature equal to this value means no concrete drawing is chosen.
		/// HandleMouseUp creates a drawing only for values above it.
		/// </summary>
		private const int LastDrawingGroupCommand = (int)FinCommandID.DrawingFeatures;

		/// <summary>
		/// Set to true by the PriceDisplay setter. priceDisplayDefaulted turns true once
		/// DefaultPriceDisplay has derived a value, and it is cleared on data changes and on
		/// loading so the value is derived again.
		/// </summary>
		private PriceDisplay priceDisplay;
		private bool userConfiguredPriceDisplay;
		private bool priceDisplayDefaulted;
		/// <summary>
		/// Four slots indexed by PriceSeriesKind. GetPriceStudySeries creates the collection and
		/// its entries lazily.
		/// </summary>
		private StudySeriesCollection prices;
		/// <summary>
		/// Ordered list of the series attached to this gallery. A series' position in the list is
		/// the index passed to StudySeries.Attach, and LoadStudies reloads the series in this
		/// order. seriesCount tracks how many have been added.
		/// </summary>
		private ArrayList seriesList;
		private int seriesCount;
		internal AnalyticalCategoryBar legendBar;
		/// <summary>
		/// True when deactivation hid a visible legend bar, so the next activation shows it again.
		/// </summary>
		internal bool legendBarHidden;
		private string dragStartText;
		internal CommandCollection commandCollection;
		private CustomLegendItem pricesLegendItem;
		internal Pane hoveredPane;
		private StudiesCollection studies;
		private DrawingsCollection drawings;
		/// <summary>
		/// Start and end date and price of the drawing being dragged. Mouse down resets it, and
		/// FigureDrawingFeature fills and normalises it.
		/// </summary>
		private Bounds2 currentDrawing;
		private FinCommandID selectedDrawingFeature;
		private bool isProcessing;
		/// <summary>
		/// Parallel arrays: pointColorBackup[i] holds the original color of the close-series point
		/// at index pointIndexMap[i]. Both stay null while no colors are backed up.
		/// </summary>
		internal Color[] pointColorBackup;
		internal int[] pointIndexMap;
		private bool pricesLegendTextSetByUser;
		private DrawingFeatureUi featureUi;
		/// <summary>
		/// Cached adornments for the price pane title. A null value makes the next PaintPriceTitle
		/// rebuild them from priceTitleMask.
		/// </summary>
		private AdornmentCollection titlePainter;
		/// <summary>
		/// Holds the study whose title is being drawn, so the FormatStudyLabel callback knows which
		/// study to read from. It is null outside OnDragPositionChanged.
		/// </summary>
		private Study paintingStudy;
		/// <summary>
		/// Makes NextItem yield a single legend entry per legend loop. BeforeLoop resets it.
		/// </summary>
		private bool pricesLegendProcessed;
		/// <summary>
		/// Position in the menu subcommands of the two pane-specific slots, or -1 while those slots
		/// are not inserted.
		/// </summary>
		private int paneCommandIndex = -1;
		private string hiddenString = string.Empty;
		/// <summary>
		/// Attach replaces the "***" part with the localized change text when the gallery attaches
		/// outside loading.
		/// </summary>
		private string priceTitleMask = "%T%Ll%Ol%Cl***%Dp%Hl";
		internal int maxPanes = MAXPANES;
		/// <summary>
		/// -1 means no proportion has been recorded yet. Deactivation stores the pane's current
		/// proportion here.
		/// </summary>
		private double pricePaneProportion = -1d;
		private bool showIncompleteResult = DefaultShowIncompleteResult;
		private string pricesLegendText_ = string.Empty;
		/// <summary>
		/// Data point under the drag cursor, or -1 when there is none. The label and marker
		/// callbacks read it while title adornments are drawn.
		/// </summary>
		private int currentPointIndex = -1;

		/// <summary>
		/// Starts with no price display and no series. The studies and drawings collections are
		/// bound to this gallery, and the drawing selection holds the group id, which means no
		/// drawing type is chosen.
		/// </summary>
		public Analytical()
		{
			priceDisplay = PriceDisplay.None;
			userConfiguredPriceDisplay = priceDisplayDefaulted = false;
			prices = null;
			seriesList = null;
			seriesCount = 0;
			studies = new StudiesCollection( this );
			drawings = new DrawingsCollection( this );
			currentDrawing.StartPrice = currentDrawing.EndPrice = currentDrawing.StartDateTime = currentDrawing.EndDateTime = 0d;
			selectedDrawingFeature = FinCommandID.DrawingFeatures;
		}

		#region ChartAreas methods

		/// <summary>
		/// Only DynamicSeriesCount is answered here, by mapping the current series through an
		/// overlay study. Every other attribute comes from the base gallery.
		/// </summary>
		protected internal override object GetGalleryAttr( int gallery, GalleryAttribute nAttr, object param, PaintMarkBase pms )
		{
			switch( nAttr )
			{
				case GalleryAttribute.DynamicSeriesCount:
					return GetDynamicSeries( pms );
				default:
					return base.GetGalleryAttr( gallery, nAttr, param, pms );
			}
		}//GetGalleryAttr

		protected internal override System.Drawing.Bitmap GetGalleryBitmap()
		{
			return DrawingHelper.LoadImageResource( "Analytical" );
		}//GetGalleryBitmap

		protected internal override string[] GetGalleryString()
		{
			return new string[] { ((IResourceProvider)ParentChart).GetString( "analytical_chart_name" ) };
		}//GetGalleryString

		protected internal override GalleryProp GetGalleryProperties( int gallery )
		{
			return GalleryProp.Style | GalleryProp.Financial | GalleryProp.Smart | GalleryProp.NoZoom | GalleryProp.NoFlip;
		}//GetGalleryProperties

		/// <summary>
		/// Painting is entirely delegated to PaintSubGallery.
		/// </summary>
		protected internal override void PaintGallery( int gallery, PaintMarkBase pms, out int changeSeries, out int changePoints )
		{
			PaintSubGallery( gallery, pms, out changeSeries, out changePoints );
		}//PaintGallery

		#endregion ChartAreas methods

		#region Set Defaults

		/// <summary>
		/// Clears both price display flags, so the next read of PriceDisplay derives the value
		/// again from the data bindings.
		/// </summary>
		protected internal override void SetDefaults()
		{
			base.SetDefaults();
			this.priceDisplay = PriceDisplay.None;
			this.userConfiguredPriceDisplay = priceDisplayDefaulted = false;
		}
		#endregion Set Defaults

		#region serializes and synchs

		/// <summary>
		/// Reads or writes the gallery state through pers. When loading, fresh collections are
		/// filled by the persister and only then replace the live ones, so the live state is never
		/// half filled. The pricesLegendItem cache is dropped so it is rebuilt with the loaded
		/// text.
		/// </summary>
		protected internal override void SerializeChart( bool saving, IPersistBase pers )
		{
			StudiesCollection studies = null;
			DrawingsCollection drawings = null;
			StudySeriesCollection prices = null;

			base.SerializeChart( saving, pers );

			// These three values are exchanged only for file versions 1 and later.
			if( pers.FileVersion >= 1 )
			{
				pers.Serialize( "ShowIncompleteResult", ref showIncompleteResult, true );
				// The flag is exchanged before ShouldSerializePricesLegendText is tested. When
				// loading, the value just read therefore decides whether the text itself is read.
				pers.Serialize( "PricesLegendTextSetByUser", ref pricesLegendTextSetByUser, false );
				if( ShouldSerializePricesLegendText() )
				{
					pers.Serialize( "PricesLegendText", ref pricesLegendText_ );
				}
			}
			// As with the legend text, this flag must be exchanged before
			// ShouldSerializePriceDisplay reads it. PriceDisplay is stored only when the user
			// chose it.
			pers.Serialize( "UserConfiguredPriceDisplay", ref userConfiguredPriceDisplay, false );

			if( ShouldSerializePriceDisplay() )
			{
				priceDisplay = (PriceDisplay)pers.Serialize( "PriceDisplay", (Enum)priceDisplay, PriceDisplay.None );
				// The cached title depends on the display mode, so it is dropped and rebuilt with
				// the new value.
				ResetTitlePainter();
			}

			if( !saving )
			{
				// A loaded chart derives its default display again from its own bindings.
				priceDisplayDefaulted = false;
			}

			if( saving )
			{
				studies = this.studies;
				drawings = this.drawings;
				prices = this.prices;
			}
			else
			{
				studies = new StudiesCollection( this );
				drawings = new DrawingsCollection( this );
				// Empty container with one null slot for each PriceSeriesKind. The persister fills
				// these slots with the stored series.
				prices = new StudySeriesCollection( new StudySeries[4] );
			}

			studies = (StudiesCollection)pers.Serialize( "Studies", studies, null, ObjFlags.NotPublished | ObjFlags.ShowWarning | ObjFlags.Sorted );
			drawings = (DrawingsCollection)pers.Serialize( "Drawings", drawings, null, ObjFlags.NotPublished | ObjFlags.ShowWarning | ObjFlags.Sorted );
			legendBar = (AnalyticalCategoryBar)pers.Serialize( "AnalyticalCategoryBar", legendBar, null, ObjFlags.SuppressDefaultConstructorCheck );
			pers.Serialize( "AnalyticalLegendCategBar", ref legendBarHidden, false );
			pers.Serialize( "PricesPaneTitleMask", ref priceTitleMask );
			pers.Serialize( "MaxPanes", ref maxPanes, MAXPANES );
			pers.Serialize( "PricePaneProportion", ref pricePaneProportion, -1d );
			prices = (StudySeriesCollection)pers.Serialize( "PriceSeries", prices, null, ObjFlags.NotPublished | ObjFlags.Sorted | ObjFlags.ShowError );

			if( !saving )
			{
				this.studies = studies;
				this.prices = prices;
				this.drawings = drawings;
				// Forces PricesUserLegBoxItem to rebuild the legend item from the loaded
				// PricesLegendText.
				pricesLegendItem = null;
			}
		}//SerializeChart

		/// <summary>
		/// The price series references are dropped before the base class detaches the gallery.
		/// </summary>
		protected internal override void RemoveFromChart()
		{
			this.RemovePrices();
			base.RemoveFromChart();
		}

		/// <summary>
		/// A null argument means detaching: the legend bar is removed, the commands are restored
		/// and the series list is cleared before the base class detaches. When attaching during
		/// loading or designer initialization, the loaded price series get the chart ambient and
		/// the studies and drawings are attached. Otherwise the localized strings are fetched.
		/// </summary>
		protected internal override void Attach( Financial finext )
		{
			if( finext == null )
			{
				if( legendBar != null )
				{
					ParentChart.Core.RemoveBar( legendBar );
					ParentChart.UpdateLayout();
				}
				RestoreCommands( ParentChart, commandCollection );
				ClearSeriesList();
			}

			base.Attach( finext );

			if( finext == null )
				return;

			if( legendBar != null )
			{
				legendBar.Financial = finext;
			}

			// Objects that come from loading or designer output already exist and only need to be
			// linked to this gallery and chart.
			if( isLoading || finext.IsInitializingFromDesignerOutput )
			{
				if( prices != null )
				{
					StudySeries[] pricesArray = prices.GetAllSeries();

					for( int i = 0; i < pricesArray.Length; ++i )
					{
						StudySeries ss = pricesArray[i];

						if( ss != null )
						{
							((IRequiresAmbient)ss.Attributes).SetAmbient( ParentChart.Ambient );
						}
					}
				}

				foreach( Study study in studies )
				{
					study.Attach( this );
				}

				foreach( DrawingFeature d in drawings )
				{
					d.Attach( this );
				}
			}
			else
			{
				IResourceProvider resources = finext;
				hiddenString = resources.GetString( "HiddenString" );
				// Replaces the "***" part of the mask with the localized change text. After the
				// first replacement no "***" is left, so later calls change nothing.
				priceTitleMask = priceTitleMask.Replace( "***", resources.GetString( "ChangeString" ) );
			}

			isLoading = false;
		}//Attach

		/// <summary>
		/// Runs once per command collection: an existing collection or a null argument makes it
		/// return right away. The method returns false on every path.
		/// </summary>
		protected internal override bool InitializeCommands( Financial finX, CommandCollection commands )
		{
			if( commandCollection != null || commands == null || finX == null )
				return false;

			commandCollection = commands;
			Command command = finX.CommandHandler.GetCommand( FinCommandID.DrawingFeatureUI );
			if( command != null )
			{
				command.SubCommands.Insert( 0, DrawingUiSubCommandId );
			}
			if( IsActive )
			{
				InsertLegendCommand();
			}
			return false;
		}

		/// <summary>
		/// Undoes InitializeCommands by removing the inserted subcommand and forgetting the
		/// collection, so a later InitializeCommands can run again.
		/// </summary>
		protected internal void RestoreCommands( Financial finX, CommandCollection commands )
		{
			Command command = finX.CommandHandler.GetCommand( FinCommandID.DrawingFeatureUI );
			if( command != null )
			{
				finX.CommandHandler.RemoveSubCommand( command, (CommandId)DrawingUiSubCommandId );
			}
			commandCollection = null;
		}

		internal void RefreshCommandsAndLegend()
		{
			if( ParentChart.CommandHandler != null )
			{
				ParentChart.CommandHandler.UpdateCommandStates();
			}
			if( legendBar != null )
			{
				legendBar.RefreshStudyItems();
			}
		}

		#endregion serializes and synchs

		#region AutoRecalculate

		/// <summary>
		/// Enables dual data on the chart. The secondary array is later copied into the X values
		/// and read as dates.
		/// </summary>
		protected internal override void ConfigureChartData( IDualData dualData )
		{
			ParentChart.ChartData.EnableDualData();
		}

		/// <summary>
		/// Activation also requires the bound data to support the current PriceDisplay; see
		/// IsValidPriceDisplay.
		/// </summary>
		protected internal override bool CanActivate( int nSeries )
		{
			return base.CanActivate( nSeries ) && IsValidPriceDisplay();
		}

		protected internal override GoodSourceDataFlags GetRequiredDataSeries()
		{
			return GetPriceDisplayRequiredDataSeries();
		}

		/// <summary>
		/// Series flags are reported only for a display the user chose. A derived display yields
		/// None, so a Close display set by the user requires only the close series.
		/// </summary>
		protected internal GoodSourceDataFlags GetPriceDisplayRequiredDataSeries()
		{
			PriceDisplay priceDisplay = this.PriceDisplay;

			if( ShouldSerializePriceDisplay() )
			{
				switch( priceDisplay )
				{
					case PriceDisplay.Close:
						return GoodSourceDataFlags.Close;
					case PriceDisplay.HighLowClose:
						return GoodSourceDataFlags.Low | GoodSourceDataFlags.High | GoodSourceDataFlags.Close;
					case PriceDisplay.OpenHighLowClose:
					case PriceDisplay.CandleStick:
						return GoodSourceDataFlags.AllNoVol;
				}
			}
			return GoodSourceDataFlags.None;
		}

		/// <summary>
		/// Study plotting data is subtracted before the index is validated. For example, dataSeries
		/// 7 with 2 counted studies validates index 5.
		/// </summary>
		protected internal override void IsApplicableConfiguration( ValidationInfo validationInfo, int dataSeries )
		{
			int analyticalStudiesPlottingDataCount = Studies.SumStaticStudies( true );

			ParentChart.DataBindingSettings.ValidateSeriesIndex( validationInfo, dataSeries - analyticalStudiesPlottingDataCount );
		}

		#region Recalculate
		/// <summary>
		/// A data change may alter the available series, so the derived display and the cached
		/// title are both reset.
		/// </summary>
		protected internal override void OnDataChanged()
		{
			priceDisplayDefaulted = false;
			ResetTitlePainter();
			base.OnDataChanged();
		}

		protected internal override void PreProcessGallery( bool bActivate )
		{
			base.PreProcessGallery( bActivate );
			if( bActivate )
			{
				ParentChart.CommandHandler.SetCommandsEnabled( true );
			}
			else
			{
				ParentChart.CommandHandler.SetCommandsEnabled( false );
			}
		}//PreProcessGallery

		/// <summary>
		/// On activation the price series are registered first, which puts them at the start of
		/// seriesList, before the base class and LoadStudies load data. Deactivation restores the
		/// legend, point colors and menu, and records whether the legend bar was visible. The scale
		/// is recalculated in both cases.
		/// </summary>
		protected internal override void ProcessGallery( bool bActivate )
		{
			if( bActivate )
			{
				if( seriesList != null )
				{
					seriesList.Clear();
				}
				seriesCount = 0;
				LoadPriceSeries();
			}

			base.ProcessGallery( bActivate );
			UpdatePricePane( bActivate );
			LoadStudies( bActivate );

			if( bActivate )
			{
				ConfigurePriceSeriesGallery();
				RefreshPricesLegendPicture();
				Drawings.MarkDirty();
				MovePricesLegendFirst();

				// The bar is shown again only if the previous deactivation hid it.
				if( legendBar != null && !legendBar.Visible && legendBarHidden )
				{
					legendBar.Visible = true;
				}
				RefreshCommandsAndLegend();
				InsertLegendCommand();
			}
			else
			{
				ResetPricesLegend();
				UpdatePointColors( false );
				ResetPricesLegendAttributes();

				// legendBarHidden remembers whether the bar was hidden here, so the next
				// activation restores exactly that state.
				if( legendBar != null && legendBar.Visible )
				{
					legendBar.Visible = false;
					legendBarHidden = true;
				}
				else
				{
					legendBarHidden = false;
				}
				RemoveLegendCommand();
			}

			ParentChart.Chart.RecalculateScale();
		}//ProcessGallery

		/// <summary>
		/// Does nothing unless the gallery is attached to a chart, auto recalculation is on and the
		/// gallery is active. The order matters: price series are rebound to the current primary
		/// data, dates are copied into X, point colors are updated, and then the studies are
		/// invalidated so they recompute from fresh inputs.
		/// </summary>
		protected internal override void RecalculateChart()
		{
			if( ParentChart == null )
				return;
			if( ParentChart.Chart == null )
				return;
			if( !AutoRecalc )
				return;
			if( !IsActive )
				return;

			base.RecalculateChart();

			LoadPriceData();

			CopyPriceData();

			UpdatePointColors( true );

			this.RecalculateStudies( false );

			Drawings.MarkDirty();

			ParentChart.Chart.RecalculateScale();
		}

		/// <summary>
		/// Marks every study for recalculation. The scale is recomputed only when requested.
		/// </summary>
		protected internal void RecalculateStudies( bool recalcScale )
		{
			foreach( Study study in Studies )
			{
				study.Invalidate( false );
			}

			if( recalcScale )
			{
				ParentChart.Chart.RecalculateScale();
			}
		}//RecalculateStudies

		/// <summary>
		/// With no registered series, the chart data is cleared instead of drawing stale values.
		/// </summary>
		protected internal override void CalculateChart()
		{
			IDataEx data = ParentChart.ChartData.GetData();

			if( seriesCount <= 0 )
			{
				FinancialChartData.ClearData( data );
			}
		}//CalculateChart

		#endregion Recalculate

		#endregion AutoRecalculate

		#region Point colors

		/// <summary>
		/// Writes each backed-up color back to its mapped close-series point, including Color.Empty
		/// for points that had no own color. It then nulls both arrays, which allows a new backup.
		/// </summary>
		internal void RestorePointColors()
		{
			if( pointColorBackup == null )
				return;

			PointAttributesCollection points = ParentChart.Chart.Points;
			int closeSeries = ParentChart.DataBindingSettings.CloseSeries;

			for( int i = 0; i < pointIndexMap.Length; i++ )
			{
				points[closeSeries, pointIndexMap[i]].Color = pointColorBackup[i];
			}
			pointColorBackup = null;
			pointIndexMap = null;
		}

		/// <summary>
		/// hide=false always restores. hide=true also restores when a multiple-day intraday chart
		/// shows a display other than Close while a backup exists. A new backup is made only for
		/// uncompressed multiple-day intraday data in Close mode with no backup in place. In that
		/// case each close point whose next date falls on a later whole day is made transparent,
		/// after its color is saved.
		/// </summary>
		private void UpdatePointColors( bool hide )
		{
			PointAttributesCollection points = ParentChart.Chart.Points;
			int closeSeries = ParentChart.DataBindingSettings.CloseSeries;

			if( !hide || ( IntraDay.Enabled && IntraDay.IntraDayType == IntraDayType.MultipleDay && this.PriceDisplay != PriceDisplay.Close && pointColorBackup != null ) )
			{
				RestorePointColors();
				return;
			}

			if( !IntraDay.Enabled || ParentChart.Compression.Enabled || IntraDay.IntraDayType != IntraDayType.MultipleDay || this.PriceDisplay != PriceDisplay.Close || pointColorBackup != null )
				return;

			IChartDataSource source = ParentChart.ChartData;
			IDataArray dates = source.SecondaryData();
			// Capacity is the number of whole days between the first and last date. For example,
			// dates from 10.2 to 13.7 give 13 - 10 = 3 slots, which the day-boundary count cannot
			// exceed.
			pointColorBackup = new Color[(int)dates[0, source.ItemCount() - 1] - (int)dates[0, 0]];
			pointIndexMap = new int[pointColorBackup.Length];

			int count = 0;
			// Scans from index 1 up to the second to last point and compares each date with the
			// next one. A point counts only when the next date's whole-day part is larger.
			for( int i = 1; i < source.ItemCount() - 1; i++ )
			{
				if( (int)dates[0, i + 1] <= (int)dates[0, i] )
					continue;

				PointAttributes point = points[closeSeries, i];
				if( point.ShouldSerializeColor() )
				{
					pointColorBackup[count] = point.Color;
				}
				else
				{
					pointColorBackup[count] = Color.Empty;
				}
				pointIndexMap[count] = i;
				point.Color = Color.Transparent;
				count++;
			}
			// Trims both arrays to the boundaries actually found, so RestorePointColors loops only
			// over real entries.
			Array.Resize( ref pointColorBackup, count );
			Array.Resize( ref pointIndexMap, count );
		}

		#endregion Point colors

		/// <summary>
		/// The first overlay study that claims the current series index maps it. Without such a
		/// study the index is returned unchanged.
		/// </summary>
		protected internal int GetDynamicSeries( PaintMarkBase pms )
		{
			foreach( Study study in Studies )
			{
				if( study.IsOverlay() && study.IsValidSeriesIndex( pms.m_currentSeries ) )
				{
					return study.MapIndex( pms.m_currentSeries );
				}
			}
			return pms.m_currentSeries;
		}

		#region Zoom

		/// <summary>
		/// Zooms the X axis and updates the layout at once, so the scroll view read next is
		/// current. The price axis is then fitted to the prices inside that view, and user
		/// scrolling marks the drawings dirty so they are recomputed.
		/// </summary>
		internal override void OnRangeChanged( double start, double end )
		{
			Chart chart = ParentChart.Chart;
			XAxis.Zoom( start, end );
			chart.UpdateSizeNow();

			double max = 0d;
			double min = 0d;
			XAxis.GetScrollView( out min, out max );
			GetVisiblePriceRange( min, max, ref min, ref max );
			PriceAxis.Zoom( min, max );
			ParentChart.IsZoomed = true;
			ParentChart.CommandHandler.UpdateCommandStates();
			chart.UserScroll += new AxisEventHandler( this.OnUserScroll );
		}

		internal override void OnSeriesChanged()
		{
			Chart chart = ParentChart.Chart;
			XAxis.ZoomOff();
			PriceAxis.ZoomOff();
			chart.UserScroll -= new AxisEventHandler( this.OnUserScroll );
			ParentChart.IsZoomed = false;
		}

		/// <summary>
		/// Starts min at the axis maximum and max at the axis minimum, so any visible value narrows
		/// them. Close mode uses the close series as both high and low.
		/// </summary>
		internal void GetVisiblePriceRange( double start, double end, ref double min, ref double max )
		{
			Axis axis = PriceAxis;
			min = axis.Max;
			max = axis.Min;
			IDataArray values = ParentChart.Chart.Data.Y;

			int highSeries;
			int lowSeries;
			if( this.PriceDisplay == PriceDisplay.Close )
			{
				lowSeries = highSeries = ParentChart.DataBindingSettings.CloseSeries;
			}
			else
			{
				highSeries = ParentChart.DataBindingSettings.HighSeries;
				lowSeries = ParentChart.DataBindingSettings.LowSeries;
			}

			// X positions are 1-based while data indices are 0-based. For example, start 5 and end
			// 8 visit indices 4 to 7.
			for( int i = (int)start - 1; i < end; i++ )
			{
				max = Math.Max( values[highSeries, i], max );
				min = Math.Min( values[lowSeries, i], min );
			}
		}

		private void OnUserScroll( object sender, AxisEventArgs e )
		{
			Drawings.MarkDirty();
		}

		#endregion Zoom

		/// <summary>
		/// Created once. The bar is linked to the chart only when both this gallery and its chart
		/// are attached; otherwise Attach links it later.
		/// </summary>
		private void CreateLegendBar()
		{
			if( legendBar != null )
				return;

			legendBar = new AnalyticalCategoryBar();

			if( IsAttached && ParentChart.IsAttached )
			{
				legendBar.Financial = ParentChart;
			}
		}

		#region Pane titles

		/// <summary>
		/// Uses a fixed number of decimals: 0 to 4 are used as given, and any other count uses
		/// five. For example, decimals 2 and 3.14159 give "3.14".
		/// </summary>
		private string FormatValue( int decimals, double value )
		{
			string format;
			switch( decimals )
			{
				case 0:
					format = "{0:0}";
					break;
				case 1:
					format = "{0:0.0}";
					break;
				case 2:
					format = "{0:0.00}";
					break;
				case 3:
					format = "{0:0.000}";
					break;
				case 4:
					format = "{0:0.0000}";
					break;
				default:
					format = "{0:0.00000}";
					break;
			}
			return string.Format( format, value );
		}

		/// <summary>
		/// Dropping the painter makes the next PaintPriceTitle rebuild every adornment from the
		/// mask.
		/// </summary>
		private void ResetTitlePainter()
		{
			if( titlePainter == null )
				return;

			titlePainter.Clear();
			titlePainter = null;
		}

		/// <summary>
		/// A brush is replaced only when its color actually differs from the requested one.
		/// </summary>
		private void UpdateTitleBrushes( Color backColor, Color textColor )
		{
			if( !DrawingHelper.AreColorsEqual( titlePainter.FirstBrush.Color, backColor ) )
			{
				SolidBrush brush = new SolidBrush( backColor );
				titlePainter.FirstBrush = brush;
				brush.Dispose();
			}
			if( !DrawingHelper.AreColorsEqual( titlePainter.SecondBrush.Color, textColor ) )
			{
				SolidBrush brush = new SolidBrush( textColor );
				titlePainter.SecondBrush = brush;
				brush.Dispose();
			}
		}

		/// <summary>
		/// True when the character after index exists and is 'l' or 'L'. Both suffix helpers check
		/// the bounds, so a code at the end of the mask is safe.
		/// </summary>
		private static bool HasLabelSuffix( char[] mask, int index )
		{
			return index + 1 < mask.Length && ( mask[index + 1] == 'l' || mask[index + 1] == 'L' );
		}

		private static bool HasPercentSuffix( char[] mask, int index )
		{
			return index + 1 < mask.Length && ( mask[index + 1] == 'p' || mask[index + 1] == 'P' );
		}

		/// <summary>
		/// Builds the title adornments once from priceTitleMask and reuses them. Later calls only
		/// adjust width and brushes. Plain text between codes is collected and flushed as one
		/// adornment before each code. Value adornments carry a key letter that FormatPriceLabel
		/// resolves for currentPointIndex each time the title is drawn. Nothing is drawn for an
		/// index past the last data point.
		/// </summary>
		private void PaintPriceTitle( int index, Graphics g, Color backColor )
		{
			IDataArrayEx values = (IDataArrayEx)ParentChart.ChartData.GetData().Y;
			if( index >= values.Data.Points )
				return;

			Pane pane = ParentChart.Chart.Panes[0];
			Font titleFont = pane.Title.Font;
			Font boldFont = new Font( titleFont, FontStyle.Bold );
			bool rebuild = false;

			if( titlePainter == null )
			{
				titlePainter = new AdornmentCollection( titleFont, backColor, PriceAxis.TextColor, ParentChart.Chart );
				titlePainter.Width = pane.BoundingRectangle.Width;
				// Height is the measured height of one bold character. The title is drawn that
				// distance above the pane's top edge.
				titlePainter.Height = (int)g.MeasureString( "W", boldFont ).Height;
				rebuild = true;
			}
			else
			{
				if( titlePainter.Width != pane.BoundingRectangle.Width )
				{
					titlePainter.Width = pane.BoundingRectangle.Width;
				}
				UpdateTitleBrushes( backColor, PriceAxis.TextColor );
			}

			if( rebuild )
			{
				IChartDataSource source = ParentChart.ChartData;
				int decimals = PriceAxis.LabelsFormat.Decimals;
				DataBindingSettings bindings = ParentChart.DataBindingSettings;
				string maxText = ParentChart.ValuePrefix + FormatValue( decimals, PriceAxis.Max );
				char[] mask = priceTitleMask.ToCharArray();
				string text = "";
				int length = mask.Length;

				for( int i = 0; i < length; i++ )
				{
					char c = mask[i];

					// "%%" emits one literal percent sign.
					if( c == '%' && i + 1 < length && mask[i + 1] == '%' )
					{
						text += c;
						i++;
						continue;
					}

					// Ordinary characters, and a '%' that ends the mask, are kept as literal text.
					if( c != '%' || i + 1 >= length )
					{
						text += c;
						continue;
					}

					c = mask[++i];
					titlePainter.AddAdornment( new TextAdornment( text, titleFont.Style ) );
					text = "";

					switch( c )
					{
						case 'C':
						case 'c':
							// With close data, "%Cl" adds the close series text followed by " ="
							// and then the "C" value. Without close data, a following 'l' is
							// skipped so it is not printed.
							if( bindings.HasCloseSeriesData )
							{
								if( HasLabelSuffix( mask, i ) )
								{
									titlePainter.AddAdornment( new TextAdornment( ClosePriceSeries.Text + " =", titleFont.Style ) );
									i++;
								}
								titlePainter.AddAdornment( new TextAdornment( "C", maxText, StringAlignment.Near, new ParseStyleHandler( FormatPriceLabel ), boldFont.Style ) );
							}
							else if( HasLabelSuffix( mask, i ) )
							{
								i++;
							}
							break;

						case 'D':
						case 'd':
							{
								// "%Dp" adds a right-aligned "D" change and a "P" percent. A plain
								// "%D" adds a legend marker 8 wide drawn by DrawLegendMarker
								// before the "D" value.
								string changeText = ParentChart.ValuePrefix + FormatValue( decimals, ParentChart.ChartData.GetMaxAbsChange() );
								if( HasPercentSuffix( mask, i ) )
								{
									string percentText = "(" + FormatValue( decimals, ParentChart.ChartData.GetMaxRelativeChange() * 100d ) + "%)";
									titlePainter.AddAdornment( new TextAdornment( "D", changeText, StringAlignment.Far, new ParseStyleHandler( FormatPriceLabel ), boldFont.Style ) );
									titlePainter.AddAdornment( new TextAdornment( "P", percentText, StringAlignment.Near, new ParseStyleHandler( FormatPriceLabel ), boldFont.Style ) );
									i++;
								}
								else
								{
									titlePainter.AddAdornment( new TextAdornment( 8, new DrawTextHandler( DrawLegendMarker ) ) );
									titlePainter.AddAdornment( new TextAdornment( "D", maxText, StringAlignment.Near, new ParseStyleHandler( FormatPriceLabel ), boldFont.Style ) );
								}
							}
							break;

						case 'H':
						case 'h':
							// High and low values are shown only when their data exists and the
							// display is not Close.
							if( bindings.HasHighSeriesData && this.PriceDisplay != PriceDisplay.Close )
							{
								if( HasLabelSuffix( mask, i ) )
								{
									titlePainter.AddAdornment( new TextAdornment( HighPriceSeries.Text + " =", titleFont.Style ) );
									i++;
								}
								titlePainter.AddAdornment( new TextAdornment( "H", maxText, StringAlignment.Near, new ParseStyleHandler( FormatPriceLabel ), boldFont.Style ) );
							}
							else if( HasLabelSuffix( mask, i ) )
							{
								i++;
							}
							break;

						case 'L':
						case 'l':
							if( bindings.HasLowSeriesData && this.PriceDisplay != PriceDisplay.Close )
							{
								if( HasLabelSuffix( mask, i ) )
								{
									titlePainter.AddAdornment( new TextAdornment( LowPriceSeries.Text + " =", titleFont.Style ) );
									i++;
								}
								titlePainter.AddAdornment( new TextAdornment( "L", maxText, StringAlignment.Near, new ParseStyleHandler( FormatPriceLabel ), boldFont.Style ) );
							}
							else if( HasLabelSuffix( mask, i ) )
							{
								i++;
							}
							break;

						case 'O':
						case 'o':
							// The open value is shown only for the OpenHighLowClose and
							// CandleStick displays.
							if( bindings.HasOpenSeriesData && ( this.PriceDisplay == PriceDisplay.OpenHighLowClose || this.PriceDisplay == PriceDisplay.CandleStick ) )
							{
								if( HasLabelSuffix( mask, i ) )
								{
									titlePainter.AddAdornment( new TextAdornment( OpenPriceSeries.Text + " =", titleFont.Style ) );
									i++;
								}
								titlePainter.AddAdornment( new TextAdornment( "O", maxText, StringAlignment.Near, new ParseStyleHandler( FormatPriceLabel ), boldFont.Style ) );
							}
							else if( HasLabelSuffix( mask, i ) )
							{
								i++;
							}
							break;

						case 'T':
						case 't':
							if( source != null && source.HasXValues() )
							{
								titlePainter.AddAdornment( new TextAdornment( "T", "32/12/2005", StringAlignment.Near, new ParseStyleHandler( FormatPriceLabel ), boldFont.Style ) );
							}
							break;

						// An unknown letter after '%' is kept as text, but the '%' itself is
						// dropped.
						default:
							text += c;
							break;
					}
				}

				if( text.Length > 0 )
				{
					titlePainter.AddAdornment( new TextAdornment( text, titleFont.Style ) );
				}
			}

			titlePainter.DrawAdornments( g, pane.BoundingRectangle.X, pane.BoundingRectangle.Y - titlePainter.Height );
			boldFont.Dispose();
		}

		/// <summary>
		/// Resolves a title key into the text, color and style to draw. C, H, L and O give the
		/// rounded series value with the value prefix, or 0 when that series has no data. D and P
		/// are colored by sign: red when negative, green when positive. T gives the point's date or
		/// time. Any other key is returned unchanged.
		/// </summary>
		internal void FormatPriceLabel( string key, out string text, out Color color, out FontStyle style )
		{
			text = key;
			color = Color.Empty;
			style = FontStyle.Bold;
			DataBindingSettings bindings = ParentChart.DataBindingSettings;
			int decimals = PriceAxis.LabelsFormat.Decimals;
			IData data = ParentChart.ChartData.GetData();
			IDataArray values = data.Y;
			char code = key[0];
			double value = 0d;

			switch( code )
			{
				case 'C':
					if( bindings.HasCloseSeriesData )
					{
						value = Math.Round( values[ClosePriceSeries.SeriesIndex, currentPointIndex], decimals );
					}
					break;

				case 'H':
					if( bindings.HasHighSeriesData )
					{
						value = Math.Round( values[HighPriceSeries.SeriesIndex, currentPointIndex], decimals );
					}
					break;

				case 'L':
					if( bindings.HasLowSeriesData )
					{
						value = Math.Round( values[LowPriceSeries.SeriesIndex, currentPointIndex], decimals );
					}
					break;

				case 'O':
					if( bindings.HasOpenSeriesData )
					{
						value = Math.Round( values[OpenPriceSeries.SeriesIndex, currentPointIndex], decimals );
					}
					break;

				case 'D':
				case 'P':
					{
						double difference;
						double basis;
						// For example, a rounded difference of -1.5 with basis 30 and 2 decimals
						// gives red "1.50" for D and "(5.00%)" for P.
						value = FinancialChartData.ComputeRoundedDifference( values, ClosePriceSeries.SeriesIndex, currentPointIndex, decimals, out difference, out basis );
						if( value == HiddenValue )
						{
							style = FontStyle.Regular;
							// A hidden change shows hiddenString in the D slot and leaves the P
							// slot empty, in regular style.
							text = ( code == 'D' ) ? hiddenString : string.Empty;
							return;
						}

						if( value < 0d )
						{
							color = Color.Red;
						}
						else if( value > 0d )
						{
							color = Color.Green;
						}
						value = Math.Abs( value );

						if( code == 'P' )
						{
							value /= basis;
							text = "(" + FormatValue( decimals, value * 100d ) + "%)";
							return;
						}
					}
					break;

				case 'T':
					{
						// X values are read as OLE Automation dates. A time-formatted X axis shows
						// the time, and any other format shows the date.
						DateTime date = DateTime.FromOADate( data.X[currentPointIndex] );
						if( XAxis.LabelsFormat.Format == AxisFormat.Time )
						{
							text = date.ToShortTimeString() + " ";
						}
						else
						{
							text = date.ToShortDateString() + " ";
						}
					}
					return;

				default:
					return;
			}

			if( value == HiddenValue )
			{
				text = hiddenString;
			}
			else
			{
				text = ParentChart.ValuePrefix + FormatValue( decimals, value );
			}
		}

		/// <summary>
		/// Clears a square of side width/2*2+1 around the marker center and draws an up triangle
		/// for a rise or a down triangle for a fall. With width 8, half is 4, giving a 9x9 square.
		/// The first point has no previous value, so only the square is cleared. A hidden change
		/// leaves the area untouched, and a zero change leaves it blank.
		/// </summary>
		internal void DrawLegendMarker( Graphics g, Rectangle bounds, Brush backBrush, Brush foreBrush, Font font, string text, StringAlignment alignment )
		{
			int half = bounds.Width / 2;
			Point[] points = new Point[3];
			int x = bounds.X + 3;
			int y = (int)g.ClipBounds.Height / 2 + 1;

			if( currentPointIndex <= 0 )
			{
				g.FillRectangle( backBrush, x - half, y - half, half * 2 + 1, half * 2 + 1 );
				return;
			}

			double difference;
			double basis;
			IData data = ParentChart.ChartData.GetData();
			double change = FinancialChartData.ComputeRoundedDifference( data.Y, ClosePriceSeries.SeriesIndex, currentPointIndex, PriceAxis.LabelsFormat.Decimals, out difference, out basis );
			if( change == HiddenValue )
				return;

			Brush brush = Brushes.Black;
			if( change < 0d )
			{
				brush = Brushes.Red;
			}
			else if( change > 0d )
			{
				brush = Brushes.Green;
			}

			if( change >= 0d )
			{
				points[0].X = x;
				points[0].Y = y - half;
				points[1].X = x - half;
				points[1].Y = y + half;
				points[2].X = x + half;
				points[2].Y = y + half;
			}
			else
			{
				points[0].X = x;
				points[0].Y = y + half;
				points[1].X = x - half;
				points[1].Y = y - half;
				points[2].X = x + half;
				points[2].Y = y - half;
			}

			g.FillRectangle( backBrush, x - half, y - half, half * 2 + 1, half * 2 + 1 );

			if( change == 0d )
				return;

			g.FillPolygon( brush, points );
			g.DrawPolygon( change > 0d ? Pens.DarkGreen : Pens.DarkRed, points );
		}

		/// <summary>
		/// The key is the series position as text, set when the study painter was built, and it is
		/// parsed back to read that series. For example, value 2500 with ScaleUnit 1000 and 1
		/// decimal shows "2.5". Unlike price labels, no value prefix is added.
		/// </summary>
		internal void FormatStudyLabel( string key, out string text, out Color color, out FontStyle style )
		{
			text = key;
			color = Color.Empty;
			style = FontStyle.Bold;

			if( paintingStudy == null )
				return;

			int decimals = paintingStudy.AxisY.LabelsFormat.Decimals;
			double value = paintingStudy[int.Parse( key ), currentPointIndex];

			if( value == HiddenValue )
			{
				text = hiddenString;
				style = FontStyle.Regular;
				return;
			}

			value = Math.Round( value / paintingStudy.AxisY.ScaleUnit, decimals );
			text = FormatValue( decimals, value );
		}

		#endregion Pane titles

		#region Mouse

		internal override void ResetDrag()
		{
			currentPointIndex = -1;
			base.ResetDrag();
		}

		/// <summary>
		/// Repaints the price title and then each visible non-price study title for the new point.
		/// Nothing is done when the index did not change. Study titles are skipped when no price
		/// title painter exists, because study painters copy its width and height.
		/// </summary>
		internal override void OnDragPositionChanged( int index )
		{
			if( currentPointIndex == index )
				return;

			Control window = (Control)ParentChart.Core.Window;
			using( Graphics g = window.CreateGraphics() )
			{
				currentPointIndex = index;
				PaintPriceTitle( index, g, window.BackColor );

				if( titlePainter == null )
					return;

				foreach( Study study in studies )
				{
					if( !study.Visible || study.IsPriceStudy )
						continue;

					Pane pane = study.AxisY.Pane;

					// An existing study painter is only resized and given new brush colors. A new
					// one is built with a "text =" adornment and a value adornment for each series
					// of the study.
					if( study.TitlePainter != null && study.TitlePainter.Width != pane.BoundingRectangle.Width )
					{
						study.TitlePainter.Width = pane.BoundingRectangle.Width;
					}

					if( study.TitlePainter != null )
					{
						if( !DrawingHelper.AreColorsEqual( study.TitlePainter.FirstBrush.Color, window.BackColor ) )
						{
							SolidBrush brush = new SolidBrush( window.BackColor );
							study.TitlePainter.FirstBrush = brush;
							brush.Dispose();
						}
						if( !DrawingHelper.AreColorsEqual( study.TitlePainter.SecondBrush.Color, study.AxisY.TextColor ) )
						{
							SolidBrush brush = new SolidBrush( study.AxisY.TextColor );
							study.TitlePainter.SecondBrush = brush;
							brush.Dispose();
						}
					}
					else
					{
						Font font = pane.Title.Font;
						int decimals = study.AxisY.LabelsFormat.Decimals;
						AdornmentCollection painter = new AdornmentCollection( font, window.BackColor, study.AxisY.TextColor, ParentChart.Chart );
						painter.Width = titlePainter.Width;
						painter.Height = titlePainter.Height;

						// Pane separations from 0 up to the title height plus one leave no room,
						// so the study title gets zero height there.
						if( pane.Separation > -1 && pane.Separation < titlePainter.Height + 2 )
						{
							painter.Height = 0;
						}

						int seriesIndex = 0;
						StudySeries[] seriesArray = study.Series.GetAllSeries();
						for( int i = 0; i < seriesArray.Length; i++ )
						{
							StudySeries series = seriesArray[i];
							painter.AddAdornment( new TextAdornment( series.Attributes.Text + " =", font.Style ) );
							painter.AddAdornment( new TextAdornment( seriesIndex.ToString(), ParentChart.ValuePrefix + FormatValue( decimals, study.AxisY.Max ), StringAlignment.Near, new ParseStyleHandler( FormatStudyLabel ), FontStyle.Bold ) );
							seriesIndex++;
						}
						study.TitlePainter = painter;
					}

					// The study is published to FormatStudyLabel only while its adornments are
					// drawn, and reset after the loop.
					paintingStudy = study;
					study.TitlePainter.DrawAdornments( g, pane.BoundingRectangle.Left, pane.BoundingRectangle.Top - study.TitlePainter.Height - 1 );
				}

				paintingStudy = null;
			}
		}

		/// <summary>
		/// Draws the drag range text in the price pane. A starting drag draws the "from" label with
		/// the current position and remembers that position text. An ending drag draws the label,
		/// the remembered start, the "to" label and the current position. x advances after each
		/// label.
		/// </summary>
		internal override void OnDragStateChanged( bool dragging, int pixel )
		{
			string text;
			Control window = (Control)ParentChart.Core.Window;
			using( Graphics g = window.CreateGraphics() )
			using( SolidBrush brush = new SolidBrush( PriceAxis.TextColor ) )
			{
				Pane pane = ParentChart.Chart.Panes[0];
				Font font = pane.Title.Font;
				double value = base.ValueAtPixel( pixel );
				bool hasXValues = ParentChart.ChartData.HasXValues();
				Font boldFont = new Font( font.FontFamily, font.Size, FontStyle.Bold, font.Unit );
				int x = ParentChart.Ambient.ScaleInfo.m_rcChart.left;
				IResourceProvider resources = ParentChart;

				DrawLabelWithBrush( resources.GetString( "MouseMoveFrom" ), g, font, pane.BoundingRectangle.Width, ref x, pane.BoundingRectangle, brush );

				if( hasXValues )
				{
					text = string.Empty;
					IData data = ParentChart.ChartData.GetData();
					if( value < data.Points )
					{
						// The pixel value is a 1-based point position, hence the -1. A conversion
						// that fails leaves the text empty.
						try
						{
							text = DateTime.FromOADate( data.X[0, (int)value - 1] ).ToShortDateString();
						}
						catch( Exception )
						{
							text = string.Empty;
						}
					}
				}
				else
				{
					text = value.ToString();
				}

				if( dragging )
				{
					dragStartText = text;
				}
				else
				{
					DrawLabelWithBrush( dragStartText, g, boldFont, pane.BoundingRectangle.Width, ref x, pane.BoundingRectangle, brush );
					DrawLabelWithBrush( resources.GetString( "MouseMoveTo" ), g, font, pane.BoundingRectangle.Width, ref x, pane.BoundingRectangle, brush );
				}

				DrawLabelWithBrush( text, g, boldFont, pane.BoundingRectangle.Width, ref x, pane.BoundingRectangle, brush );
				boldFont.Dispose();
			}
		}

		/// <summary>
		/// Records the drawing start on mouse down and the end on mouse up, using the X value of
		/// the point under the cursor, or its 0-based index without X values. A dragValue of 0 or
		/// less means no point is under the cursor, and nothing is recorded.
		/// </summary>
		protected void FigureDrawingFeature( bool mouseDown, int pricePixel )
		{
			if( dragValue <= 0d )
				return;

			IChartDataSource source = ParentChart.ChartData;

			if( mouseDown )
			{
				currentDrawing.EndDateTime = currentDrawing.EndPrice = 0d;
				currentDrawing.StartPrice = PriceAxis.PixelToValue( pricePixel );
				if( source.HasXValues() )
				{
					currentDrawing.StartDateTime = ParentChart.ChartData.GetData().X[0, (int)dragValue - 1];
				}
				else
				{
					currentDrawing.StartDateTime = (int)dragValue - 1;
				}
				return;
			}

			currentDrawing.EndPrice = PriceAxis.PixelToValue( pricePixel );
			if( source.HasXValues() )
			{
				currentDrawing.EndDateTime = ParentChart.ChartData.GetData().X[0, (int)dragValue - 1];
			}
			else
			{
				currentDrawing.EndDateTime = (int)dragValue - 1;
			}

			// Swaps start and end, together with their prices, so start is never after end. For
			// example, start (20, 105) and end (12, 98) become start (12, 98) and end (20, 105).
			if( currentDrawing.EndDateTime < currentDrawing.StartDateTime )
			{
				double swap = currentDrawing.EndDateTime;
				currentDrawing.EndDateTime = currentDrawing.StartDateTime;
				currentDrawing.StartDateTime = swap;
				swap = currentDrawing.EndPrice;
				currentDrawing.EndPrice = currentDrawing.StartPrice;
				currentDrawing.StartPrice = swap;
			}
		}

		/// <summary>
		/// A click outside the plot area drops the pane commands. A left click runs the base
		/// handling and starts a drawing when secondary interaction is active. A right click fills
		/// the pane command slots for the pane under the cursor and remembers that pane unless it
		/// is the main pane. Right clicks always return false.
		/// </summary>
		internal override bool HandleMouseDown( MouseEventArgs e )
		{
			if( !ParentChart.Core.PlotArea.Contains( e.X, e.Y ) )
			{
				RemovePaneCommands();
				return false;
			}

			currentDrawing.EndDateTime = currentDrawing.StartDateTime = currentDrawing.EndPrice = currentDrawing.StartPrice = 0d;
			hoveredPane = null;

			if( e.Button == MouseButtons.Left )
			{
				bool handled = base.HandleMouseDown( e );
				if( ParentChart.InteractionKind == SeriesKind.Secondary )
				{
					FigureDrawingFeature( true, e.Y );
				}
				return handled;
			}

			if( e.Button != MouseButtons.Right )
				return false;

			Pane pane = ParentChart.Chart.Panes.HitTest( e.X, e.Y );
			if( pane == null )
				return false;

			UpdatePaneCommands( pane );
			if( pane != ParentChart.Chart.MainPane )
			{
				hoveredPane = pane;
			}
			return false;
		}

		internal override bool HandleMouseMove( MouseEventArgs e )
		{
			bool handled = base.HandleMouseMove( e );

			// featureUi holds the drawing found by the last hit test.
			if( featureUi != null && featureUi.GetFeature().HighlightForced )
			{
				featureUi.GetFeature().Highlight( -2 );
			}
			return handled;
		}

		/// <summary>
		/// The drawing end must be recorded before the base handler runs. A new drawing is created
		/// only in secondary interaction mode with a concrete drawing type selected. A TrendLine is
		/// built from both prices and both dates, and other types only from the two dates. When no
		/// matching constructor exists, it returns false before the selection and interaction mode
		/// are reset.
		/// </summary>
		internal override bool HandleMouseUp( MouseEventArgs e )
		{
			if( ParentChart.InteractionKind == SeriesKind.Secondary )
			{
				FigureDrawingFeature( false, e.Y );
			}

			bool handled = base.HandleMouseUp( e );

			if( ParentChart.InteractionKind == SeriesKind.Secondary && (int)selectedDrawingFeature > LastDrawingGroupCommand )
			{
				Type type = (Type)SharedState.GetDrawingTypes()[selectedDrawingFeature];
				ConstructorInfo constructor;
				if( type == typeof( TrendLine ) )
				{
					constructor = type.GetConstructor( new Type[] { typeof( double ), typeof( double ), typeof( double ), typeof( double ) } );
				}
				else
				{
					constructor = type.GetConstructor( new Type[] { typeof( double ), typeof( double ) } );
				}

				if( constructor == null )
					return false;

				Bounds2 bounds = CurrentDrawingBounds;
				DrawingFeature feature;
				if( type == typeof( TrendLine ) )
				{
					feature = (DrawingFeature)constructor.Invoke( BindingFlags.Default, null, new object[] { bounds.StartPrice, bounds.EndPrice, bounds.StartDateTime, bounds.EndDateTime }, ParentChart.Culture );
				}
				else
				{
					feature = (DrawingFeature)constructor.Invoke( BindingFlags.Default, null, new object[] { bounds.StartDateTime, bounds.EndDateTime }, ParentChart.Culture );
				}

				if( feature != null )
				{
					Drawings.Add( feature );
					int commandId = ParentChart.CommandHandler.ToCommandId( selectedDrawingFeature );
					Command command = ParentChart.CommandHandler.commands[commandId];
					// The first drawing of a type adds two subcommands to its command, commandId+2
					// in front of commandId+1.
					if( command.SubCommands.Count == 0 )
					{
						command.SubCommands.Insert( 0, commandId + 1 );
						command.SubCommands.Insert( 0, commandId + 2 );
					}
					if( legendBar != null )
					{
						legendBar.AddDrawingFeature( feature );
					}
				}
				ParentChart.InteractionKind = SeriesKind.Primary;
			}

			selectedDrawingFeature = FinCommandID.DrawingFeatures;
			return handled;
		}

		#endregion Mouse

		#region Commands

		/// <summary>
		/// Does nothing without a command collection or when the legend command is already in the
		/// menu. IgnoreDirty is set only while the menu is edited.
		/// </summary>
		internal void InsertLegendCommand()
		{
			if( commandCollection == null )
				return;

			int legendId = ParentChart.CommandHandler.ToCommandId( FinCommandID.Legend );
			Command menu = commandCollection[MenuCommandId];
			if( menu.SubCommands.IndexOf( legendId ) != -1 )
				return;

			ICommandCollection collection = commandCollection;
			collection.IgnoreDirty = true;
			int anchor = menu.SubCommands.IndexOf( AnchorCommandId );
			menu.SubCommands.Insert( anchor == -1 ? menu.SubCommands.Count : anchor + 1, legendId );
			collection.IgnoreDirty = false;
		}

		internal void RemoveLegendCommand()
		{
			RemovePaneCommands();
			ICommandCollection collection = commandCollection;
			collection.IgnoreDirty = true;
			Command menu = commandCollection[MenuCommandId];
			ParentChart.CommandHandler.RemoveSubCommand( menu, FinCommandID.Legend );
			collection.IgnoreDirty = false;
		}

		/// <summary>
		/// Appends two -1 slots to the menu and remembers where they start. UpdatePaneCommands then
		/// writes pane-specific ids into them.
		/// </summary>
		internal void InsertPaneCommands()
		{
			if( paneCommandIndex != -1 )
				return;

			ICommandCollection collection = commandCollection;
			collection.IgnoreDirty = true;
			Command menu = commandCollection[MenuCommandId];
			paneCommandIndex = menu.SubCommands.Count;
			menu.SubCommands.Insert( paneCommandIndex, -1 );
			menu.SubCommands.Insert( paneCommandIndex, -1 );
			collection.IgnoreDirty = false;
		}

		/// <summary>
		/// The main pane gets the price studies and drawing features commands. Any other pane gets
		/// -1 in the first slot and the technical studies command in the second.
		/// </summary>
		internal void UpdatePaneCommands( Pane pane )
		{
			InsertPaneCommands();
			Command menu = commandCollection[MenuCommandId];

			if( pane == ParentChart.Chart.MainPane )
			{
				menu.SubCommands[paneCommandIndex] = ParentChart.CommandHandler.ToCommandId( FinCommandID.PriceStudies );
				menu.SubCommands[paneCommandIndex + 1] = ParentChart.CommandHandler.ToCommandId( FinCommandID.DrawingFeatures );
				return;
			}

			menu.SubCommands[paneCommandIndex] = -1;
			menu.SubCommands[paneCommandIndex + 1] = ParentChart.CommandHandler.ToCommandId( FinCommandID.TechnicalStudies );
		}

		/// <summary>
		/// Both RemoveAt calls use the same index because the first removal shifts the second slot
		/// into that position.
		/// </summary>
		internal void RemovePaneCommands()
		{
			if( paneCommandIndex == -1 )
				return;

			ICommandCollection collection = commandCollection;
			collection.IgnoreDirty = true;
			Command menu = commandCollection[MenuCommandId];
			menu.SubCommands.RemoveAt( paneCommandIndex );
			menu.SubCommands.RemoveAt( paneCommandIndex );
			paneCommandIndex = -1;
			collection.IgnoreDirty = false;
		}

		#endregion Commands

		#region Drawings

		internal void ClearDrawings()
		{
			Drawings.Clear();
			if( legendBar != null )
			{
				legendBar.ClearDrawingFeatures();
			}
			RepaintAmbient();
		}

		/// <summary>
		/// Walks backward so that removing an entry does not skip the next one. It repaints once,
		/// and only if something was removed.
		/// </summary>
		internal void RemoveDrawingsByType( FinCommandID id )
		{
			Type type = (Type)SharedState.GetDrawingTypes()[id];
			int count = Drawings.Count;

			for( int i = Drawings.Count - 1; i >= 0; i-- )
			{
				if( Drawings[i].GetType() == type )
				{
					RemoveDrawing( Drawings[i], false );
				}
			}

			if( count != Drawings.Count )
			{
				RepaintAmbient();
			}
		}

		/// <summary>
		/// Drawings not in the collection are ignored. The legend bar entry is removed together
		/// with the drawing.
		/// </summary>
		internal void RemoveDrawing( DrawingFeature feature, bool repaint )
		{
			if( Drawings.IndexOf( feature ) == -1 )
				return;

			Drawings.Remove( feature );
			if( legendBar != null )
			{
				legendBar.RemoveDrawingFeature( feature );
			}
			if( repaint )
			{
				RepaintAmbient();
			}
		}

		internal void HideDrawing( DrawingFeature feature )
		{
			feature.Visible = false;
			if( legendBar != null )
			{
				legendBar.UncheckDrawingFeature( feature );
			}
		}

		/// <summary>
		/// Drawings are marked for recalculation before the base class repaints, and painted after
		/// the base class in OnPaintAfter.
		/// </summary>
		internal override bool RecalculateOnPaint( IGraphicsEx g, Rectangle rect, bool recalc )
		{
			Drawings.MarkForRecalc( rect, recalc );
			return base.RecalculateOnPaint( g, rect, recalc );
		}

		internal override bool OnPaintAfter( IGraphicsEx g, Rectangle rect, bool recalc, int width, int height )
		{
			Drawings.PaintFeatures( g, rect, recalc, width, height );
			return base.OnPaintAfter( g, rect, recalc, width, height );
		}

		#endregion Drawings

		#region Price pane

		private void ResetPriceAxis()
		{
			Axis axis = PriceAxis;
			axis.Position = AxisPosition.Near;
			axis.AutoScale = true;
			axis.ForceZero = false;
		}

		/// <summary>
		/// Deactivation saves the pane proportion. Activation resets the price axis and reapplies
		/// the saved proportion, or 40 when none was saved.
		/// </summary>
		private void UpdatePricePane( bool activate )
		{
			if( !activate )
			{
				pricePaneProportion = PriceAxis.Pane.Proportion;
				return;
			}

			ResetPriceAxis();
			AxisY axis = PriceAxis;
			if( pricePaneProportion == -1d )
			{
				pricePaneProportion = DefaultPricePaneProportion;
			}
			axis.Pane.Proportion = pricePaneProportion;
		}

		#endregion Price pane

		#region Series

		private void ClearSeriesList()
		{
			if( seriesList == null )
				return;

			seriesList.Clear();
			seriesList = null;
			seriesCount = 0;
		}

		private void RemovePrices()
		{
			if( prices != null )
			{
				prices = null;
			}
		}

		/// <summary>
		/// Returns the cached series for kind, or creates it hidden, with its localized legend
		/// text, bound to the price axis and to the bound data series index. Any kind outside the
		/// four values throws.
		/// </summary>
		internal StudySeries GetPriceStudySeries( PriceSeriesKind kind )
		{
			if( prices == null )
			{
				prices = new StudySeriesCollection( new StudySeries[4] );
			}

			DataBindingSettings bindings = ParentChart.DataBindingSettings;
			StudySeries series = prices.GetSeries( (int)kind );
			if( series != null )
				return series;

			IResourceProvider resources = ParentChart;
			string legend;
			int seriesIndex;

			switch( kind )
			{
				case PriceSeriesKind.Low:
					legend = resources.GetString( "lowprice_series_legend" );
					seriesIndex = bindings.LowSeries;
					break;
				case PriceSeriesKind.Open:
					legend = resources.GetString( "openprice_series_legend" );
					seriesIndex = bindings.OpenSeries;
					break;
				case PriceSeriesKind.Close:
					legend = resources.GetString( "closeprice_series_legend" );
					seriesIndex = bindings.CloseSeries;
					break;
				case PriceSeriesKind.High:
					legend = resources.GetString( "highprice_series_legend" );
					seriesIndex = bindings.HighSeries;
					break;
				default:
					throw new Exception( "invalid arg" );
			}

			series = new StudySeries( ParentChart.Chart, seriesIndex );
			SeriesAttributes attributes = series.Attributes;
			attributes.Visible = false;
			attributes.InternalText = legend;
			series.Attributes.AxisY = PriceAxis;
			prices.SetSeries( (int)kind, series );
			return series;
		}

		private StudySeries GetSeriesAt( int index )
		{
			if( index >= seriesList.Count )
			{
				throw new Exception( "bad index" );
			}
			return (StudySeries)seriesList[index];
		}

		internal int IndexOfSeries( StudySeries series )
		{
			return seriesList.IndexOf( series );
		}

		/// <summary>
		/// Creates the list on first use. Returns false, without attaching, for a series already in
		/// the list. Otherwise the series is attached with its new list position.
		/// </summary>
		internal bool AddSeries( StudySeries series )
		{
			if( seriesList == null )
			{
				seriesCount = 0;
				seriesList = new ArrayList();
			}

			if( seriesList.IndexOf( series ) != -1 )
				return false;

			series.Attach( this, seriesList.Add( series ) );
			seriesCount++;
			return true;
		}

		/// <summary>
		/// Data is loaded right away only for a newly added series while the gallery is active or
		/// LoadStudies is running.
		/// </summary>
		internal void UpdateSeries( StudySeries series )
		{
			if( AddSeries( series ) && ( IsActive || isProcessing ) )
			{
				LoadSeriesData( series );
			}
		}

		/// <summary>
		/// Each attribute object is loaded at most once, guarded by CachedSeriesAttributes. It adds
		/// one data row and fills that new last row from the series values. A series without Data
		/// still adds an empty row. For example, with 3 series the new row is index 3.
		/// </summary>
		internal void LoadSeriesData( StudySeries series )
		{
			if( ParentChart.ChartData.CachedSeriesAttributes.IndexOf( series.Attributes ) != -1 )
				return;

			ParentChart.ChartData.CachedSeriesAttributes.Add( series.Attributes );
			IData data = ParentChart.ChartData.GetData();
			data.Series = data.Series + 1;

			if( series.Data == null )
				return;

			for( int i = 0; i < data.Points; i++ )
			{
				data.Y[data.Series - 1, i] = series.Data.GetValue( i );
			}
		}

		/// <summary>
		/// Copies the secondary date values into row 0 of X for every item, so X-based labels and
		/// drawings read dates.
		/// </summary>
		internal void CopyPriceData()
		{
			IChartDataSource source = ParentChart.ChartData;

			if( !source.SecondaryData().HasData )
				return;

			int count = source.ItemCount();
			IDataArray dates = source.SecondaryData();
			IDataArray x = ParentChart.ChartData.GetData().X;

			for( int i = 0; i < count; i++ )
			{
				x[0, i] = dates[0, i];
			}
		}

		/// <summary>
		/// On activation the chart data is cleared, sized to the item count and refilled from
		/// seriesList in order, and the volume study is synced. isProcessing is true while the
		/// study visibility is updated: CommitDataChanges then waits, and UpdateSeries loads data
		/// immediately. A single commit follows.
		/// </summary>
		private void LoadStudies( bool activate )
		{
			if( activate )
			{
				ParentChart.ChartData.CachedSeriesAttributes.Clear();
				ParentChart.ChartData.GetData().Clear();
				ParentChart.ChartData.GetData().Points = ParentChart.ChartData.ItemCount();

				for( int i = 0; i < seriesCount; i++ )
				{
					LoadSeriesData( GetSeriesAt( i ) );
				}
				UpdateVolumeStudy();
			}

			isProcessing = activate;

			foreach( Study study in Studies )
			{
				if( activate )
				{
					study.NeedRecalc = true;
				}
				if( study.Visible )
				{
					study.UpdateSeriesVisibility( activate );
				}
			}

			isProcessing = false;

			if( activate )
			{
				CopyPriceData();
				UpdatePointColors( true );
			}

			CommitDataChanges();
		}

		/// <summary>
		/// Keeps the volume study consistent with the bindings: it is repointed at the volume
		/// series, added when volume data exists and removed when it does not. This is skipped
		/// during designer initialization.
		/// </summary>
		private void UpdateVolumeStudy()
		{
			if( ParentChart.IsInitializingFromDesignerOutput )
				return;

			Study volume = Studies.FindStudy( AnalyticalStudy.Volume );
			if( volume != null )
			{
				volume.Series[0].SeriesIndex = ParentChart.DataBindingSettings.VolumeSeries;
			}

			if( ParentChart.DataBindingSettings.HasVolumeSeriesData )
			{
				if( volume == null )
				{
					Studies.Add( AnalyticalStudy.Volume );
				}
			}
			else if( volume != null )
			{
				Studies.Remove( volume );
			}
		}

		internal void CommitDataChanges()
		{
			if( !isProcessing )
			{
				ParentChart.ChartData.GetData().CommitChanges();
			}
		}

		/// <summary>
		/// Series indices are assigned in the fixed order low, open, close, high, skipping missing
		/// data. For example, without open data low gets 0, close 1 and high 2.
		/// </summary>
		private void LoadPriceSeries()
		{
			LoadPriceData();
			int seriesIndex = 0;

			if( ParentChart.DataBindingSettings.HasLowSeriesData )
			{
				LowPriceStudySeries.Attributes.SeriesIndex = seriesIndex++;
				AddSeries( LowPriceStudySeries );
			}
			if( ParentChart.DataBindingSettings.HasOpenSeriesData )
			{
				OpenPriceStudySeries.Attributes.SeriesIndex = seriesIndex++;
				AddSeries( OpenPriceStudySeries );
			}
			if( ParentChart.DataBindingSettings.HasCloseSeriesData )
			{
				ClosePriceStudySeries.Attributes.SeriesIndex = seriesIndex++;
				AddSeries( ClosePriceStudySeries );
			}
			if( ParentChart.DataBindingSettings.HasHighSeriesData )
			{
				HighPriceStudySeries.Attributes.SeriesIndex = seriesIndex++;
				AddSeries( HighPriceStudySeries );
			}
		}

		/// <summary>
		/// All four series lose their data first, so a series whose binding was removed keeps no
		/// stale values. Each bound series then wraps its row of the primary data.
		/// </summary>
		private void LoadPriceData()
		{
			IChartDataSource source = ParentChart.ChartData;
			IDataArrayEx values = (IDataArrayEx)source.PrimaryData();

			StudySeries low = LowPriceStudySeries;
			StudySeries open = OpenPriceStudySeries;
			StudySeries close = ClosePriceStudySeries;
			StudySeries high = HighPriceStudySeries;
			low.Data = open.Data = close.Data = high.Data = null;

			if( ParentChart.DataBindingSettings.HasLowSeriesData )
			{
				LowPriceStudySeries.Data = new DataArrayValueSeries( values, source.ItemCount(), ParentChart.DataBindingSettings.LowSeries );
			}
			if( ParentChart.DataBindingSettings.HasOpenSeriesData )
			{
				OpenPriceStudySeries.Data = new DataArrayValueSeries( values, source.ItemCount(), ParentChart.DataBindingSettings.OpenSeries );
			}
			if( ParentChart.DataBindingSettings.HasCloseSeriesData )
			{
				ClosePriceStudySeries.Data = new DataArrayValueSeries( values, source.ItemCount(), ParentChart.DataBindingSettings.CloseSeries );
			}
			if( ParentChart.DataBindingSettings.HasHighSeriesData )
			{
				HighPriceStudySeries.Data = new DataArrayValueSeries( values, source.ItemCount(), ParentChart.DataBindingSettings.HighSeries );
			}
		}

		#endregion Series

		#region Panes

		internal int CountVisiblePanes( PaneCollection panes )
		{
			int count = 0;
			foreach( Pane pane in panes )
			{
				if( pane.Visible )
				{
					count++;
				}
			}
			return count;
		}

		internal Study FindStudyForPane( Pane pane )
		{
			foreach( Study study in Studies )
			{
				if( study.IsAttached && study.Visible && study.AxisY.Pane.Equals( pane ) )
				{
					return study;
				}
			}
			return null;
		}

		internal void HideStudyForPane( Pane pane )
		{
			Study study = FindStudyForPane( pane );
			if( study != null )
			{
				study.Visible = false;
			}
		}

		/// <summary>
		/// Keeps the first count visible panes and hides the study of each later visible pane; the
		/// panes themselves are not hidden here. Nothing happens when count is not below maxPanes.
		/// </summary>
		internal void HidePanesBeyond( PaneCollection panes, int count )
		{
			if( count >= maxPanes )
				return;

			int visible = 0;
			for( int i = 0; i < panes.Count; i++ )
			{
				if( !panes[i].Visible )
					continue;

				if( visible >= count )
				{
					HideStudyForPane( panes[i] );
				}
				else
				{
					visible++;
				}
			}
		}

		/// <summary>
		/// At the pane limit, studies are hidden until one pane is free. With index 0 the pane is
		/// moved to the end of the collection, and its position before the move is returned. A pane
		/// that is already visible returns its current index.
		/// </summary>
		internal int ShowPane( Pane pane, int index )
		{
			PaneCollection panes = ParentChart.Chart.Panes;

			if( pane.Visible )
				return panes.IndexOf( pane );

			if( CountVisiblePanes( panes ) == MaxPanes )
			{
				HidePanesBeyond( panes, MaxPanes - 1 );
			}

			if( index == 0 )
			{
				index = panes.IndexOf( pane );
				if( index != panes.Count - 1 )
				{
					panes.RemoveAt( index );
					panes.Add( pane );
				}
			}

			pane.Visible = true;
			return index;
		}

		internal void HidePane( Pane pane )
		{
			if( pane == null )
				return;
			if( !pane.Visible )
				return;

			pane.Visible = false;
		}

		#endregion Panes

		#region Specific

		#region Prices, StudySeries

		internal AxisY PriceAxis
		{
			get
			{
				return ParentChart.Chart.AxisY;
			}
		}//PriceAxis

		internal AxisX XAxis
		{
			get
			{
				return ParentChart.Chart.AxisX;
			}
		}//XAxis

		/// <summary>
		/// In Close mode the close series keeps its own legend entry, so this combined entry is not
		/// shown.
		/// </summary>
		bool ILegendItemCollection.ShowInLegend
		{
			get
			{
				return IsActive && this.PriceDisplay != PriceDisplay.Close;
			}
		}

		int ILegendItemCollection.CountVisible()
		{
			return 1;
		}

		bool ILegendItemCollection.HasKeyLegends
		{
			get
			{
				return false;
			}
		}

		bool ILegendItemCollection.DrawLine( PaintMarkBase pms )
		{
			return PricesUserLegBoxItem.ShowLine;
		}

		void ILegendItemCollection.BeforeLoop( PaintMarkBase pms, bool shadow, bool realRender, ref bool exit )
		{
			this.pricesLegendProcessed = false;
		}

		void ILegendItemCollection.AfterLoop( PaintMarkBase pms )
		{ }

		/// <summary>
		/// Yields one entry per loop, built from cloned global attributes plus the legend item's
		/// attributes. With highlighting on, it uses the highlight state of the close series.
		/// </summary>
		bool ILegendItemCollection.NextItem( PaintMarkBase pms, bool shadow, out string key, out string text, out ILegendBoxItem mimic, out int index )
		{
			key = null;
			text = null;
			mimic = null;
			index = -1;

			if( this.pricesLegendProcessed )
			{
				return false;
			}

			pms.m_currentSeries += pms.m_seriesSign;
			pms.m_attributesThis = ((IAmbient)ParentChart.Chart).GlobalAttributes.Clone();

			ILegendItem legendItem = PricesUserLegBoxItem;

			legendItem.Attributes.Apply( pms.m_attributesThis );

			text = PricesUserLegBoxItem.Text;
			mimic = legendItem;

			if( pms.m_modeHighlight != HighlightModes.None )
			{
				SeriesPointInfo spInfo = new SeriesPointInfo();
				spInfo.Series = ParentChart.DataBindingSettings.CloseSeries;
				pms.ApplyHighlight( pms.m_highlightManager.GetState( HighlightType.Series, spInfo ) );
			}

			pms.CreateGDIObjects( false );
			pricesLegendProcessed = true;
			return true;
		}//NextItem

		Size ILegendItemCollection.GetTextExtent( IGraphicsEx g, Font font, out bool terminated, out Size glyphSize )
		{
			glyphSize = Size.Empty;
			terminated = true;

			return g.MeasureString( PricesUserLegBoxItem.Text, font ).ToSize();
		}

		bool ILegendItemCollection.GetHighlightArgs( Chart chart, int index, HighlightEventArgs args )
		{
			args.Resolver = new SeriesPointResolver( chart, ParentChart.DataBindingSettings.CloseSeries, -1 );
			return true;
		}

		ILabelCollection ILegendItemCollection.Labels
		{
			get
			{
				return null;
			}
		}

		#region Prices

		/// <summary>
		/// Created on first access with the current PricesLegendText, a rectangle marker and no
		/// line.
		/// </summary>
		private CustomLegendItem PricesUserLegBoxItem
		{
			get
			{
				if( this.pricesLegendItem == null )
				{
					CreatePricesLegendItem();
				}
				return this.pricesLegendItem;
			}
		}

		private void MovePricesLegendFirst()
		{
			if( !IsAttached || !ParentChart.IsAttached )
			{
				return;
			}

			ParentChart.Chart.LegendBox.ItemAttributes[this].OrderIndex = -100;
		}

		private void ResetPricesLegendAttributes()
		{
			if( !IsAttached || !ParentChart.IsAttached )
			{
				return;
			}

			ParentChart.Chart.LegendBox.ItemAttributes[this] = null;
		}

		private void CreatePricesLegendItem()
		{
			this.pricesLegendItem = new CustomLegendItem();
			this.pricesLegendItem.Attributes = new PointAttributes();
			this.pricesLegendItem.Text = PricesLegendText;
			this.pricesLegendItem.ShowLine = false;
			this.pricesLegendItem.MarkerShape = MarkerShape.Rect;
		}

		private void ResetPricesLegend()
		{
			this.pricesLegendItem = null;

			SetPriceSeriesLegendsVisible( true );
		}

		private void SetPriceSeriesLegendsVisible( bool visible )
		{
			if( ParentChart.DataBindingSettings.HasLowSeriesData )
			{
				SetSeriesLegendVisible( LowPriceSeries, visible );
			}

			if( ParentChart.DataBindingSettings.HasOpenSeriesData )
			{
				SetSeriesLegendVisible( OpenPriceSeries, visible );
			}

			if( ParentChart.DataBindingSettings.HasCloseSeriesData )
			{
				SetSeriesLegendVisible( ClosePriceSeries, visible || this.PriceDisplay == PriceDisplay.Close );
			}

			if( ParentChart.DataBindingSettings.HasHighSeriesData )
			{
				SetSeriesLegendVisible( HighPriceSeries, visible );
			}
		}//SetPriceSeriesLegendsVisible

		/// <summary>
		/// Series missing from the cached attributes are ignored. For a visible request, or a
		/// series that is itself hidden, the legend override is removed. Otherwise only its legend
		/// entry is hidden.
		/// </summary>
		internal void SetSeriesLegendVisible( SeriesAttributes series, bool visible )
		{
			SeriesAttributesCollection attributes = ParentChart.ChartData.CachedSeriesAttributes;
			int index = attributes.IndexOf( series );

			if( index == -1 )
				return;

			LegendItemAttributesCollection itemAttributes = ParentChart.Chart.LegendBox.ItemAttributes;

			if( visible || !series.Visible )
			{
				itemAttributes[attributes, index] = null;
			}
			else
			{
				itemAttributes[attributes, index].Visible = false;
			}
		}//SetSeriesLegendVisible

		/// <summary>
		/// Sets the combined entry's picture for displays other than Close, then hides the separate
		/// price entries, except the close entry in Close mode.
		/// </summary>
		private void RefreshPricesLegendPicture()
		{
			if( this.PriceDisplay != PriceDisplay.Close )
			{
				PricesUserLegBoxItem.Picture = this.GetPriceDisplayBitmap( this.PriceDisplay );
			}
			this.SetPriceSeriesLegendsVisible( false );
		}

		private Image GetPriceDisplayBitmap( PriceDisplay priceDisplay )
		{
			IResourceProvider resources = ParentChart;

			switch( priceDisplay )
			{
				case PriceDisplay.OpenHighLowClose:
					return resources.GetBitmap( "res.OHLCPriceDisplay.png" );
				case PriceDisplay.HighLowClose:
					return resources.GetBitmap( "res.HLCPriceDisplay.png" );
				case PriceDisplay.CandleStick:
					return resources.GetBitmap( "res.CandlePriceDisplay.png" );
			}
			return null;
		}

		/// <summary>
		/// Checks the requirements cumulatively: None needs nothing, Close needs close data,
		/// HighLowClose also needs high and low, and the rest also need open. For example, close,
		/// high and low without open allow HighLowClose but not CandleStick.
		/// </summary>
		protected bool IsValidPriceDisplay()
		{
			DataBindingSettings dataBindingSettings = ParentChart.DataBindingSettings;
			PriceDisplay priceDisplay = this.PriceDisplay;

			if( priceDisplay == PriceDisplay.None )
				return true;
			if( !dataBindingSettings.HasCloseSeriesData )
				return false;
			if( priceDisplay == PriceDisplay.Close )
				return true;
			if( !dataBindingSettings.HasHighSeriesData || !dataBindingSettings.HasLowSeriesData )
				return false;
			if( priceDisplay == PriceDisplay.HighLowClose )
				return true;
			return dataBindingSettings.HasOpenSeriesData;
		}

		/// <summary>
		/// Picks the richest display the bindings support, at most once per data change and never
		/// over a user choice. For example, close, high and low without open give HighLowClose, and
		/// all four give CandleStick.
		/// </summary>
		protected void DefaultPriceDisplay()
		{
			if( userConfiguredPriceDisplay || priceDisplayDefaulted )
			{
				return;
			}

			priceDisplayDefaulted = true;
			DataBindingSettings dataBindingSettings = ParentChart.DataBindingSettings;

			if( !dataBindingSettings.HasCloseSeriesData )
			{
				priceDisplay = PriceDisplay.None;
			}
			else if( !dataBindingSettings.HasLowSeriesData || !dataBindingSettings.HasHighSeriesData )
			{
				priceDisplay = PriceDisplay.Close;
			}
			else if( !dataBindingSettings.HasOpenSeriesData )
			{
				priceDisplay = PriceDisplay.HighLowClose;
			}
			else
			{
				priceDisplay = PriceDisplay.CandleStick;
			}

			ResetTitlePainter();
		}

		/// <summary>
		/// Sets the gallery and visibility of each price series for the current display. Close
		/// draws only the close line. HighLowClose uses the HighLow gallery, in four-series mode
		/// when open exists. OpenHighLowClose and CandleStick switch all four series with gallery
		/// validation suspended.
		/// </summary>
		protected void ConfigurePriceSeriesGallery()
		{
			DataBindingSettings dataBindingSettings = ParentChart.DataBindingSettings;

			switch( PriceDisplay )
			{
				case PriceDisplay.Close:
					{
						ClosePriceStudySeries.Attributes.InternalGallery = Gallery.Lines;

						if( dataBindingSettings.HasOpenSeriesData )
						{
							OpenPriceStudySeries.Attributes.InternalGallery = Gallery.Lines;
						}
						if( dataBindingSettings.HasLowSeriesData )
						{
							LowPriceStudySeries.Attributes.InternalGallery = Gallery.Lines;
						}
						if( dataBindingSettings.HasHighSeriesData )
						{
							HighPriceStudySeries.Attributes.InternalGallery = Gallery.Lines;
						}

						ClosePriceStudySeries.Attributes.Visible = true;

						if( dataBindingSettings.HasOpenSeriesData )
						{
							OpenPriceStudySeries.Attributes.Visible = false;
						}
						if( dataBindingSettings.HasLowSeriesData )
						{
							LowPriceStudySeries.Attributes.Visible = false;
						}
						if( dataBindingSettings.HasHighSeriesData )
						{
							HighPriceStudySeries.Attributes.Visible = false;
						}
					}
					break;

				case PriceDisplay.HighLowClose:
					{
						Gallery galleryHighLow = Gallery.HighLow;

						HighLow highLow = (HighLow)ParentChart.Core.GetGalleryObj( galleryHighLow );

						highLow.HighLowClose4Series = dataBindingSettings.HasOpenSeriesData;

						if( dataBindingSettings.HasOpenSeriesData )
						{
							OpenPriceStudySeries.Attributes.InternalGallery = galleryHighLow;
						}

						ClosePriceStudySeries.Attributes.InternalGallery = LowPriceStudySeries.Attributes.InternalGallery = HighPriceStudySeries.Attributes.InternalGallery = galleryHighLow;

						LowPriceStudySeries.Attributes.Visible = ClosePriceStudySeries.Attributes.Visible = HighPriceStudySeries.Attributes.Visible = true;

						if( dataBindingSettings.HasOpenSeriesData )
						{
							OpenPriceStudySeries.Attributes.Visible = true;
						}
					}
					break;

				case PriceDisplay.OpenHighLowClose:
				case PriceDisplay.CandleStick:
					{
						bool validateSeriesGallery = ParentChart.Core.ValidateSeriesGallery;
						ParentChart.Core.ValidateSeriesGallery = false;

						Gallery gallery = ( this.PriceDisplay == PriceDisplay.OpenHighLowClose ) ? Gallery.OpenHighLowClose : Gallery.Candlestick;

						LowPriceStudySeries.Attributes.InternalGallery = gallery;
						OpenPriceStudySeries.Attributes.InternalGallery = gallery;
						ClosePriceStudySeries.Attributes.InternalGallery = gallery;
						HighPriceStudySeries.Attributes.InternalGallery = gallery;

						ParentChart.Core.ValidateSeriesGallery = validateSeriesGallery;

						LowPriceStudySeries.Attributes.Visible = true;
						OpenPriceStudySeries.Attributes.Visible = true;
						ClosePriceStudySeries.Attributes.Visible = true;
						HighPriceStudySeries.Attributes.Visible = true;
					}
					break;

				default:
					{
						if( dataBindingSettings.HasCloseSeriesData )
						{
							ClosePriceStudySeries.Attributes.InternalGallery = Gallery.Lines;
							ClosePriceStudySeries.Attributes.Visible = false;
						}
						if( dataBindingSettings.HasOpenSeriesData )
						{
							OpenPriceStudySeries.Attributes.InternalGallery = Gallery.Lines;
							OpenPriceStudySeries.Attributes.Visible = false;
						}
						if( dataBindingSettings.HasLowSeriesData )
						{
							LowPriceStudySeries.Attributes.InternalGallery = Gallery.Lines;
							LowPriceStudySeries.Attributes.Visible = false;
						}
						if( dataBindingSettings.HasHighSeriesData )
						{
							HighPriceStudySeries.Attributes.InternalGallery = Gallery.Lines;
							HighPriceStudySeries.Attributes.Visible = false;
						}
					}
					break;
			}
		}//ConfigurePriceSeriesGallery

		/// <summary>
		/// Reading may derive a default display from the bindings. Writing always marks the value
		/// as user configured, even when it is unchanged, so it is serialized. A changed value
		/// reconfigures and repaints an active gallery right away.
		/// </summary>
		public PriceDisplay PriceDisplay
		{
			get
			{
				DefaultPriceDisplay();
				return this.priceDisplay;
			}
			set
			{
				this.userConfiguredPriceDisplay = true;
				this.priceDisplayDefaulted = false;

				if( value == this.priceDisplay )
				{
					return;
				}
				this.priceDisplay = value;
				ResetTitlePainter();

				if( IsActive )
				{
					ConfigurePriceSeriesGallery();
					RefreshPricesLegendPicture();
					UpdatePointColors( true );
					RepaintAmbient();
					RefreshCommandsAndLegend();
				}
			}
		}//PriceDisplay

		#endregion Prices

		#region Low

		internal StudySeries LowPriceStudySeries
		{
			get
			{
				return GetPriceStudySeries( PriceSeriesKind.Low );
			}
		}//LowPriceStudySeries

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		[NotifyParentProperty( true )]
		public SeriesAttributes LowPriceSeries
		{
			get
			{
				StudySeries studySeries = LowPriceStudySeries;

				if( studySeries != null )
				{
					return studySeries.Attributes;
				}
				return null;
			}
		}
		#endregion Low

		#region Open

		internal StudySeries OpenPriceStudySeries
		{
			get
			{
				return GetPriceStudySeries( PriceSeriesKind.Open );
			}
		}//OpenPriceStudySeries

		[NotifyParentProperty( true )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		public SeriesAttributes OpenPriceSeries
		{
			get
			{
				StudySeries studySeries = OpenPriceStudySeries;

				if( studySeries != null )
				{
					return studySeries.Attributes;
				}
				return null;
			}
		}
		#endregion Open

		#region Close

		internal StudySeries ClosePriceStudySeries
		{
			get
			{
				return GetPriceStudySeries( PriceSeriesKind.Close );
			}
		}//ClosePriceStudySeries

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		[NotifyParentProperty( true )]
		public SeriesAttributes ClosePriceSeries
		{
			get
			{
				StudySeries studySeries = ClosePriceStudySeries;

				if( studySeries != null )
				{
					return studySeries.Attributes;
				}
				return null;
			}
		}
		#endregion Close

		#region High

		internal StudySeries HighPriceStudySeries
		{
			get
			{
				return GetPriceStudySeries( PriceSeriesKind.High );
			}
		}//HighPriceStudySeries

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		[NotifyParentProperty( true )]
		public SeriesAttributes HighPriceSeries
		{
			get
			{
				StudySeries studySeries = HighPriceStudySeries;

				if( studySeries != null )
				{
					return studySeries.Attributes;
				}
				return null;
			}
		}
		#endregion High

		#endregion Prices, StudySeries

		#region Studies and Drawings

		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		public StudiesCollection Studies
		{
			get
			{
				return studies;
			}
		}

		[Browsable( false )]
		public DrawingsCollection Drawings
		{
			get
			{
				return drawings;
			}
		}

		#endregion Studies and Drawings

		#region CategoryBar

		/// <summary>
		/// Also reports true while the bar is hidden only because the gallery was deactivated.
		/// </summary>
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public bool IsAnalyticalCategoryBarVisible
		{
			get
			{
				if( legendBar == null )
					return false;
				if( legendBarHidden )
				{
					return true;
				}
				return legendBar.Visible;
			}
		}

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		[NotifyParentProperty( true )]
		public AnalyticalCategoryBar LegendBox
		{
			get
			{
				if( legendBar == null )
				{
					CreateLegendBar();
				}
				return legendBar;
			}
		}
		#endregion CategoryBar

		#region priceMask
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[DefaultValue( DefaultPricesPaneTitle )]
		public string PriceTitleMask
		{
			get
			{
				return this.priceTitleMask;
			}
			set
			{
				this.priceTitleMask = value;
				this.ResetTitlePainter();
			}
		}
		#endregion priceMask

		#region maxPanes
		[DefaultValue( MAXPANES )]
		public int MaxPanes
		{
			get
			{
				return maxPanes;
			}

			// Values below MINPANES are raised to it, so setting 1 gives 2. Shrinking hides the
			// studies beyond the new limit.
			set
			{
				if( value == maxPanes )
					return;

				int panes = Math.Max( MINPANES, value );

				if( panes < maxPanes )
				{
					HidePanesBeyond( ParentChart.Chart.Panes, panes );
				}
				maxPanes = panes;
			}
		}
		#endregion maxPanes

		#region IntraDay
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		[NotifyParentProperty( true )]
		public IntraDaySettings IntraDay
		{
			get
			{
				return ParentChart.IntraDay;
			}
		}
		#endregion IntraDay

		[DefaultValue( true )]
		public bool ShowIncompleteResult
		{
			get
			{
				return showIncompleteResult;
			}

			// Studies are invalidated on change, and the scale is recalculated only when the
			// gallery is attached and active.
			set
			{
				if( showIncompleteResult == value )
					return;

				showIncompleteResult = value;
				RecalculateStudies( IsAttached && IsActive );
			}
		}

		/// <summary>
		/// Until set by the user, an attached gallery returns the localized "Prices" text. Null is
		/// rejected. Any assignment marks the text as user set, and a new value is also pushed to
		/// an existing legend item.
		/// </summary>
		public string PricesLegendText
		{
			get
			{
				if( !pricesLegendTextSetByUser && IsAttached )
				{
					return ((IResourceProvider)ParentChart).GetString( "Prices" );
				}
				return pricesLegendText_;
			}

			set
			{
				if( value == null )
				{
					throw new ArgumentNullException();
				}

				pricesLegendTextSetByUser = true;

				if( pricesLegendText_.Equals( value ) )
				{
					return;
				}
				pricesLegendText_ = value;

				if( this.pricesLegendItem != null )
				{
					pricesLegendItem.Text = value;
				}
			}
		}

		internal Bounds2 CurrentDrawingBounds
		{
			get
			{
				return currentDrawing;
			}
		}

		internal FinCommandID SelectedDrawingFeature
		{
			set
			{
				selectedDrawingFeature = value;
			}
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool ShouldSerializePriceDisplay()
		{
			return this.userConfiguredPriceDisplay;
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool ShouldSerializePricesLegendText()
		{
			return this.pricesLegendTextSetByUser;
		}

		/// <summary>
		/// Always returns true. uiObject is null when no drawing is under the point, and otherwise
		/// one reused featureUi wraps the hit drawing.
		/// </summary>
		bool IGalleryTypeHitTest.HitTest( int gallery, PaintMarkBase pms, int x, int y, out IUIObject uiObject )
		{
			DrawingFeature feature = Drawings.FindHit( new Point( x, y ) );

			if( feature == null )
			{
				uiObject = null;
				return true;
			}

			if( featureUi == null )
			{
				featureUi = new DrawingFeatureUi( this );
			}
			featureUi.SetFeature( feature );
			uiObject = featureUi;
			return true;
		}

		#endregion Specific

		/// <summary>
		/// Slot indices into the prices collection, which has exactly four slots.
		/// </summary>
		internal enum PriceSeriesKind : int
		{
			Low = 0,
			Open = 1,
			Close = 2,
			High = 3,
		}
	}
}
