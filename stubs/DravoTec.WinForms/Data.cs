// Stand-in for the chart core (DravoTec.WinForms): chart data (series x points of Y and X, 1e108 = no value), compaction.
using System;
using System.Collections.Generic;

namespace DravoTec.WinForms.Internal
{
	public delegate double CompactFormulaHandler( IDataArray array, int series, int from, int to );

	public interface IDataArray
	{
		double this[int series, int point] { get; set; }
		double this[int point] { get; }
		bool HasData { get; }
		bool Shared { get; }
		CompactFormulaHandler CompactFormula { get; set; }
	}

	public interface IDataArrayEx : IDataArray
	{
		IDataEx Data { get; set; }
		void Clear();
	}

	public interface ILabelCollection
	{
		int Count { get; }
		string this[int index] { get; }
	}

	public interface IData
	{
		IDataArray X { get; }
		IDataArray Y { get; }
		int Points { get; set; }
		int Series { get; set; }
		SeriesAttributesCollection GetSeriesAttributes();
	}

	public interface IDataEx : IData
	{
		void Clear();
		void CommitChanges();
		double CompactedBy { get; }
		bool Compacted { get; }
		IDataEx CompactedData { get; }
	}

	public interface IDualData
	{
		IDataEx RawData { get; }
		IDataEx Data { get; }
		bool DualData { get; set; }
		void RecalculateScaleIfNeeded();
	}

	public static class CompactFormulas
	{
		public static double Min( IDataArray array, int series, int from, int to )
		{
			double r = 1e108;
			for( int p = from; p <= to; p++ )
			{
				double v = array[series, p];
				if( v != 1e108 && ( r == 1e108 || v < r ) )
					r = v;
			}
			return r;
		}

		public static double Max( IDataArray array, int series, int from, int to )
		{
			double r = 1e108;
			for( int p = from; p <= to; p++ )
			{
				double v = array[series, p];
				if( v != 1e108 && ( r == 1e108 || v > r ) )
					r = v;
			}
			return r;
		}

		public static double First( IDataArray array, int series, int from, int to )
		{
			for( int p = from; p <= to; p++ )
				if( array[series, p] != 1e108 )
					return array[series, p];
			return 1e108;
		}

		public static double Last( IDataArray array, int series, int from, int to )
		{
			for( int p = to; p >= from; p-- )
				if( array[series, p] != 1e108 )
					return array[series, p];
			return 1e108;
		}
	}

	public class DataArray : IDataArrayEx
	{
		double[,] values = new double[0, 0];
		bool shared, hasData;

		public DataArray()
		{
		}

		internal DataArray( IDataEx data, bool shared )
		{
			Data = data;
			this.shared = shared;
		}

		public IDataEx Data { get; set; }
		public CompactFormulaHandler CompactFormula { get; set; }
		public bool Shared { get { return shared; } }
		public bool HasData { get { return hasData; } }
		internal int SeriesCount { get { return values.GetLength( 0 ); } }
		internal int PointCount { get { return values.GetLength( 1 ); } }

		public void SetSize( int series, int points, bool keep )
		{
			if( shared )
				series = 1;
			series = Math.Max( series, 0 );
			points = Math.Max( points, 0 );
			if( series == SeriesCount && points == PointCount )
				return;
			double[,] old = values;
			values = new double[series, points];
			for( int s = 0; s < series; s++ )
				for( int p = 0; p < points; p++ )
					values[s, p] = keep && s < old.GetLength( 0 ) && p < old.GetLength( 1 ) ? old[s, p] : 1e108;
			if( !keep )
				hasData = false;
		}

		public void Clear()
		{
			for( int s = 0; s < SeriesCount; s++ )
				for( int p = 0; p < PointCount; p++ )
					values[s, p] = 1e108;
			hasData = false;
		}

		public double this[int series, int point]
		{
			get
			{
				if( shared )
					series = 0;
				return series >= 0 && series < SeriesCount && point >= 0 && point < PointCount ? values[series, point] : 1e108;
			}
			set
			{
				if( shared )
					series = 0;
				if( series < 0 || series >= SeriesCount || point < 0 || point >= PointCount )
					return;
				values[series, point] = value;
				if( value != 1e108 )
					hasData = true;
			}
		}

		public double this[int point] { get { return this[0, point]; } }
	}

	public class CompactedDataArray : DataArray
	{
		public CompactedDataArray( IDataEx data, bool shared ) : base( data, shared )
		{
		}
	}

	// The data of a chart: the user's (raw) data, the displayed copy under dual data, and the compacted result.
	public class ChartValues : IDataEx
	{
		readonly Chart chart;
		readonly DataArray y, x;
		readonly SeriesAttributesCollection attributes;
		int series, points;
		ChartValues compacted;
		double compactedBy, groupedBy;

		internal ChartValues( Chart chart, SeriesAttributesCollection attributes )
		{
			this.chart = chart;
			this.attributes = attributes;
			y = new DataArray( this, false );
			x = new DataArray( this, true );
		}

		public IDataArray Y { get { return y; } }
		public IDataArray X { get { return x; } }
		internal bool IsRaw { get { return this == chart.RawValues; } }

		public int Series
		{
			get { return series; }
			set
			{
				series = Math.Max( value, 0 );
				y.SetSize( series, points, true );
				attributes.EnsureCount( series );
			}
		}

		public int Points
		{
			get { return points; }
			set
			{
				points = Math.Max( value, 0 );
				y.SetSize( series, points, true );
				x.SetSize( 1, points, true );
			}
		}

		public SeriesAttributesCollection GetSeriesAttributes()
		{
			return attributes;
		}

		public void Clear()
		{
			series = points = 0;
			y.SetSize( 0, 0, false );
			x.SetSize( 1, 0, false );
			if( compacted != null )
				compacted.Clear();
		}

		public void CommitChanges()
		{
			if( compacted != null )
				Regroup();
			chart.OnDataCommitted( this, IsRaw );
		}

		public bool Compacted { get { return compacted != null; } }
		// On the user's data: the step in force; on the compacted copy: the step it was made with.
		public double CompactedBy { get { return compacted != null ? compactedBy : groupedBy; } }
		public IDataEx CompactedData { get { return compacted; } }

		// Groups the points by X into steps of `step` days (calendar months for steps of about a month or more);
		// every group gives one point, each series through the Y array's CompactFormula (default: the last value).
		public void Compact( double step )
		{
			if( step <= 0 )
			{
				UndoCompact();
				return;
			}
			compactedBy = step;
			if( compacted == null )
				compacted = new ChartValues( chart, attributes );
			Regroup();
			chart.OnDataCommitted( this, IsRaw );
		}

		void Regroup()
		{
			double step = compactedBy;
			List<int> starts = new List<int>();
			long lastKey = long.MinValue;
			for( int p = 0; p < points; p++ )
			{
				long key = x.HasData ? GroupKey( x[0, p], step ) : (long)Math.Floor( p / step );
				if( p == 0 || key != lastKey )
					starts.Add( p );
				lastKey = key;
			}
			CompactFormulaHandler formula = y.CompactFormula ?? CompactFormulas.Last;
			compacted.Clear();
			compacted.groupedBy = step;
			compacted.Series = series;
			compacted.Points = starts.Count;
			for( int g = 0; g < starts.Count; g++ )
			{
				int from = starts[g], to = g + 1 < starts.Count ? starts[g + 1] - 1 : points - 1;
				for( int s = 0; s < series; s++ )
					compacted.y[s, g] = formula( y, s, from, to );
				if( x.HasData )
					compacted.x[0, g] = x[0, from];
			}
		}

		public void UndoCompact()
		{
			if( compacted == null )
				return;
			compacted = null;
			compactedBy = 0;
			chart.OnDataCommitted( this, IsRaw );
		}

		static long GroupKey( double value, double step )
		{
			if( step >= 28 )
			{
				DateTime d = DateTime.FromOADate( value );
				int months = Math.Max( 1, (int)Math.Round( step / 30 ) );
				return ( d.Year * 12 + d.Month - 1 ) / months;
			}
			if( step == 7 )
				return (long)Math.Floor( ( value - 2 ) / 7 );	// weeks from Monday (OA day 2 = Monday 1900-01-01)
			return (long)Math.Floor( value / step + 1e-9 );
		}

		internal void CopyFrom( ChartValues source )
		{
			Clear();
			Series = source.series;
			Points = source.points;
			for( int p = 0; p < points; p++ )
			{
				for( int s = 0; s < series; s++ )
					y[s, p] = source.y[s, p];
				if( source.x.HasData )
					x[0, p] = source.x[0, p];
			}
		}
	}
}
