// Stand-in for the chart core (DravoTec.WinForms): series and point attributes, lines, borders, custom legend items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public class PointAttributes
	{
		Color color = Color.Empty;

		public virtual Color Color
		{
			get { return color; }
			set { color = value; }
		}

		public bool ShouldSerializeColor()
		{
			return !color.IsEmpty;
		}

		public AttributesBase Clone()
		{
			AttributesBase a = new AttributesBase();
			a.color = Color;
			return a;
		}

		public void Apply( AttributesBase target )
		{
			if( !color.IsEmpty )
				target.color = color;
		}
	}

	public class PointAttributesCollection
	{
		readonly Dictionary<long, PointAttributes> items = new Dictionary<long, PointAttributes>();

		public PointAttributes this[int series, int point]
		{
			get
			{
				PointAttributes p = Find( series, point );
				if( p == null )
					items[Key( series, point )] = p = new PointAttributes();
				return p;
			}
			set
			{
				if( value == null )
					items.Remove( Key( series, point ) );
				else
					items[Key( series, point )] = value;
			}
		}

		internal PointAttributes Find( int series, int point )
		{
			PointAttributes p;
			return items.TryGetValue( Key( series, point ), out p ) ? p : null;
		}

		static long Key( int series, int point )
		{
			return ( (long)series << 32 ) | (uint)point;
		}
	}

	public class SeriesAttributes : PointAttributes, IRequiresAmbient
	{
		internal static readonly Color[] Palette = { Color.SteelBlue, Color.OrangeRed, Color.ForestGreen, Color.Goldenrod, Color.MediumPurple, Color.Teal, Color.Crimson, Color.SlateGray };

		Chart chart;
		int index;
		string text;
		Gallery gallery;
		bool gallerySet;
		AxisY axisY;
		MarkerShape markerShape = MarkerShape.Rect;
		readonly BorderAttributes border = new BorderAttributes();
		readonly LineAttributes line = new LineAttributes();

		public SeriesAttributes()
		{
			Visible = true;
			Volume = 80;
		}

		public SeriesAttributes( IAmbient ambient, int index ) : this()
		{
			this.index = index;
			OriginalPosition = index;
			SetAmbient( ambient );
		}

		public void SetAmbient( IAmbient ambient )
		{
			chart = ambient as Chart;
		}

		internal Chart Chart { get { return chart; } }
		internal bool GallerySet { get { return gallerySet; } }

		public bool Visible { get; set; }
		public int OriginalPosition { get; set; }
		public int Series { get { return index; } set { index = value; } }
		public int Volume { get; set; }
		public Image Picture { get; set; }
		public BorderAttributes Border { get { return border; } }
		public LineAttributes Line { get { return line; } }

		public override Color Color
		{
			get { return ShouldSerializeColor() ? base.Color : Palette[( index % Palette.Length + Palette.Length ) % Palette.Length]; }
			set { base.Color = value; }
		}

		public string Text
		{
			get { return text; }
			set { text = value; }
		}

		public Gallery Gallery
		{
			get { return gallerySet || chart == null ? gallery : chart.Gallery; }
			set
			{
				gallery = value;
				gallerySet = true;
			}
		}

		public AxisY AxisY
		{
			get { return axisY ?? ( chart != null ? chart.AxisY : null ); }
			set { axisY = value; }
		}

		public MarkerShape MarkerShape
		{
			get { return markerShape; }
			set { markerShape = value; }
		}

		public virtual bool ShouldSerializeText()
		{
			return text != null;
		}

		public virtual bool ShouldSerializeAxisY()
		{
			return axisY != null;
		}

		public virtual bool ShouldSerializePane()
		{
			return axisY != null;
		}

		public virtual bool ShouldSerializeMarkerShape()
		{
			return markerShape != MarkerShape.Rect;
		}

		protected void SerializeAttributes( bool saving, IPersistBase p )
		{
			bool visible = Visible;
			p.Serialize( "Visible", ref visible, true );
			Visible = visible;
			p.Serialize( "Text", ref text );
			p.Serialize( "Series", ref index, 0 );
			int position = OriginalPosition;
			p.Serialize( "OriginalPosition", ref position, 0 );
			OriginalPosition = position;
			int argb = ShouldSerializeColor() ? base.Color.ToArgb() : 0;
			p.Serialize( "Color", ref argb, 0 );
			base.Color = argb == 0 ? Color.Empty : Color.FromArgb( argb );
			p.Serialize( "GallerySet", ref gallerySet, false );
			gallery = (Gallery)p.Serialize( "Gallery", gallery, Gallery.Lines );
			markerShape = (MarkerShape)p.Serialize( "MarkerShape", markerShape, MarkerShape.Rect );
			int width = line.Width;
			p.Serialize( "LineWidth", ref width, 1 );
			line.Width = width;
			line.Style = (DashStyle)p.Serialize( "LineStyle", line.Style, DashStyle.Solid );
			p.Serialize( "Border", border, null, ObjFlags.EmbeddedSerialization );
			int volume = Volume;
			p.Serialize( "Volume", ref volume, 80 );
			Volume = volume;
		}
	}

	public class SeriesAttributesCollection : ILabelCollection, ILegendBoxItemCollection, IEnumerable
	{
		readonly List<SeriesAttributes> items = new List<SeriesAttributes>();
		readonly Chart chart;

		internal SeriesAttributesCollection( Chart chart )
		{
			this.chart = chart;
		}

		internal SeriesAttributesCollection( Chart chart, SeriesAttributesCollection source ) : this( chart )
		{
			items.AddRange( source.items );
		}

		public int Count { get { return items.Count; } }
		public SeriesAttributes this[int index] { get { return items[index]; } }

		string ILabelCollection.this[int index] { get { return items[index].Text; } }

		public int IndexOf( SeriesAttributes series )
		{
			return items.IndexOf( series );
		}

		public void Add( SeriesAttributes series )
		{
			Insert( items.Count, series );
		}

		public void Insert( int index, SeriesAttributes series )
		{
			if( series.Chart == null )
				series.SetAmbient( chart );
			items.Insert( index, series );
		}

		public void Clear()
		{
			items.Clear();
		}

		internal void EnsureCount( int count )
		{
			while( items.Count < count )
				Add( new SeriesAttributes( chart, items.Count ) );
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}

	public class LineAttributes
	{
		int width = 1;
		DashStyle style = DashStyle.Solid;

		public int Width { get { return width; } set { width = value; } }
		public DashStyle Style { get { return style; } set { style = value; } }

		public bool ShouldSerializeWidth()
		{
			return width != 1;
		}

		public bool ShouldSerializeStyle()
		{
			return style != DashStyle.Solid;
		}
	}

	public class BorderAttributes
	{
		bool visible = true;
		Color color = Color.Empty;
		BorderEffect effect = BorderEffect.None;
		int width = 1;
		DashStyle style = DashStyle.Solid;

		public bool Visible { get { return visible; } set { visible = value; } }
		public Color Color { get { return color; } set { color = value; } }
		public BorderEffect Effect { get { return effect; } set { effect = value; } }
		public int Width { get { return width; } set { width = value; } }
		public DashStyle Style { get { return style; } set { style = value; } }

		public bool ShouldSerializeVisible() { return !visible; }
		public bool ShouldSerializeColor() { return !color.IsEmpty; }
		public bool ShouldSerializeEffect() { return effect != BorderEffect.None; }
		public bool ShouldSerializeWidth() { return width != 1; }
		public bool ShouldSerializeStyle() { return style != DashStyle.Solid; }
	}

	[System.ComponentModel.TypeConverter( typeof( System.ComponentModel.ExpandableObjectConverter ) )]
	public class Line : IRequiresAmbient, IPersistable
	{
		Color color = Color.Navy;
		int width = 1;
		DashStyle style = DashStyle.Solid;
		IAmbient ambient;

		public Line()
		{
		}

		public Line( ElementColor element )
		{
		}

		// A change repaints the chart whose ambient the line was given.
		public Color Color { get { return color; } set { color = value; ( ambient as IAmbientDisplay )?.Repaint(); } }
		public int Width { get { return width; } set { width = value; ( ambient as IAmbientDisplay )?.Repaint(); } }
		public DashStyle Style { get { return style; } set { style = value; ( ambient as IAmbientDisplay )?.Repaint(); } }
		public LineCap StartCap { get { return LineCap.Flat; } }
		public LineCap EndCap { get { return LineCap.Flat; } }

		void IRequiresAmbient.SetAmbient( IAmbient ambient )
		{
			this.ambient = ambient;
		}

		void IPersistable.Serialize( bool saving, IPersistBase p )
		{
			int argb = color.ToArgb();
			p.Serialize( "Color", ref argb, Color.Navy.ToArgb() );
			color = Color.FromArgb( argb );
			p.Serialize( "Width", ref width, 1 );
			style = (DashStyle)p.Serialize( "Style", style, DashStyle.Solid );
		}
	}

	public class CustomLegendItem : ILegendItem
	{
		public CustomLegendItem()
		{
			Attributes = new PointAttributes();
			ShowLine = true;
		}

		public PointAttributes Attributes { get; set; }
		public string Text { get; set; }
		public bool ShowLine { get; set; }
		public MarkerShape MarkerShape { get; set; }
		public Image Picture { get; set; }
	}
}
