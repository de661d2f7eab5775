// Stand-in for the chart core (DravoTec.WinForms): axes (scale from the data, zoom, value <-> pixel over the pane rectangle).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DravoTec.WinForms
{
	public class GridLine
	{
		public bool Visible { get; set; }
		public Color Color { get; set; } = Color.Gainsboro;
	}

	public class AxisGrids
	{
		public GridLine Major { get; } = new GridLine();
	}

	public class AxisLabelsFormat
	{
		public int Decimals { get; set; }
		public AxisFormat Format { get; set; }
	}

	public abstract class Axis
	{
		double min, max = 10, step, minorStep, viewMin, viewMax;
		bool zoomed;

		internal Axis()
		{
			AutoScale = true;
			TextColor = Color.Black;
			Font = Control.DefaultFont;
			ScaleUnit = 1;
		}

		internal abstract Chart Chart { get; }

		// Pixel position of the view's Min and its length along the axis, in chart client coordinates.
		internal abstract void GetPixelRange( out int origin, out int length, out bool vertical );

		public bool AutoScale { get; set; }
		public bool ForceZero { get; set; }
		public AxisPosition Position { get; set; }
		public AxisStyles Style { get; set; }
		public AxisGrids Grids { get; } = new AxisGrids();
		public AxisLabelsFormat LabelsFormat { get; } = new AxisLabelsFormat();
		public Font Font { get; set; }
		public Color TextColor { get; set; }
		public double ScaleUnit { get; set; }

		public double Min
		{
			get { return min; }
			set
			{
				min = value;
				AutoScale = false;
			}
		}

		public double Max
		{
			get { return max; }
			set
			{
				max = value;
				AutoScale = false;
			}
		}

		// Positive: the step set; negative: automatic, at least its magnitude (the value read is minus the step in use).
		public double Step
		{
			get { return step > 0 ? step : -Math.Max( -step, AutoStep() ); }
			set { step = value; }
		}

		public double MinorStep
		{
			get { return minorStep > 0 ? minorStep : -Math.Max( -minorStep, Math.Abs( Step ) / 5 ); }
			set { minorStep = value; }
		}

		double AutoStep()
		{
			double lo, hi;
			GetScrollView( out lo, out hi );
			int origin, length;
			bool vertical;
			GetPixelRange( out origin, out length, out vertical );
			int ticks = Math.Max( 2, ( length > 0 ? length : 300 ) / ( vertical ? 40 : 80 ) );
			return NiceStep( ( hi - lo ) / ticks );
		}

		internal static double NiceStep( double raw )
		{
			if( raw <= 0 || double.IsNaN( raw ) || double.IsInfinity( raw ) )
				return 1;
			double mag = Math.Pow( 10, Math.Floor( Math.Log10( raw ) ) );
			double f = raw / mag;
			return ( f <= 1 ? 1 : f <= 2 ? 2 : f <= 5 ? 5 : 10 ) * mag;
		}

		// Sets the scale found in the data (AutoScale stays as it is).
		internal void SetScale( double lo, double hi )
		{
			min = lo;
			max = hi;
		}

		public void Zoom( double from, double to )
		{
			viewMin = Math.Min( from, to );
			viewMax = Math.Max( from, to );
			zoomed = viewMax > viewMin;
			Chart?.Invalidate();
		}

		public void ZoomOff()
		{
			zoomed = false;
			Chart?.Invalidate();
		}

		public void GetScrollView( out double from, out double to )
		{
			from = zoomed ? viewMin : min;
			to = zoomed ? viewMax : max;
		}

		// Moves a zoomed view by delta (kept inside Min..Max) and raises Chart.UserScroll.
		internal void Scroll( double delta )
		{
			if( !zoomed )
				return;
			delta = Math.Max( min - viewMin, Math.Min( max - viewMax, delta ) );
			viewMin += delta;
			viewMax += delta;
			Chart?.OnUserScroll( this );
		}

		public int ValueToPixel( double value )
		{
			double lo, hi;
			GetScrollView( out lo, out hi );
			int origin, length;
			bool vertical;
			GetPixelRange( out origin, out length, out vertical );
			double f = hi > lo ? ( value - lo ) / ( hi - lo ) : 0;
			if( ( Style & AxisStyles.Inverted ) != 0 )
				f = 1 - f;
			double px = vertical ? origin - f * length : origin + f * length;
			return (int)Math.Round( Math.Max( -1e6, Math.Min( 1e6, px ) ) );
		}

		public double PixelToValue( int pixel )
		{
			double lo, hi;
			GetScrollView( out lo, out hi );
			int origin, length;
			bool vertical;
			GetPixelRange( out origin, out length, out vertical );
			if( length <= 0 )
				return lo;
			double f = vertical ? ( origin - pixel ) / (double)length : ( pixel - origin ) / (double)length;
			if( ( Style & AxisStyles.Inverted ) != 0 )
				f = 1 - f;
			return lo + f * ( hi - lo );
		}

		public void AdjustScale()
		{
			Chart?.RecalculateAxis( this );
		}
	}

	public class AxisX : Axis
	{
		readonly Chart chart;

		internal AxisX( Chart chart )
		{
			this.chart = chart;
		}

		internal override Chart Chart { get { return chart; } }

		internal override void GetPixelRange( out int origin, out int length, out bool vertical )
		{
			Rectangle r = chart.PlotArea;
			origin = r.Left;
			length = r.Width;
			vertical = false;
		}
	}

	public class AxisY : Axis
	{
		internal AxisY( Pane pane )
		{
			Pane = pane;
			ForceZero = true;
			Grids.Major.Visible = true;
		}

		public Pane Pane { get; private set; }

		internal override Chart Chart { get { return Pane.Chart; } }

		internal override void GetPixelRange( out int origin, out int length, out bool vertical )
		{
			Rectangle r = Pane.BoundingRectangle;
			origin = r.Bottom;
			length = r.Height;
			vertical = true;
		}
	}
}
