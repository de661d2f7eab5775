using System;
using DravoTec.WinForms.Financial.Internal;
using DravoTec;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Financial;
using IPersistable = DravoTec.WinForms.Internal.IPersistable;

namespace DravoTec.WinForms.Financial
{
	/// <summary>
	/// Represents the series data and attributes of an analytical study.
	/// </summary>
	public class StudySeries : IPersistable
	{
		Analytical _Analytical;
		SeriesAttributes _Attributes;
		IValueSeries _Data;

		/// <summary>
		/// Creates a new instance of the StudySeries class without data.
		/// </summary>
		public StudySeries()
		{
			_Data = null;
			_Attributes = new SeriesAttributes();
			Initialize();
		}

		internal StudySeries(Chart chart, int index)
		{
			_Data = null;
			_Attributes = (chart != null) ? new SeriesAttributes(chart, index) : new SeriesAttributes();
			Initialize();
		}

		internal void Initialize()
		{
			// Every new study series starts hidden.
			_Attributes.Visible = false;
		}

		internal IValueSeries Data
		{
			get
			{
				return _Data;
			}
			set
			{
				_Data = value;
			}
		}

		internal bool IsActive
		{
			// False until Attach links this series to an Analytical.
			get {return _Analytical != null && _Analytical.IsActive;	}
		}

		internal void Attach(Analytical analytical, int index)
		{
			_Analytical = analytical;
			_Attributes.FinancialGallery = analytical;
			_Attributes.SeriesIndex = index;
		}

		void IPersistable.Serialize(bool saving, DravoTec.WinForms.Internal.IPersistBase persist)
		{
			// Used for both saving and loading; assigning the results back is what makes loaded
			// values take effect.
			_Attributes = (SeriesAttributes)persist.Serialize("SeriesAttributes", _Attributes);
			_Data = (IValueSeries)persist.Serialize("Data", _Data);
		}

		/// <summary>
		/// Gets or sets series attributes of this study series.
		/// </summary>
		public SeriesAttributes Attributes
		{
			get
			{
				if (_Attributes == null) 
					_Attributes = new SeriesAttributes();
				return _Attributes; 
			}
			set 
			{
				_Attributes = value; 
				// Only FinancialGallery is reapplied to replacement attributes; SeriesIndex and
				// Visible come from the new object.
				if (_Analytical != null) 
					_Attributes.FinancialGallery = _Analytical; 
			}
		}

		/// <summary>
		/// Gets the y-value of the study series data at the specified index.
		/// </summary>
		/// <param name="index">The index of the y-value to return.</param>
		/// <returns>Returns the y-value at the specified index.</returns>
		public double GetValue(int index)
		{
			// Data must be assigned first; it is null after construction.
			return _Data.GetValue(index);
		}
	}

	/// <summary>
	/// Represents a collection of study series.
	/// </summary>
	public class StudySeriesCollection : System.MarshalByRefObject, System.Collections.ICollection, DravoTec.WinForms.Internal.IPersistable, System.Collections.IEnumerator 
	{
		StudySeries[] _Series;
		/// <summary>
		/// The collection is its own enumerator, so every enumeration and both CopyTo methods share
		/// _current; GetEnumerator resets it.
		/// </summary>
		int _current;

		/// <summary>
		/// Creates a new instance of the StudySeriesCollection without data.
		/// </summary>
		public StudySeriesCollection()
		{
			_Series = new StudySeries[1];
			_Series[0] = new StudySeries();
			_current = -1;
		}

		internal StudySeriesCollection(StudySeries studySeries)
		{
			_Series = new StudySeries[1];
			_Series[0] = studySeries;
			_current = -1;
		}

		internal StudySeriesCollection(StudySeries[] studySeries)
		{
			// Shallow copy: later changes to the caller's array do not reach the collection, but
			// the series objects are shared.
			_Series = (StudySeries[])studySeries.Clone();
			_current = -1;
		}

		void DravoTec.WinForms.Internal.IPersistable.Serialize(bool saving, DravoTec.WinForms.Internal.IPersistBase persist)
		{
			_Series = (StudySeries[])persist.Serialize( "StudySeries", _Series);
		}

		internal void SetVisible(bool visible)
		{
			foreach (StudySeries series in _Series)
			{
				series.Attributes.Visible = visible;
			}
		}

		internal void SetAxisY(AxisY axisY)
		{
			foreach (StudySeries series in _Series)
			{
				if (series.Attributes.AxisY != axisY)
					series.Attributes.AxisY = axisY;
			}
		}

		internal void SetSeries(int index, StudySeries series)
		{
			_Series[index] = series;
		}

#region ICollection module
		void System.Collections.ICollection.CopyTo(System.Array array, int index)
		{
			// index selects the first source element, while the array is always filled from
			// position 0, with attributes rather than series. With three series and index 1,
			// elements 1 and 2 land in array[0] and array[1].
			_current = index;
			for (int i = 0; i < _Series.Length - index; i++)
			{
				array.SetValue(Current, i);
				this.MoveNext();
			}
			// Leaves the shared enumerator before the first element, which ends any enumeration in
			// progress.
			Reset();
		}
#endregion ICollection module

		#region ICollection members

		/// <summary>
		/// Copies the StudySeriesCollection to the specified array.
		/// </summary>
		/// <param name="items">The array of series attributes you wish to copy the StudySeriesCollection to.</param>
		/// <param name="index">The position in the StudySeriesCollection to begin the copy.</param>
		public void CopyTo(SeriesAttributes[] items, int index)
		{
			_current = index;
			for (int i = 0; i < _Series.Length - index; i++)
			{
				items[i] = (SeriesAttributes)Current;
				this.MoveNext();
			}
			Reset();
		}

		object System.Collections.ICollection.SyncRoot
		{
			get
			{
				return _Series.SyncRoot;
			}
		}

		bool System.Collections.ICollection.IsSynchronized
		{
			get
			{
				return _Series.IsSynchronized;
			}
		}

		int System.Collections.ICollection.Count
		{
			get
			{
				return _Series.Length;
			}
		}
		#endregion

		#region GetEnumerator members
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			Reset();
			return this;
		}
		#endregion

		#region IEnumerator members

		/// <summary>
		/// Sets the enumerator to its initial position, which is prior to the first element in the StudySeriesCollection.
		/// </summary>
		public void Reset()
		{
			_current = -1;
		}

		/// <summary>
		/// Gets the current element in the StudySeriesCollection.
		/// </summary>
		public Object Current
		{
			get
			{
				// After construction or Reset, MoveNext must be called before Current can be read.
				if (_current < 0 || _current >= _Series.Length) 
					throw new Exception("out of range");
				return _Series[_current].Attributes;
			}
		}

		/// <summary>
		/// Advances the enumerator to the next element in the StudySeriesCollection.
		/// </summary>
		public bool MoveNext()
		{
			if (_current < _Series.Length - 1)
			{
				_current++;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Gets the series attributes at the specified index.
		/// </summary>
		public SeriesAttributes this[int n] { get { return this.GetSeries(n).Attributes; } }
		#endregion

		internal StudySeries GetSeries(int index)
		{
			if (index < 0 || index >= _Series.Length) 
				throw new Exception("out of range");
			return _Series[index];
		}

		internal StudySeries[] GetAllSeries()
		{
			// This is the internal array, not a copy; writes to it change the collection.
			return _Series;
		}
	}
}
