// Stand-in for the chart core (DravoTec.WinForms): the chart control's model - data, dual data, axes, panes, layout, gallery activation.
using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public class LegendBox
	{
		public LegendItemAttributesCollection ItemAttributes { get; } = new LegendItemAttributesCollection();
	}

	public partial class Chart : Control, IAmbient, IDualData, IAmbientDisplay
	{
		readonly ChartValues raw;
		ChartValues display;
		object galleryAttributes;
		Gallery gallery = Gallery.Lines;
		bool scaleDirty, notifying;
		Rectangle plotArea;
		readonly ScaleInfo scaleInfo = new ScaleInfo();
		readonly PointAttributes globalAttributes = new PointAttributes();
		ToolTip tip;

		public Chart()
		{
			SetStyle( ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true );
			raw = new ChartValues( this, new SeriesAttributesCollection( this ) );
			AxisX = new AxisX( this );
			Panes = new PaneCollection( this );
			Panes.Add( new Pane() );
			Points = new PointAttributesCollection();
			Extensions = new ExtensionCollection( this );
			LegendBox = new LegendBox();
			BackColor = Color.White;
			Size = new Size( 400, 300 );
		}

		public ChartValues Data { get { return raw; } }
		public AxisX AxisX { get; private set; }
		public AxisY AxisY { get { return MainPane.AxisY; } }
		public PaneCollection Panes { get; private set; }
		public Pane MainPane { get { return Panes[0]; } }
		public SeriesAttributesCollection Series { get { return DisplayValues.GetSeriesAttributes(); } }
		public PointAttributesCollection Points { get; private set; }
		public LegendBox LegendBox { get; private set; }
		public ExtensionCollection Extensions { get; private set; }

		public event GetTipEventHandler GetTip;
		public event AxisEventHandler UserScroll;

		internal ChartValues RawValues { get { return raw; } }

		// What is shown: the gallery's copy under dual data, else the user's data (compacted if it is).
		internal ChartValues DisplayValues
		{
			get { return display ?? (ChartValues)raw.CompactedData ?? raw; }
		}

		internal Rectangle PlotArea { get { return plotArea; } }

		public Gallery Gallery
		{
			get { return gallery; }
			set
			{
				gallery = value;
				Invalidate();
			}
		}

		// Setting an IGalleryTypeEx deactivates the previous one and activates it when it accepts the data.
		public object GalleryAttributes
		{
			get { return galleryAttributes; }
			set
			{
				if( value == galleryAttributes )
					return;
				IGalleryTypeEx old = galleryAttributes as IGalleryTypeEx;
				galleryAttributes = null;
				if( old != null )
					old.Activate( (int)gallery, false, -1, this );
				IGalleryTypeEx gx = value as IGalleryTypeEx;
				if( gx == null || gx.CanActivate( (int)gallery, DisplayValues.Series ) )
				{
					galleryAttributes = value;
					if( gx != null )
						gx.Activate( (int)gallery, true, -1, this );
				}
				RecalculateScale();
			}
		}

		public void RecalculateScale()
		{
			scaleDirty = false;
			RecalculateAxis( AxisX );
			foreach( Pane p in Panes )
				RecalculateAxis( p.AxisY );
			Invalidate();
		}

		// Sets an automatic axis' Min and Max from the visible displayed series on it (X: the points, 1-based).
		internal void RecalculateAxis( Axis axis )
		{
			if( !axis.AutoScale )
				return;
			ChartValues values = DisplayValues;
			if( axis == AxisX )
			{
				axis.SetScale( 0.5, Math.Max( values.Points, 1 ) + 0.5 );
				return;
			}
			double lo = double.MaxValue, hi = double.MinValue;
			SeriesAttributesCollection attrs = values.GetSeriesAttributes();
			for( int s = 0; s < values.Series; s++ )
			{
				SeriesAttributes a = s < attrs.Count ? attrs[s] : null;
				if( ( a != null && !a.Visible ) || ( a != null ? a.AxisY : AxisY ) != axis )
					continue;
				for( int p = 0; p < values.Points; p++ )
				{
					double v = values.Y[s, p];
					if( v == 1e108 )
						continue;
					lo = Math.Min( lo, v );
					hi = Math.Max( hi, v );
				}
			}
			if( lo > hi )
			{
				lo = 0;
				hi = 10;
			}
			if( axis.ForceZero )
			{
				lo = Math.Min( lo, 0 );
				hi = Math.Max( hi, 0 );
			}
			if( hi - lo < 1e-12 )
			{
				double d = Math.Abs( hi ) > 1e-12 ? Math.Abs( hi ) * 0.1 : 1;
				lo -= d;
				hi += d;
			}
			axis.SetScale( lo, hi );
			double step = Math.Abs( axis.Step );
			axis.SetScale( Math.Floor( lo / step ) * step, Math.Ceiling( hi / step ) * step );
		}

		// The plot area is the client rectangle minus the docked child controls and a margin for the axis labels.
		public void UpdateLayout()
		{
			Rectangle r = ClientRectangle;
			foreach( Control c in Controls )
			{
				if( !c.Visible )
					continue;
				switch( c.Dock )
				{
					case DockStyle.Top: r = Rectangle.FromLTRB( r.Left, Math.Max( r.Top, c.Bottom ), r.Right, r.Bottom ); break;
					case DockStyle.Bottom: r = Rectangle.FromLTRB( r.Left, r.Top, r.Right, Math.Min( r.Bottom, c.Top ) ); break;
					case DockStyle.Left: r = Rectangle.FromLTRB( Math.Max( r.Left, c.Right ), r.Top, r.Right, r.Bottom ); break;
					case DockStyle.Right: r = Rectangle.FromLTRB( r.Left, r.Top, Math.Min( r.Right, c.Left ), r.Bottom ); break;
				}
			}
			bool near = false, far = false;
			foreach( Pane p in Panes )
				if( p.Visible )
				{
					near |= p.AxisY.Position == AxisPosition.Near;
					far |= p.AxisY.Position == AxisPosition.Far;
				}
			r = Rectangle.FromLTRB( r.Left + ( near ? 60 : 10 ), r.Top + 4, r.Right - ( far ? 60 : 10 ), r.Bottom - 24 );
			if( r.Width < 1 || r.Height < 1 )
				r = new Rectangle( r.Location, new Size( Math.Max( r.Width, 1 ), Math.Max( r.Height, 1 ) ) );
			plotArea = r;
			scaleInfo.m_rcChart = new ChartRect { left = r.Left, top = r.Top, right = r.Right, bottom = r.Bottom };
			Panes.Arrange( r );
		}

		public void UpdateSizeNow()
		{
			UpdateLayout();
			RecalculateScaleIfNeeded();
		}

		protected override void OnLayout( LayoutEventArgs e )
		{
			base.OnLayout( e );
			if( Panes == null )
				return;
			UpdateLayout();
			Invalidate();
		}

		internal void OnDataCommitted( ChartValues values, bool userData )
		{
			if( userData && !notifying )
			{
				notifying = true;
				try
				{
					foreach( object o in Extensions )
						( o as IDataX )?.DataChanged();
					// The displayed copy follows the user's data: the active gallery converts it again.
					if( DualData )
						( galleryAttributes as IGalleryTypeEx )?.ConvertData( (int)gallery );
				}
				finally
				{
					notifying = false;
				}
			}
			scaleDirty = true;
			RecalculateScale();
		}

		// Resting the mouse on a point shows its tip: "series: value", which GetTip handlers may change or clear.
		protected override void OnMouseHover( EventArgs e )
		{
			base.OnMouseHover( e );
			Point pt = PointToClient( MousePosition );
			string text = null;
			Pane pane = Panes.HitTest( pt.X, pt.Y );
			ChartValues values = DisplayValues;
			int point = (int)Math.Round( AxisX.PixelToValue( pt.X ) ) - 1, best = -1, dist = 8;
			if( pane != null && point >= 0 && point < values.Points )
			{
				SeriesAttributesCollection attrs = values.GetSeriesAttributes();
				for( int s = 0; s < values.Series && s < attrs.Count; s++ )
				{
					double v = values.Y[s, point];
					if( !attrs[s].Visible || attrs[s].AxisY.Pane != pane || v == 1e108 )
						continue;
					int d = Math.Abs( attrs[s].AxisY.ValueToPixel( v ) - pt.Y );
					if( d <= dist )
					{
						dist = d;
						best = s;
					}
				}
				if( best >= 0 )
				{
					GetTipEventArgs args = new GetTipEventArgs( best, point, ( attrs[best].Text ?? "Series " + ( best + 1 ) ) + ": " + values.Y[best, point].ToString( "G6" ) );
					GetTip?.Invoke( this, args );
					text = args.Text;
				}
			}
			if( tip == null )
				tip = new ToolTip();
			if( string.IsNullOrEmpty( text ) )
				tip.Hide( this );
			else
				tip.Show( text, this, pt.X + 12, pt.Y + 12, 4000 );
			ResetMouseEventArgs();
		}

		internal void OnUserScroll( Axis axis )
		{
			Invalidate();
			UserScroll?.Invoke( this, new AxisEventArgs( axis ) );
		}

		// The automatic step depends on the pane's height: a new size rounds the scale again.
		protected override void OnSizeChanged( EventArgs e )
		{
			base.OnSizeChanged( e );
			scaleDirty = true;
		}

		public void RecalculateScaleIfNeeded()
		{
			if( scaleDirty )
				RecalculateScale();
		}

		IDataEx IDualData.RawData { get { return raw; } }
		IDataEx IDualData.Data { get { return display ?? raw; } }

		public bool DualData
		{
			get { return display != null; }
			set
			{
				if( value == DualData )
					return;
				if( value )
				{
					ChartValues shown = DisplayValues;
					display = new ChartValues( this, new SeriesAttributesCollection( this, shown.GetSeriesAttributes() ) );
					display.CopyFrom( shown );
				}
				else
					display = null;
				RecalculateScale();
			}
		}

		PointAttributes IAmbient.GlobalAttributes { get { return globalAttributes; } }
		ScaleInfo IAmbient.ScaleInfo { get { return scaleInfo; } }

		void IAmbient.ReloadLegendBox()
		{
			Invalidate();
		}

		void IAmbientDisplay.Repaint()
		{
			Invalidate();
		}
	}
}
