using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Windows.Forms;

using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial
{
	/// <summary>
	/// The abstract base class of all Financial gallery types.
	/// </summary>
	[DesignerSerializer( "DravoTec.WinForms.Financial.Internal.FinancialGallerySerializer", typeof( CodeDomSerializer ) )]
	[TypeConverter( typeof( System.ComponentModel.ExpandableObjectConverter ) )]
	public abstract class FinancialGallery : DravoTec.WinForms.Internal.IPersistable,
		DravoTec.WinForms.Internal.IGalleryTypeEx, DravoTec.WinForms.Internal.IPaintX,
		DravoTec.WinForms.Financial.Internal.IDataSeriesRequirements, DravoTec.WinForms.Internal.IMouseX
	{
		#region fields (AutoDocumented)
		/// <summary>
		/// Indicated whether calculation should be automaticaly recalculated or not
		/// </summary>
		private int			m_nSuspendUpdate;

		private bool		m_bGalleryActive;

		/// <summary>
		/// The chart's AxisY.ForceZero, saved on activation and restored on deactivation.
		/// </summary>
		private bool			m_bForceZeroBackup			= false;

		/// <summary>
		/// The gallery's own ForceZero, applied on activation and read back on deactivation, so
		/// that changes made while active survive.
		/// </summary>
		private bool m_bForceZero = false;

		internal Financial				ParentChart				= null;
		internal Axis							axisX			= null;
		internal double							dragValue		= -1;

		protected bool							isLoading		= false;
		/// <summary>
		/// X of the reversible cursor line currently on screen, or -1 when none is drawn. The line
		/// is drawn in reversible (XOR) mode, so drawing it again at the same X erases it.
		/// </summary>
		private int								m_nFixedLineX			= -1;
		internal int								anchorPixel		= -1;
		private double							m_dValueMouseStart		 = -1;
		internal bool							tipActive;
		private bool							m_bContinueRecomputation = true;
		private Cursor							m_curDrawing				= null;
		private Cursor							m_curZoom				= null;
		private EventHandler					m_evLeave;

		internal System.Drawing.Rectangle		selectionRect	= System.Drawing.Rectangle.Empty;
		#endregion
		/// <summary>
		/// Constructs the FinancialComponent gallery type object
		/// </summary>
		public FinancialGallery(
			) : base(
			)
		{
			ParentChart					= null;
			m_bGalleryActive			= false;

			// Kept in a field so that Attach can unsubscribe the same handler from the previous
			// window.
			m_evLeave					= new EventHandler( this.OnMouseLeave );

			SetDefaults(
				);
		}

		#region IPersistable Members
		void DravoTec.WinForms.Internal.IPersistable.Serialize( bool bSaving, DravoTec.WinForms.Internal.IPersistBase pers )
			=> SerializeChart( bSaving, pers );

		/// <summary>
		/// Serializes dynamic chart attributes to/from an array of bytes.
		/// </summary>
		/// <param name="bSaving"> A bool value indicating the serialization sense (either reading or writing).</param>
		/// <param name="pers"> A persistence object (IPersistable interface) responsible for data marshaling.</param>
		protected internal virtual void SerializeChart ( bool bSaving, DravoTec.WinForms.Internal.IPersistBase pers )
		{
			// Loading clears any pending suspension, so that the loaded gallery recalculates.
			// isLoading stays true after a read until the next save.
			if (bSaving == false)
				m_nSuspendUpdate = 0;
			isLoading = !bSaving;
		}
		#endregion

		#region IGalleryType Members
		void DravoTec.WinForms.Internal.IGalleryType.Reset()
		{

		}

		int DravoTec.WinForms.Internal.IGalleryType.GetNumSeries( int nGallery )
			=> GetNumberOfSeries();

		DravoTec.WinForms.Internal.GalleryProp DravoTec.WinForms.Internal.IGalleryType.GetProperties( int nGallery )
			=> GetGalleryProperties( nGallery );

		object DravoTec.WinForms.Internal.IGalleryType.GetAttr( int nGallery, DravoTec.WinForms.Internal.GalleryAttribute nAttr, object param, DravoTec.WinForms.Internal.PaintMarkBase pms )
			=> GetGalleryAttr( nGallery, nAttr, param, pms );

		void DravoTec.WinForms.Internal.IGalleryType.Paint( int nGallery, DravoTec.WinForms.Internal.PaintMarkBase pms, out int pnChangeSeries, out int pnChangePoint )
		{
			PaintGallery(
				2,
				pms,
				out pnChangeSeries,
				out pnChangePoint );
		}

		/// <summary>
		/// When overridden in a derived class, paints the gallery.
		/// </summary>
		/// <param name="nGallery">Number identifying the gallery.</param>
		/// <param name="pms">A pointer to a PaintMarker object..</param>
		/// <param name="pnChangeSeries">A pointer to an integer value indicating the level of change in the series dimension.</param>
		/// <param name="pnChangePoint">A pointer to an integer value indicating the level of change in the data point dimension.</param>
		protected internal abstract void PaintGallery( int nGallery, DravoTec.WinForms.Internal.PaintMarkBase pms, out int pnChangeSeries, out int pnChangePoint );

		/// <summary>
		/// Gets the set of attributes that define the behavior of the gallery.
		/// </summary>
		protected internal abstract GalleryProp GetGalleryProperties( int nGallery );

		/// <summary>
		/// Sets gallery's defaults.
		/// </summary>
		protected internal virtual void SetDefaults(
			)
		{
			m_nSuspendUpdate	= 0;
			m_bForceZero			= false;
		}

		/// <summary>
		/// Resets the chart's properties.
		/// </summary>
		protected internal virtual void ResetChart(
			)
		{
			SetDefaults (
				);
			RecalculateChart (
				);
		}

		/// <summary>
		/// Sets number of series to one.
		/// </summary>
		protected internal virtual int GetNumberOfSeries()
			=> 1;

		/// <summary>
		/// It is called when the gallery needs to get an image suitable for being used in the gallery toolbar. 
		/// </summary>
		protected internal abstract Bitmap GetGalleryBitmap();

		/// <summary>
		/// Returns the strings array that will be used by GCI_GETGALLERYSTRING to retrieve the user legend shown on the Gallery Tool Strip for this particular gallery type.
		/// </summary>
		protected internal abstract string[] GetGalleryString();

		/// <summary>
		/// 	<para>Retrieves a gallery-specific design object that will be presented to the CFX Control Designer within Visual Studio.</para>
		/// </summary>
		protected internal virtual object GetGalleryDesign()
			=> new RandomGalleryData ( ParentChart );

		/// <summary>
		/// Used by the Gallery Attributes service to retrieve certain properties.
		/// </summary>
		/// <param name="nGallery">Identifier of the type of gallery.</param>
		/// <param name="nAttr">Identifier of the property being requested</param>
		/// <param name="param">An extended argument to nPara.</param>
		/// <param name="pms">Pointer to a PaintMarkBase object whose fields can be queried.</param>
		protected internal virtual object GetGalleryAttr( int nGallery, DravoTec.WinForms.Internal.GalleryAttribute nAttr, object param, DravoTec.WinForms.Internal.PaintMarkBase pms )
		{
			switch ( nAttr )
			{
				case DravoTec.WinForms.Internal.GalleryAttribute.OpenPropDesign:
					return GetGalleryDesign();

				// GalleryReset returns null after resetting.
				case DravoTec.WinForms.Internal.GalleryAttribute.GalleryReset:
					ResetChart();
					break;

				case DravoTec.WinForms.Internal.GalleryAttribute.GetGalleryBitmap:
					return GetGalleryBitmap();

				case DravoTec.WinForms.Internal.GalleryAttribute.GetGalleryString:
					return GetGalleryString();

				case DravoTec.WinForms.Internal.GalleryAttribute.GetNumSeries:
					return 1;
			}
			return null;
		}

		/// <summary>
		/// Recalculates the chart.
		/// </summary>
		protected internal virtual void RecalculateChart(
			)
		{
			// Recalculation needs an attached chart, no outstanding SuspendUpdate, an active
			// gallery and dual data. Its steps run in order: calculate, rescale, repaint.
			if ( ParentChart != null && ParentChart.Chart != null && AutoRecalc )
			{
				if ( IsActive )
				{
					if ( ParentChart.DualData != null )
					{
						CalculateChart();
						ParentChart.Chart.RecalculateScale();
						RepaintAmbient();
					}
				}
			}
		}
		#endregion

		#region IGalleryTypeEx Members
		void DravoTec.WinForms.Internal.IGalleryTypeEx.Activate( int nGallery, bool bActivate, int nSeriesActive, DravoTec.WinForms.Internal.IDualData chartData )
			=> Activate( nGallery, bActivate, nSeriesActive, chartData );

		bool DravoTec.WinForms.Internal.IGalleryTypeEx.CanActivate( int nGallery, int nSeries )
			=> CanActivate( nSeries );

		bool DravoTec.WinForms.Internal.IGalleryTypeEx.ConvertData( int nGallery )
			=> ConvertData();

		bool DravoTec.WinForms.Internal.IGalleryTypeEx.ScaleResize( int nGallery, DravoTec.WinForms.Internal.IGraphicsEx gx, ref System.Drawing.Rectangle pRect, bool printing )
			=> ScaleResize( nGallery, gx, ref pRect, printing );

		void DravoTec.WinForms.Internal.IGalleryTypeEx.OverrideWizardValidation( DravoTec.WinForms.Internal.ValidationInfo validationInfo )
			=> OverrideWizardValidation( validationInfo );

		/// <summary>
		/// Activates or deactivates the gallery.
		/// </summary>
		/// <param name="nGallery">Specifies which gallery is being activated/deactivated.</param>
		/// <param name="bActivate">bool that specifies whether the gallery is active or not.</param>
		/// <param name="nSeriesActive"></param>
		protected internal virtual void Activate( int nGallery, bool bActivate, int nSeriesActive, DravoTec.WinForms.Internal.IDualData chartData )
		{
			if ( bActivate )
			{
				// This must run before PreProcessGallery(true), which overwrites AxisY.ForceZero
				// with the gallery's value.
				SaveChartInfo( ParentChart.Chart );
				axisX = ParentChart.Chart.AxisX;

				ParentChart.ActiveGallery			= this;
				ParentChart.m_galleryValidation = this;
				PreProcessGallery( true );

				// The gallery counts as active only if the calculation succeeded.
				m_bGalleryActive = CalculateGallery( chartData );
			}
			else if ( m_bGalleryActive )
			{
				// PreProcessGallery(false) captures the gallery's ForceZero before
				// RestoreChartInfo puts the chart's saved value back.
				PreProcessGallery( false );
				ProcessGallery( false );
				ParentChart.ChartData.DisableDualData();

				RestoreChartInfo( ParentChart.Chart );

				ParentChart.Chart.RecalculateScale();

				ParentChart.Gallery.SetGalleryFromType( null );
				m_bGalleryActive = false;
			}
		}

		protected internal virtual bool CanActivate( int nSeries )
			=> IsGoodConfiguration();

		/// <summary>
		/// Determines whether the chart's data satisfies the requirements of the gallery.
		/// </summary>
		protected internal virtual bool IsGoodConfiguration()
		{
			var validationInfo = new DravoTec.WinForms.Internal.ValidationInfo ( null, RandomDataStyles.None, false, (long) this.GetRequiredDataSeries() );

			IsApplicableConfiguration ( validationInfo, ParentChart.DataBindingSettings.SeriesNumber );

			return validationInfo.IsStillValid;
		}

		/// <summary>
		/// Converts the data when the user explicitly changed series assignments. Note: This function does not deal with gallery deactivation.
		/// </summary>
		protected internal virtual bool ConvertData()
		{
			IDualData chartData = ParentChart.DualData;

			// Returns true whenever dual data exists, even if the calculation failed. The active
			// flag is only ever set here, never cleared.
			if ( chartData != null )
			{
				if ( CalculateGallery( chartData ) )
				{
					if ( IsActive == false )
						m_bGalleryActive = true;
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// The framework invokes this function after a change in the chart's boundaries occurred and before the painting cycle. You can make adjustments to the rectangle that you are painting in before the actual painting.
		/// </summary>
		/// <param name="nGallery">Gallery identifier.</param>
		/// <param name="gx">A graphics object.</param>
		/// <param name="pRect">Default rectangle's boundaries.</param>
		/// <param name="printing">If printing is true then printing is performed, otherwise painting to the screen is performed.</param>
		protected internal virtual bool ScaleResize( int nGallery, DravoTec.WinForms.Internal.IGraphicsEx gx, ref System.Drawing.Rectangle pRect, bool printing )
		{
			if (axisX != null)
			{
				// With compression on and a negative step, the step is clamped to at least one
				// interval. For example, a step of -7 under Month compression becomes -30.
				if ( axisX.Step < 0 && ParentChart.Compression.Enabled )
				{
					switch( ParentChart.Compression.Interval )
					{
						case Compression.Year:
							if ( axisX.Step > -365 ) 
								axisX.Step = -365;
							break;

						case Compression.Quarter:
							if ( axisX.Step > -90 ) 
								axisX.Step = -90;
							break;

						case Compression.Month:
							if ( axisX.Step > -30 ) 
								axisX.Step = -30;
							break;
					}
				}

				if ( ParentChart.Compression.Enabled )
				{
					// A zero-width axis range is widened by 1.
					if (axisX.Min == axisX.Max)
						axisX.Max = axisX.Min+1;
				}
			}
			return false;
		}

		/// <summary>
		/// Overridable function to custom validation
		/// </summary>
		protected internal virtual bool OverrideWizardValidation( DravoTec.WinForms.Internal.ValidationInfo validationInfo )
		{
			validationInfo.TryCrosstab = false;
			validationInfo.SeriesConfigPath = @"FeSeries";

			IsApplicableConfiguration ( validationInfo, validationInfo.Columns.Numerics );
			return validationInfo.IsStillValid;
		}

		/// <summary>
		/// Overridable function to area's configuration in data mapping dialog
		/// </summary>
		protected internal virtual void IsApplicableConfiguration ( DravoTec.WinForms.Internal.ValidationInfo validationInfo, int dataSeries )
			=> ParentChart.DataBindingSettings.ValidateSeriesIndex ( validationInfo, dataSeries );

		/// <summary>
		/// The overridable function of this function. Used mostly to save what has to be restored on deactivating the chart container.
		/// </summary>
		protected internal virtual void SaveChartInfo( Chart chart )
		{
			m_bForceZeroBackup = chart.AxisY.ForceZero;
		}

		/// <summary>
		/// The overridable function of this function. Used mostly to restore on deactivating what has to be restored.
		/// </summary>
		protected internal virtual void RestoreChartInfo( Chart chart )
			=> chart.AxisY.ForceZero = m_bForceZeroBackup;

		/// <summary>
		/// Calculates the data, copying data values from the framework data. Also, it calculates custom internal variables for further internal processing (the overridden function). Call this member function to calculate the derived class and before you call ProcessGallery() from the derived class.
		/// </summary>
		/// <param name="chartData"> The IDualData container storing series and data point values.</param>
		protected internal virtual bool CalculateGallery( DravoTec.WinForms.Internal.IDualData chartData )
		{
			// Without Y data, nothing is configured and the gallery stays inactive.
			if ( chartData.RawData.Y.HasData )
			{
				if ( IsGoodConfiguration() == false )
					return false;

				ConfigureChartData ( chartData );
				ProcessGallery( true );
				m_bContinueRecomputation = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Calculates the gallery and calls the overridable function.
		/// </summary>
		/// <param name="chartData"> The IDualData container storing series and data point values.</param>
		protected internal abstract void ConfigureChartData ( DravoTec.WinForms.Internal.IDualData chartData );

		/// <summary>
		/// Determines the minimum and maximum values for this chart type. Internally used by the engine or overridden and called by the derived classes
		/// </summary>
		/// <param name="bActivate"> A bool that specifies whether the gallery is active or not.</param>
		protected internal virtual void PreProcessGallery( bool bActivate )
		{
			if ( bActivate )
			{
				ParentChart.Gallery.SetGalleryFromType( this.GetType() );
				ParentChart.PaletteHandler.StartEditPalette();

				ParentChart.Chart.AxisY.ForceZero = m_bForceZero;
			}
			else
			{
				// Stops RecalculateOnPaint from acting once the gallery is being deactivated.
				m_bContinueRecomputation = false;
				ParentChart.PaletteHandler.EndEditPalette();
				m_bForceZero = ParentChart.Chart.AxisY.ForceZero;
			}
		}

		/// <summary>
		/// Determines the minimum and maximum values for this chart type call this member function to calculate the derived class So this function is used mostly for internal processing.
		/// </summary>
		protected internal abstract void CalculateChart ();

		/// <summary>
		/// Determines the minimum and maximum values for this chart type call this member function to calculate the derived class So this function is used mostly for internal processing.
		/// </summary>
		/// <param name="bActivate"> A bool that specifies whether the gallery is active or not .</param>
		protected internal virtual void ProcessGallery( bool bActivate )
		{
			if ( bActivate )
				CalculateChart();
		}
		#endregion

		internal double ValueAtPixel( int nPosX )
		{
			// The rounded axis value is treated as a 1-based point number, which callers turn into
			// an index by subtracting 1. For example, 4.6 rounds to 5, which is index 4. A value
			// of 0 is bumped to 1 so that the index never goes below 0 from that case.
			double dValue	= System.Math.Round( axisX.PixelToValue( nPosX ) );

			if ( dValue == 0 )
				dValue = 1;
			return dValue;
		}

		internal virtual void OnDragPositionChanged( int index )
		{
		}

		internal virtual void ResetDrag ()
		{
			// The repaint clears the reversible line, so the X position can then be forgotten.
			RepaintAmbient();
			m_nFixedLineX = -1;
		}

		internal virtual void OnDragStateChanged( bool active, int nPos )
		{
		}

		internal void DrawLabel( string text, System.Drawing.Graphics gr, System.Drawing.Font fn, int nMinRight, ref int nLeft, System.Drawing.Rectangle r )
		{
			this.DrawLabelWithBrush( text, gr, fn, nMinRight, ref nLeft, r, System.Drawing.Brushes.Black );
		}

		internal void DrawLabelWithBrush( string text, System.Drawing.Graphics gr, System.Drawing.Font fn, int nMinRight, ref int nLeft, System.Drawing.Rectangle r, System.Drawing.Brush brush )
		{
			System.Drawing.SizeF sz;
			sz = gr.MeasureString( text, fn );
			// When nMinRight is zero or negative nothing is drawn, but nLeft still advances by the
			// text width. Otherwise nMinRight must exceed nLeft, because Bitmap rejects a zero or
			// negative width.
			if (nMinRight>0)
			{
				System.Drawing.Rectangle bmpRect;

				// The strip sits directly above r and is one pixel taller than the text.
				bmpRect = new System.Drawing.Rectangle( nLeft, (int)(r.Top-sz.Height-1), nMinRight-nLeft, (int)(sz.Height+1) );

				using ( System.Drawing.Bitmap bmpWindow = new System.Drawing.Bitmap( bmpRect.Width, bmpRect.Height, gr ) )
				using ( var bmpGx = System.Drawing.Graphics.FromImage ( bmpWindow ) )
				{
					bmpGx.SetClip ( new System.Drawing.Rectangle ( 0, 0, bmpRect.Width, bmpRect.Height ) );

					AdornmentPainter.Draw( bmpGx, bmpRect, ParentChart.Chart );

					// The text is drawn only if it ends before the right edge of r; the background
					// is painted either way.
					if (nLeft+sz.Width<r.X+r.Width)
					{
						var rectLabel = new System.Drawing.RectangleF( 0, -1, sz.Width, sz.Height );
						bmpGx.DrawString( text, fn, brush, rectLabel, System.Drawing.StringFormat.GenericDefault );
					}

					gr.DrawImage( bmpWindow, bmpRect );
				}
			}
			nLeft = nLeft + (int) sz.Width;
		}

		#region DravoTec.WinForms.Internal.IMouseX Members
		bool DravoTec.WinForms.Internal.IMouseX.MouseDown( System.Windows.Forms.MouseEventArgs me )
			=> this.HandleMouseDown( me );

		bool DravoTec.WinForms.Internal.IMouseX.MouseMove( System.Windows.Forms.MouseEventArgs me )
			=> this.HandleMouseMove( me );

		bool DravoTec.WinForms.Internal.IMouseX.MouseUp( System.Windows.Forms.MouseEventArgs me )
			=> this.HandleMouseUp( me );
		#endregion

		/// <summary>
		/// A drag starts only with the left button, inside the plot area, and with Y data present.
		/// </summary>
		internal virtual bool HandleMouseDown( System.Windows.Forms.MouseEventArgs me )
		{
			if (ParentChart.Core.PlotArea.Contains(me.X,me.Y) == false)
				return false;
			if (me.Button != MouseButtons.Left)
				return false;
			if ( ParentChart.ChartData.GetData().Y.HasData == false )
				return false;

			// Tooltips are blanked for the whole drag. HandleMouseUp removes this handler.
			ParentChart.Chart.GetTip += 
				new GetTipEventHandler(this.OnGetTip);
			tipActive = true;

			m_dValueMouseStart = ValueAtPixel( me.X );
			switch ( ParentChart.InteractionKind )
			{
				case SeriesKind.Primary:
					m_nFixedLineX = me.X;
					dragValue = m_dValueMouseStart;
					if ( ParentChart.ShowPanesTitle != ShowPanesTitle.Never )
					{
						OnDragPositionChanged( (int) dragValue - 1 );
						DrawFixedLine();
					}
					break;

				case SeriesKind.Secondary:
					dragValue = m_dValueMouseStart;
					selectionRect = new System.Drawing.Rectangle( me.X, me.Y, 0, 0 );
					break;

				case SeriesKind.Tertiary:
					// The anchor snaps to the pixel of the rounded value, not to the raw mouse X.
					anchorPixel = axisX.ValueToPixel( m_dValueMouseStart );
					m_nFixedLineX = me.X;
					dragValue = m_dValueMouseStart;
					OnDragStateChanged( true, me.X );
					m_nFixedLineX = -1;
					DrawAnchorLine();
					m_nFixedLineX = me.X + 2;
					DrawFixedLine();
					ParentChart.Chart.Cursor = m_curZoom;
					break;
			}
			return false;
		}

		internal virtual bool HandleMouseMove( System.Windows.Forms.MouseEventArgs me )
		{
			System.Drawing.Rectangle bounds;
			double dValue;

			// Drawing and zoom modes give cursor feedback. Inside the first pane the mode cursor
			// is shown; elsewhere in the window the No cursor is shown, which HandleMouseUp treats
			// as a cancel.
			if ( ParentChart.InteractionKind == SeriesKind.Secondary || ParentChart.InteractionKind == SeriesKind.Tertiary )
			{
				bounds = ParentChart.Chart.Panes[0].BoundingRectangle;
				if ( bounds.Contains( me.X, me.Y ) )
				{
					ParentChart.Chart.Cursor = ( ParentChart.InteractionKind == SeriesKind.Secondary ) ? m_curDrawing : m_curZoom;
					if ( tipActive == false )
						OnDragStateChanged( true, me.X );
				}
				else if ( ((Control) ParentChart.Core.Window).ClientRectangle.Contains( me.X, me.Y ) )
					ParentChart.Chart.Cursor = System.Windows.Forms.Cursors.No;
				else
					ParentChart.Chart.Cursor = System.Windows.Forms.Cursors.Arrow;
			}
			else if ( ParentChart.Chart.Cursor != System.Windows.Forms.Cursors.Arrow )
				ParentChart.Chart.Cursor = System.Windows.Forms.Cursors.Arrow;

			// With no drag in progress, the line only tracks the mouse for hover titles.
			if ( tipActive == false )
			{
				if ( ParentChart.ShowPanesTitle == ShowPanesTitle.OnMouseOver )
				{
					if ( ParentChart.Core.PlotArea.Contains( me.X, me.Y ) == false )
						ResetDrag();
					else if ( ParentChart.InteractionKind == SeriesKind.Primary )
					{
						dValue = ValueAtPixel( me.X );
						OnDragPositionChanged( (int) dValue - 1 );
						m_nFixedLineX = me.X;
					}
				}
				return false;
			}

			switch ( ParentChart.InteractionKind )
			{
				case SeriesKind.Primary:
				case SeriesKind.Tertiary:
					if ( ParentChart.Core.PlotArea.Contains( me.X, me.Y ) == false )
						return false;

					dValue = ValueAtPixel( me.X );
					// The previous line is drawn again first to erase it before it moves.
					if ( m_nFixedLineX != -1 )
					{
						if ( ParentChart.InteractionKind == SeriesKind.Tertiary
							|| ( ParentChart.InteractionKind == SeriesKind.Primary && ParentChart.ShowPanesTitle != ShowPanesTitle.Never ) )
							DrawFixedLine();
					}

					m_nFixedLineX = me.X;
					if ( ParentChart.InteractionKind == SeriesKind.Tertiary )
						m_nFixedLineX += 3;

					dragValue = dValue;
					if ( ParentChart.InteractionKind == SeriesKind.Primary )
					{
						if ( ParentChart.ShowPanesTitle != ShowPanesTitle.Never )
						{
							OnDragPositionChanged( (int) dValue - 1 );
							DrawFixedLine();
						}
					}
					else
					{
						OnDragStateChanged( false, me.X );
						DrawFixedLine();
					}
					break;

				case SeriesKind.Secondary:
					dragValue = ValueAtPixel( me.X );
					bounds = ParentChart.Chart.Panes[0].BoundingRectangle;
					// The old diagonal is erased first, the rectangle is resized within the first
					// pane, and then the new diagonal is drawn.
					DrawSelection();

					if ( bounds.Contains( me.X, me.Y ) )
					{
						selectionRect.Width = me.X-selectionRect.X;
						selectionRect.Height = me.Y-selectionRect.Y;
						OnDragStateChanged( false, me.X );
					}
					else if ( bounds.Contains( me.X, selectionRect.Y ) )
						selectionRect.Width = me.X-selectionRect.X;
					else if ( bounds.Contains( selectionRect.X, me.Y ) )
						selectionRect.Height = me.Y-selectionRect.Y;
					else
					{
						// Outside on both axes, the selection extends to the pane's bottom-right
						// corner.
						selectionRect.Height = bounds.Height-(selectionRect.Y-bounds.Y);
						selectionRect.Width = bounds.Width-(selectionRect.X-bounds.X);
					}

					DrawSelection();
					break;
			}

			return false;
		}

		internal virtual bool HandleMouseUp( System.Windows.Forms.MouseEventArgs me )
		{
			double dValue;
			if (tipActive)
			{
				ParentChart.Chart.GetTip -= 
					new GetTipEventHandler(this.OnGetTip);
				tipActive = false;

				switch ( ParentChart.InteractionKind )
				{
					case SeriesKind.Primary:
					case SeriesKind.Tertiary:
						if ( ParentChart.InteractionKind == SeriesKind.Tertiary )
						{
							// The range is passed low to high. For example, a drag from 40 back to
							// 12 reports (12, 40).
							if ( m_dValueMouseStart > dragValue )
							{
								dValue = m_dValueMouseStart;
								m_dValueMouseStart = dragValue;
								dragValue = dValue;
							}
							OnRangeChanged( m_dValueMouseStart, dragValue );
						}

						dragValue = -1;
						if ( ParentChart.InteractionKind == SeriesKind.Tertiary
							|| ( ParentChart.InteractionKind == SeriesKind.Primary && ParentChart.ShowPanesTitle != ShowPanesTitle.Never ) )
							DrawFixedLine();

						m_nFixedLineX = -1;
						if ( ParentChart.ShowPanesTitle != ShowPanesTitle.Never )
							ResetDrag();

						// Zoom mode lasts for a single drag.
						if ( ParentChart.InteractionKind == SeriesKind.Tertiary )
							ParentChart.InteractionKind = SeriesKind.Primary;

						ParentChart.Chart.Cursor = System.Windows.Forms.Cursors.Arrow;
						break;

					case SeriesKind.Secondary:
						// Erases the last diagonal.
						DrawSelection();
						dragValue = -1;
						// Releasing outside the pane, where the No cursor is shown, leaves drawing
						// mode.
						if ( ParentChart.Chart.Cursor == System.Windows.Forms.Cursors.No )
							ParentChart.InteractionKind = SeriesKind.Primary;

						ParentChart.Chart.Cursor = System.Windows.Forms.Cursors.Arrow;
						break;
				}
			}
			return false;
		}

		internal void OnMouseLeave(object sender, System.EventArgs e)
		{
			// Ignored during a drag, so that leaving the window does not drop the drag lines.
			if (tipActive == false)
			{
				ParentChart.Chart.Cursor = System.Windows.Forms.Cursors.Arrow;
				ResetDrag();
			}
		}

		#region IGalleryValidation Members

		DravoTec.WinForms.Financial.Internal.GoodSourceDataFlags DravoTec.WinForms.Financial.Internal.IDataSeriesRequirements.RequiredDataSeries
			=> GetRequiredDataSeries();

		/// <summary>
		/// Overridable for determining what type of data is needed for plotting this gallery type
		/// </summary>
		protected internal virtual GoodSourceDataFlags GetRequiredDataSeries()
			=> GoodSourceDataFlags.None;

		#endregion

		internal void PaintSubGallery( int nGallery, DravoTec.WinForms.Internal.PaintMarkBase pms, out int pnChangeSeries, out int pnChangePoint )
		{
			DravoTec.WinForms.Internal.IGalleryType barGallery = ParentChart.Core.GetGalleryObj( Gallery.Bar );

			// The bar gallery's change outputs are overwritten.
			barGallery.Paint( 2, pms, out pnChangeSeries, out pnChangePoint );

			pnChangeSeries = 0;
			pnChangePoint = 1;
		}

		/// <summary>
		/// Used by derived classes to add their gallery to the chart
		/// </summary>
		protected internal virtual void AddToChart(
			) {}

		/// <summary>
		/// Used by derived classes to remove their gallery from the chart
		/// </summary>
		protected internal virtual void RemoveFromChart()
		{
		}

		/// <summary>
		/// Called when the gallery is attached to a chart
		/// </summary>
		protected internal virtual void Attach(
			Financial finext )
		{
			// A null argument detaches: the leave handler is removed from the previous chart
			// before ParentChart is cleared.
			if ( finext != null )
			{
				((Control) finext.Core.Window).MouseLeave += m_evLeave;

				// The cursors are loaded once and kept across reattachments.
				if ( m_curDrawing == null )
				{
					IResourceProvider resources = finext;
					m_curDrawing = resources.GetCursor( "res.Drawing.cur" );
					m_curZoom = resources.GetCursor( "res.ZoomCursor.ico" );
				}
			}
			else if ( ParentChart != null )
			{
				((Control) ParentChart.Core.Window).MouseLeave -= m_evLeave;
			}

			ParentChart = finext;
		}

		/// <summary>
		/// When overloaded by a derived gallery, you can supply pre-unmrashaled CommandHandler objects to the command collection to allow your gallery to support chart commands that act on your gallery (such as switching between 3d and 2d modes).
		/// </summary>
		protected internal virtual bool InitializeCommands(
			Financial finX,
			CommandCollection commands
			)
		{
			return false;
		}

		internal void RepaintAmbient()
		{
			if ( IsAttached && ParentChart.Ambient != null )
			{
				if ( IsActive )
				{
					((DravoTec.WinForms.Internal.IAmbientDisplay) ParentChart.Ambient).Repaint();
				}
			}
		}

		internal bool IsActive => m_bGalleryActive;

		internal bool IsAttached => ParentChart != null;

		/// <summary>
		/// Called when data changes to indicate need to update internal. eg. on add/remove/move points
		/// </summary>
		protected internal virtual void OnDataChanged()
		{
		}

		internal virtual void OnRangeChanged( double dFrom, double dTo )
		{
		}

		internal virtual void OnSeriesChanged()
		{
		}

		internal int FindIndexForDate( System.DateTime dt )
		{
			DravoTec.WinForms.Internal.IDataEx data = ParentChart.ChartData.GetData();
			IDataArray xValues = data.X;

			// X values are assumed ascending OLE dates. An exact match returns its index;
			// otherwise the index of the last point before the date is returned. A date before the
			// first point or after the last point gives -1. For example, with X values {10, 20,
			// 30}, the value 25 gives 1.
			if ( xValues.HasData == false )
				return -1;

			double dateValue = dt.ToOADate();
			int points = data.Points;
			for (int i=0; i<points; i++)
			{
				if (dateValue==xValues[i])
					return i;
				else if (dateValue<xValues[i])
					return (i-1);
			}
			return -1;
		}

		/// <summary>
		/// Suspends the recalculation of the gallery.
		/// </summary>
		public void SuspendUpdate(
			)
		{
			// Calls nest; recalculation resumes only after a matching number of ResumeUpdate
			// calls.
			m_nSuspendUpdate++;
		}

		/// <summary>
		/// Resumes the recalculation of the gallery.
		/// </summary>
		public void ResumeUpdate(
			)
		{
			// Extra resumes are ignored, so the count never goes negative.
			if (m_nSuspendUpdate>0)
				m_nSuspendUpdate--;
		}

		internal bool AutoRecalc
			=> m_nSuspendUpdate == 0;

		internal virtual bool FilterSeriesVisibility( SeriesAttributes series, bool bValue )
			=> bValue;

		internal virtual bool FilterSeriesLegend( SeriesAttributes series, bool bValue )
			=> bValue;

		internal virtual bool FilterSeriesMarkers( SeriesAttributes series, bool bValue )
			=> bValue;

		#region IPaintEvents Members

		bool DravoTec.WinForms.Internal.IPaintX.PaintBackground( DravoTec.WinForms.Internal.IGraphicsEx gx, System.Drawing.Rectangle r, bool printing, int nLogicalX, int nLogicalY )
			=> PaintBackground( gx, r, printing, nLogicalX, nLogicalY );

		bool DravoTec.WinForms.Internal.IPaintX.PaintBefore( DravoTec.WinForms.Internal.IGraphicsEx gx, System.Drawing.Rectangle r, bool printing, int nLogicalX, int nLogicalY )
			=> OnPaintBefore( gx, r, printing, nLogicalX, nLogicalY );

		bool DravoTec.WinForms.Internal.IPaintX.PaintRecalc( DravoTec.WinForms.Internal.IGraphicsEx gx, System.Drawing.Rectangle r, bool printing )
			=> RecalculateOnPaint( gx, r, printing );

		bool DravoTec.WinForms.Internal.IPaintX.PaintAfter( DravoTec.WinForms.Internal.IGraphicsEx gx, System.Drawing.Rectangle r, bool printing, int nLogicalX, int nLogicalY )
			=> OnPaintAfter( gx, r, printing, nLogicalX, nLogicalY );

		/// <summary>
		/// Paints the background of the gallery.
		/// </summary>
		/// <param name="gx">A pointer object that contains environment variables that the plugin uses for painting to screen/printer.</param>
		/// <param name="r">Pointer to the current rectangle being processed</param>
		/// <param name="printing">	If printing is true then printing is performed, otherwise painting to the screen is performed.</param>
		/// <param name="logX">Horizontal resolution 96 for screen or all other values for printer/metafile.</param>
		/// <param name="logY">Vertical resolution 96 for screen or all other values for printer/metafile.</param>
		protected virtual bool PaintBackground( DravoTec.WinForms.Internal.IGraphicsEx gx, System.Drawing.Rectangle r, bool printing, int logX, int logY )
			=> false;

		internal virtual bool OnPaintBefore( DravoTec.WinForms.Internal.IGraphicsEx gx, System.Drawing.Rectangle r, bool printing, int nLogicalX, int nLogicalY )
		{
			// The flag is set by a successful CalculateGallery. RecalculateOnPaint acts only while
			// it is set.
			m_bContinueRecomputation = false;
			return false;
		}

		internal virtual bool RecalculateOnPaint( DravoTec.WinForms.Internal.IGraphicsEx gx, System.Drawing.Rectangle r, bool printing )
		{
			if ( m_bContinueRecomputation )
			{
				// An inactive gallery, or one with unusable data, asks the ambient to keep its own
				// scale settings.
				if ( IsActive == false || CanActivate( -1 ) == false )
					ParentChart.Ambient.ScaleInfo.m_flags |= ScaleFlags.AmbientPreserveSettings;
			}
			return false;
		}

		internal virtual bool OnPaintAfter( DravoTec.WinForms.Internal.IGraphicsEx gx, System.Drawing.Rectangle r, bool printing, int nLogicalX, int nLogicalY )
			=> false;

		#endregion

		void DrawReversibleDiagonal( System.Drawing.Rectangle screenRect )
		{
			System.Windows.Forms.ControlPaint.DrawReversibleLine( new System.Drawing.Point( screenRect.Left, screenRect.Top ), new System.Drawing.Point ( screenRect.Right, screenRect.Bottom ), System.Drawing.Color.Black );
		}

		void DrawReversibleVerticalLine( System.Drawing.Rectangle screenRect )
			=> System.Windows.Forms.ControlPaint.DrawReversibleFrame( new System.Drawing.Rectangle ( screenRect.X, screenRect.Top + 1, 1, screenRect.Height ), System.Drawing.Color.Transparent, System.Windows.Forms.FrameStyle.Thick );

		void FillReversibleRect( System.Drawing.Rectangle screenRect )
			=> System.Windows.Forms.ControlPaint.FillReversibleRectangle( screenRect, System.Drawing.Color.Transparent );

		void DrawSelection()
		{
			try
			{
				// The diagonal runs corner to corner across the selection; drawing it twice erases
				// it.
				DrawReversibleDiagonal(((Control)ParentChart.Core.Window).RectangleToScreen(selectionRect));
			}
			catch{}
		}

		void DrawFixedLine()
		{
			// With no panes the line spans the plot area. Otherwise it is drawn in each visible
			// pane with a positive proportion.
			if ( ParentChart.Chart.Panes.Count == 0 )
			{
				DrawFixedScale( ParentChart.Core.PlotArea );
				return;
			}

			foreach (Pane pane in ParentChart.Chart.Panes)
			{
				if (pane.Visible && pane.Proportion>0)
					DrawFixedScale( pane.BoundingRectangle );
			}
		}

		void DrawFixedScale( System.Drawing.Rectangle bounds )
		{
			// bounds is a copy, so moving its X does not affect the pane.
			bounds.X = m_nFixedLineX;
			try
			{
				bounds = ((Control)ParentChart.Core.Window).RectangleToScreen(bounds);
				DrawReversibleVerticalLine(bounds);
			}
			catch{}
		}

		void DrawAnchorLine()
		{
			System.Drawing.Rectangle r;

			foreach (Pane pane in ParentChart.Chart.Panes)
			{
				if (pane.Proportion > 0)
				{
					try
					{
						r = pane.BoundingRectangle;
						r.X = anchorPixel;
						r = ((Control)ParentChart.Core.Window).RectangleToScreen(r);
						DrawReversibleVerticalLine(r);
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Suppresses tooltips while a mouse interaction is in progress.
		/// </summary>
		void OnGetTip(object sender, GetTipEventArgs e)
		{
			e.Text = "";
		}
	}
}
