// Stand-in for the chart core (DravoTec.WinForms): panes, stacked in the plot area by Proportion.
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public class PaneTitle
	{
		public string Text { get; set; }
		public Font Font { get; set; } = Control.DefaultFont;
	}

	public class Pane : IPersistable
	{
		public Pane()
		{
			AxisY = new AxisY( this );
			Visible = true;
			Proportion = 1;
			Separation = 18;
		}

		internal Chart Chart { get; set; }

		public AxisY AxisY { get; private set; }
		public PaneTitle Title { get; } = new PaneTitle();
		public bool Visible { get; set; }
		public double Proportion { get; set; }
		// Space kept above the pane (its title sits there).
		public int Separation { get; set; }
		public Rectangle BoundingRectangle { get; internal set; }

		void IPersistable.Serialize( bool saving, IPersistBase p )
		{
			bool visible = Visible;
			p.Serialize( "Visible", ref visible, true );
			Visible = visible;
			double proportion = Proportion;
			p.Serialize( "Proportion", ref proportion, 1 );
			Proportion = proportion;
			string text = Title.Text;
			p.Serialize( "Title", ref text );
			Title.Text = text;
		}
	}

	public class PaneCollection : IEnumerable
	{
		readonly List<Pane> items = new List<Pane>();
		readonly Chart chart;

		internal PaneCollection( Chart chart )
		{
			this.chart = chart;
		}

		public int Count { get { return items.Count; } }
		public Pane this[int index] { get { return items[index]; } }

		public int IndexOf( Pane pane )
		{
			return items.IndexOf( pane );
		}

		public void Add( Pane pane )
		{
			pane.Chart = chart;
			items.Add( pane );
			chart.UpdateLayout();
		}

		public void Remove( Pane pane )
		{
			int i = items.IndexOf( pane );
			if( i > 0 )
				RemoveAt( i );
		}

		// The main pane (index 0) stays.
		public void RemoveAt( int index )
		{
			if( index <= 0 )
				return;
			items.RemoveAt( index );
			chart.UpdateLayout();
		}

		public Pane HitTest( int x, int y )
		{
			foreach( Pane p in items )
				if( p.Visible && p.BoundingRectangle.Contains( x, y ) )
					return p;
			return null;
		}

		// Stacks the visible panes in the plot area by Proportion, each below a gap of its Separation.
		internal void Arrange( Rectangle plot )
		{
			double total = 0;
			int gaps = 0;
			foreach( Pane p in items )
				if( p.Visible )
				{
					total += System.Math.Max( p.Proportion, 0 );
					gaps += System.Math.Max( p.Separation, 0 );
				}
			double free = System.Math.Max( plot.Height - gaps, 0 );
			double y = plot.Top;
			foreach( Pane p in items )
			{
				if( !p.Visible )
				{
					p.BoundingRectangle = Rectangle.Empty;
					continue;
				}
				y += System.Math.Max( p.Separation, 0 );
				double h = total > 0 ? free * System.Math.Max( p.Proportion, 0 ) / total : 0;
				p.BoundingRectangle = new Rectangle( plot.Left, (int)y, plot.Width, (int)System.Math.Round( y + h ) - (int)y );
				y += h;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}
}
