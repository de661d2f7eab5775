// Stand-in for the chart core (DravoTec.WinForms): ambient, validation, design and extension plumbing.
using System;
using System.Collections;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public interface IAmbient
	{
		PointAttributes GlobalAttributes { get; }
		ScaleInfo ScaleInfo { get; }
		void ReloadLegendBox();
	}

	public interface IAmbientDisplay
	{
		void Repaint();
	}

	public interface IRequiresAmbient
	{
		void SetAmbient( IAmbient ambient );
	}

	public interface ILinkedExtension
	{
		Chart Chart { get; set; }
	}

	public interface IDataX
	{
		void DataChanged();
	}

	public interface IGalleryDesign
	{
		int DesiredPoints { get; }
		int DesiredSeries { get; }
		string GetLabel( int index );
		void GetRandomData( double[] rgdata, Random random, int currentIndex, int seriesCount, int pointCount, int index );
		void SetRange( double min, double max );
	}

	public struct ChartRect
	{
		public int left, top, right, bottom;
	}

	public class ScaleInfo
	{
		public ScaleFlags m_flags;
		public ChartRect m_rcChart;
	}

	public class ValidationColumnInfo
	{
		public int Numerics;
	}

	public class ValidationInfo
	{
		public ValidationInfo( ValidationColumnInfo columns, RandomDataStyles styles, bool random, long hint )
		{
			Columns = columns ?? new ValidationColumnInfo();
			Hint = hint;
			IsStillValid = true;
		}

		public bool IsStillValid { get; set; }
		public bool TryCrosstab { get; set; }
		public string SeriesConfigPath { get; set; }
		public string ErrorText { get; set; }
		public ValidationColumnInfo Columns { get; private set; }
		public long Hint { get; private set; }
	}
}

namespace DravoTec.WinForms
{
	public class ExtensionCollection : IEnumerable
	{
		readonly ArrayList items = new ArrayList();
		readonly Chart chart;

		internal ExtensionCollection( Chart chart )
		{
			this.chart = chart;
		}

		public void Add( object extension )
		{
			if( extension != null && !items.Contains( extension ) )
			{
				items.Add( extension );
				chart.Invalidate();
			}
		}

		public void Remove( object extension )
		{
			items.Remove( extension );
			chart.Invalidate();
		}

		public object Find( Type type )
		{
			foreach( object o in items )
				if( type.IsInstanceOfType( o ) )
					return o;
			return null;
		}

		public IEnumerator GetEnumerator()
		{
			return ( (ArrayList)items.Clone() ).GetEnumerator();
		}
	}
}
