/*
 * Connects a chart to the financial galleries, commands, data settings and resources, and
 * disconnects it again. Setting Chart detaches any previous chart and then calls Attach. Attach
 * casts the chart to the core interfaces, creates FinancialChartData and wires the galleries and
 * commands in a fixed order. Detach undoes these steps and clears every reference to the chart.
 * When the chart's data changes, the change runs through IDataX.DataChanged to the settings, the
 * sort check, the galleries and the command states. Persistence loads new settings objects and
 * reattaches the chart around them. PaletteHandler saves the series colours and restores them
 * later, and SortWarning logs data whose X values are not ascending.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial
{
	// The extension: links the financial galleries, studies, drawings and commands to a chart.
	[Designer( typeof( LinkedExtensionDesigner ) )]
	public class Financial : Component, IResourceProvider, ILinkedExtension, IDataX, IPersistable, ISupportInitialize
	{
		private Chart chart;
		private DataBindingSettings dataBindingSettings;
		private CompressionSettings compression;
		private IntraDaySettings intraDay;
		private Galleries gallery;
		private ShowPanesTitle showPanesTitle = ShowPanesTitle.OnClick;
		private string valuePrefix = "";
		private int initCount;

		internal IContainerX Core;
		internal IDualData DualData;
		internal IAmbient Ambient;
		internal FinancialChartData ChartData;
		internal ChartResources Resources;
		internal FinancialCommandBinder CommandHandler;
		internal PaletteHandler PaletteHandler;
		internal SortWarning SortWarning;
		internal FinancialGallery ActiveGallery;
		internal IDataSeriesRequirements m_galleryValidation;
		internal SeriesKind InteractionKind = SeriesKind.Primary;
		internal bool IsZoomed;

		public Financial()
		{
			Resources = new ChartResources();
			dataBindingSettings = new DataBindingSettings( this );
			compression = new CompressionSettings( this );
			intraDay = new IntraDaySettings( this );
			gallery = new Galleries();
			CommandHandler = new FinancialCommandBinder();
			CommandHandler.SetFinancial( this );
			PaletteHandler = new PaletteHandler( this );
			SortWarning = new SortWarning();
		}

		[DefaultValue( null )]
		public Chart Chart
		{
			get
			{
				return chart;
			}
			set
			{
				// Assigning the same chart again does nothing, so the chart is never detached and
				// re-attached needlessly.
				if( value == chart )
					return;
				if( chart != null )
					Detach();
				if( value != null )
					Attach( value );
			}
		}

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		public DataBindingSettings DataBindingSettings
		{
			get
			{
				return dataBindingSettings;
			}
		}

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		public CompressionSettings Compression
		{
			get
			{
				return compression;
			}
		}

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		public IntraDaySettings IntraDay
		{
			get
			{
				return intraDay;
			}
		}

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		public Galleries Gallery
		{
			get
			{
				return gallery;
			}
		}

		[DefaultValue( ShowPanesTitle.OnClick )]
		public ShowPanesTitle ShowPanesTitle
		{
			get
			{
				return showPanesTitle;
			}
			set
			{
				showPanesTitle = value;
			}
		}

		[DefaultValue( "" )]
		public string ValuePrefix
		{
			get
			{
				return valuePrefix;
			}
			set
			{
				// A null prefix is stored as an empty string.
				valuePrefix = value ?? "";
			}
		}

		[Browsable( false ), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public CultureInfo Culture
		{
			get
			{
				return Resources.GetCulture();
			}
			set
			{
				// A new culture is also passed on to the chart data that already exists, so its
				// formatting follows the change.
				Resources.SetCulture( value );
				if( ChartData != null )
					ChartData.SetCulture( Resources.GetCulture() );
			}
		}

		internal bool IsAttached
		{
			get
			{
				return chart != null;
			}
		}

		internal bool IsDesignMode
		{
			get
			{
				return DesignMode;
			}
		}

		internal bool IsInitializingFromDesignerOutput
		{
			get
			{
				// This is true while BeginInit calls outnumber EndInit calls, which is how
				// designer-generated initialisation is detected.
				return initCount > 0;
			}
		}

		private void Attach( Chart value )
		{
			// The chart must implement IContainerX, IDualData and IAmbient. Otherwise the direct
			// casts below throw.
			chart = value;
			Core = (IContainerX)value;
			DualData = (IDualData)value;
			Ambient = (IAmbient)value;
			chart.Extensions.Add( this );
			// ChartData is created here, so it is not null for as long as a chart is attached, and
			// Detach relies on that.
			EnsureInitialized();

			// The galleries first: the binder's first command update reads Analytical.PriceDisplay, which needs its ParentChart.
			gallery.AttachPlots( this );
			CommandCollection commands = Core.Commands as CommandCollection;
			CommandHandler.Attach( this, commands );
			gallery.InitializeCommands( this, commands );
			gallery.AddPlots( chart.Extensions );
		}

		private void Detach()
		{
			// The gallery is switched off before the plots and commands are removed, and the
			// fields are cleared only after the chart has been detached. This way the detach steps
			// can still reach the chart and its data.
			gallery.Current = Galleries.Gallery.None;
			gallery.AttachPlots( null );
			gallery.RemovePlots( chart.Extensions );
			CommandHandler.Detach();
			ChartData.RestoreCompactFormula();
			ChartData.DisableDualData();
			chart.Extensions.Remove( this );

			ChartData = null;
			Ambient = null;
			DualData = null;
			Core = null;
			chart = null;
			ActiveGallery = null;
			m_galleryValidation = null;
			IsZoomed = false;
			InteractionKind = SeriesKind.Primary;
		}

		/// <summary>
		/// The chart data is created at most once per attachment, and only while a chart is
		/// present.
		/// </summary>
		internal void EnsureInitialized()
		{
			if( chart != null && ChartData == null )
				ChartData = new FinancialChartData( DualData, dataBindingSettings, compression, intraDay, Culture );
		}

		internal void UpdateLayout()
		{
			if( chart == null )
				return;
			chart.PerformLayout();
			chart.UpdateSizeNow();
			chart.Invalidate();
		}

		internal void AddError( ValidationInfo info, string key )
		{
			info.IsStillValid = false;
			info.ErrorText = Resources.GetString( key );
		}

		// Drops the intraday-extended copy of the data and the hidden point colours, so the raw data shows again.
		internal void ClearIntraDayData()
		{
			if( ChartData == null )
				return;
			ChartData.CompactedX = null;
			ChartData.CompactedY = null;
			ChartData.MarkDirty();
			gallery.Analytical.RestorePointColors();
		}

		// The data sync a study needs before it attaches.
		internal void SyncSeriesNumber()
		{
			if( ChartData != null )
				dataBindingSettings.SyncSeriesNumber();
		}

		/// <summary>
		/// The steps run in order: the cached data is marked stale first, then the series and
		/// binding settings are synced, the sort warning is checked, the galleries are told, and
		/// the command states are updated last so they reflect everything above.
		/// </summary>
		void IDataX.DataChanged()
		{
			if( ChartData == null )
				return;
			ChartData.MarkDirty();
			dataBindingSettings.SyncSeriesNumber();
			dataBindingSettings.TryCommitDirtyBinding();
			SortWarning.Check( DualData.RawData );
			gallery.NotifyDataChanged();
			CommandHandler.UpdateCommandStates();
		}

		/// <summary>
		/// Setting Chart to null runs Detach before the settings objects are replaced. Reassigning
		/// the chart afterwards runs Attach on the loaded objects. The owner links are set again
		/// after both saving and loading.
		/// </summary>
		void IPersistable.Serialize( bool bSaving, IPersistBase ps )
		{
			// Loading replaces the galleries and settings: detach around it and attach the loaded state.
			Chart attached = chart;
			if( !bSaving && attached != null )
				Chart = null;

			showPanesTitle = (ShowPanesTitle)ps.Serialize( "ShowPanesTitle", showPanesTitle, ShowPanesTitle.OnClick );
			ps.Serialize( "ValuePrefix", ref valuePrefix );
			dataBindingSettings = (DataBindingSettings)ps.Serialize( "DataBindingSettings", dataBindingSettings, null, ObjFlags.NoDefaultValue );
			compression = (CompressionSettings)ps.Serialize( "Compression", compression, null, ObjFlags.NoDefaultValue );
			intraDay = (IntraDaySettings)ps.Serialize( "IntraDay", intraDay, null, ObjFlags.NoDefaultValue );
			gallery = (Galleries)ps.Serialize( "Gallery", gallery, null, ObjFlags.NoDefaultValue );
			dataBindingSettings.SetFinancial( this );
			compression.SetOwner( this );
			intraDay.SetOwner( this );

			if( !bSaving && attached != null )
				Chart = attached;
		}

		string IResourceProvider.GetString( string key )
		{
			return Resources.GetString( key );
		}

		Bitmap IResourceProvider.GetBitmap( string key )
		{
			return Resources.LoadBitmap( key );
		}

		Cursor IResourceProvider.GetCursor( string key )
		{
			return Resources.LoadCursor( key );
		}

		void ISupportInitialize.BeginInit()
		{
			initCount++;
		}

		void ISupportInitialize.EndInit()
		{
			// EndInit never takes the counter below zero, even when it is called without a
			// matching BeginInit.
			if( initCount > 0 )
				initCount--;
		}
	}

	// Keeps the chart's series colours while a financial gallery is active and gives them back when it is deactivated.
	internal sealed class PaletteHandler
	{
		private readonly Financial owner;
		private Color[] colors;

		internal PaletteHandler( Financial owner )
		{
			this.owner = owner;
		}

		/// <summary>
		/// This needs an attached chart, because it reads owner.Chart.Series directly. Calling it
		/// again overwrites the colours saved earlier.
		/// </summary>
		internal void StartEditPalette()
		{
			SeriesAttributesCollection series = owner.Chart.Series;
			colors = new Color[series.Count];
			for( int i = 0; i < colors.Length; i++ )
				colors[i] = series[i].Color;
		}

		internal void EndEditPalette()
		{
			if( colors == null || owner.Chart == null )
				return;
			SeriesAttributesCollection series = owner.Chart.Series;
			// Only the series that exist in both lists are restored. Worked example: with 5 saved
			// colours and 3 series now, the first 3 series get their colours back.
			for( int i = 0; i < colors.Length && i < series.Count; i++ )
				series[i].Color = colors[i];
			// Clearing the saved colours makes any later call return at once until
			// StartEditPalette runs again.
			colors = null;
		}
	}

	// Warns when the X values of the chart data are not ascending; galleries that rebuild X switch it off.
	internal sealed class SortWarning
	{
		private bool enabled = true;

		internal void SetEnabled( bool value )
		{
			enabled = value;
		}

		internal void Check( IData data )
		{
			if( !enabled || !data.X.HasData )
				return;
			// Only row 0 of X is compared, and the warning is logged at the first drop. Worked
			// example: X = 1, 3, 2 warns at i = 2 and stops checking.
			for( int i = 1; i < data.Points; i++ )
			{
				if( data.X[0, i] < data.X[0, i - 1] )
				{
					Trace.TraceWarning( "DravoTec.WinForms.Financial: the X values of the chart data are not sorted." );
					return;
				}
			}
		}
	}
}
