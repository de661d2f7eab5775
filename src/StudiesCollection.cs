using System;
using System.Collections;
using DravoTec.WinForms;
using DravoTec.WinForms.Financial.Internal;
using System.ComponentModel;
using IPersistable = DravoTec.WinForms.Internal.IPersistable;

namespace DravoTec.WinForms.Financial
{
	/// <summary>
	/// Represents a collection of analytical studies.
	/// </summary>
    public class StudiesCollection : BaseCollection, IPersistable
	{
		public StudiesCollection(Analytical analytical) : base(analytical)
		{}

		/// <summary>
		/// The collection writes no data of its own here.
		/// </summary>
		void IPersistable.Serialize(bool saving, DravoTec.WinForms.Internal.IPersistBase persist)
		{
		}

		/// <summary>
		/// Retrieves the Study object at the specified index.
		/// </summary>
		public Study this[int n] { get { return (Study)List[n]; } }

		/// <summary>
		/// Determines whether studies can be attached.
		/// </summary>
		protected override bool CanAttach()
		{
			// Every successful attach check resynchronises series numbering first. Add and Insert
			// depend on this ordering.
			if (base.CanAttach())
			{
				FinancialExtension.SyncSeriesNumber();
				return true;
			}
			return false;
		}

		public void Add(Study obj)
		{
			// CanAttach runs before the study is added, so the series numbering is synchronised
			// before the list grows. If attaching is not allowed, the study still joins the list
			// but stays unattached.
			bool canAttach = CanAttach();
			List.Add(obj);
            if (canAttach)
				obj.Attach(Analytical);
		}

		/// <summary>
		/// Adds the specified study.
		/// </summary>
		/// <param name="studyID">The <see cref="Study"/> to be added.</param>
		/// <returns>The added <see cref="Study"/>.</returns>
		public Study Add(AnalyticalStudy studyID)
		{
			// An ID with no case below returns null and adds nothing.
			Study study = null;
			switch (studyID) 
			{
				case AnalyticalStudy.SimpleMovingAverage:
					study = new SimpleMovingAverage();
					break;
				case AnalyticalStudy.SimpleMovingAverage10:
					study = new SimpleMovingAverage10();
					break;
				case AnalyticalStudy.SimpleMovingAverage50:
					study = new SimpleMovingAverage50();
					break;
				case AnalyticalStudy.SimpleMovingAverage200:
					study = new SimpleMovingAverage200();
					break;
				case AnalyticalStudy.ExponentialMovingAverage:
					study = new ExponentialMovingAverage();
					break;
				case AnalyticalStudy.TriangularMovingAverage:
					study = new TriangularMovingAverage();
					break;
				case AnalyticalStudy.WeightedMovingAverage:
					study = new WeightedMovingAverage();
					break;
				case AnalyticalStudy.BollingerBands:
					study = new BollingerBands();
					break;
				case AnalyticalStudy.Envelopes:
					study = new Envelopes();
					break;
				case AnalyticalStudy.MedianPrice:
					study = new MedianPrice();
					break;
				case AnalyticalStudy.TypicalPrice:
					study = new TypicalPrice();
					break;
				case AnalyticalStudy.WeightedClose:
					study = new WeightedClose();
					break;
				case AnalyticalStudy.Volume:
					study = new Volume();
					break;
				case AnalyticalStudy.Momentum:
					study = new Momentum();
					break;
				case AnalyticalStudy.RateOfChange:
					study = new RateOfChange();
					break;
				case AnalyticalStudy.PercentualRateOfChange:
					study = new PercentualRateOfChange();
					break;
				case AnalyticalStudy.Performance:
					study = new Performance();
					break;
				case AnalyticalStudy.DetrendedPriceOscillator:
					study = new DetrendedPriceOscillator();
					break;
				case AnalyticalStudy.MACD:
					study = new MACD();
					break;
				case AnalyticalStudy.VolumeOscillator:
					study = new VolumeOscillator();
					break;
				case AnalyticalStudy.MoneyFlowIndex:
					study = new MoneyFlowIndex();
					break;
				case AnalyticalStudy.AverageTrueRange:
					study = new AverageTrueRange();
					break;
				case AnalyticalStudy.VerticalHorizontalFilter:
					study = new VerticalHorizontalFilter();
					break;
				case AnalyticalStudy.RelativeStrengthIndex:
					study = new RelativeStrengthIndex();
					break;
				case AnalyticalStudy.VolatilityChaikins:
					study = new VolatilityChaikins();
					break;
				case AnalyticalStudy.AccumulationDistribution:
					study = new AccumulationDistribution();
					break;
				case AnalyticalStudy.TRIX:
					study = new TRIX();
					break;
				case AnalyticalStudy.ChaikinOscillator:
					study = new ChaikinOscillator();
					break;
				case AnalyticalStudy.PriceAndVolumeTrend:
					study = new PriceAndVolumeTrend();
					break;
				case AnalyticalStudy.OnBalanceVolume:
					study = new OnBalanceVolume();
					break;
				case AnalyticalStudy.NegativeVolumeIndex:
					study = new NegativeVolumeIndex();
					break;
				case AnalyticalStudy.PositiveVolumeIndex:
					study = new PositiveVolumeIndex();
					break;
				case AnalyticalStudy.EaseOfMovement:
					study = new EaseOfMovement();
					break;
				case AnalyticalStudy.MassIndex:
					study = new MassIndex();
					break;
				case AnalyticalStudy.WilliamsR:
					study = new WilliamsR();
					break;
				case AnalyticalStudy.CommodityChannelIndex:
					study = new CommodityChannelIndex();
					break;
				case AnalyticalStudy.Stochastics:
					study = new Stochastics();
					break;
				case AnalyticalStudy.StandardDeviation:
					study = new StandardDeviation();
					break;
			}
			if (study != null)
			{
				Add(study);
			}
			return study;
		}

		/// <summary>
		/// Inserts a new study at the specified index position.
		/// </summary>
		/// <param name="index">The position at which to insert the study.</param>
		/// <param name="obj">The <see cref="Study"/> to be inserted.</param>
		public void Insert(int index, Study obj)
		{
			// Same order as Add: check and synchronise first, insert, then attach.
			bool canAttach = CanAttach();
			List.Insert(index, obj);
			if (canAttach)
				obj.Attach(Analytical);
		}

		/// <summary>
		/// Removes the specified study.
		/// </summary>
		/// <param name="obj">The <see cref="Study"/> to be removed.</param>
		public void Remove(Study obj)
		{
			List.Remove(obj);
		}

		/// <summary>
		/// Determines whether the specified study is contained in the collection.
		/// </summary>
		/// <param name="obj">The <see cref="Study"/> to locate in the collection.</param>
		public bool Contains(Study obj)
		{
			return List.Contains(obj);
		}


		/// <summary>
		/// Copies the entire collection to a compatible, one-dimensional array, starting at the specified index of the target array.
		/// </summary>
		/// <param name="array">The one-dimensional <see cref="Array"/> that is the destination of the elements copied from <see cref="CollectionBase"/>.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		public void CopyTo(Study[] array, int index)
		{
			List.CopyTo(array, index);
		}

		/// <summary>
		/// Returns the index of the specified study in the collection.
		/// </summary>
		/// <param name="obj">The <see cref="Study"/> to look for in the collection.</param>
		public int IndexOf(Study obj)
		{
			return List.IndexOf(obj);
		}

		/// <summary>
		/// Finds the specified study in the collection.
		/// </summary>
		public Study FindStudy(AnalyticalStudy analyticalStudy)
		{
			// Returns the first study whose attribute matches, or null if none matches.
			foreach (Study study in this)
			{
				if (StudiesList.GetStudyAttribute(study).StudyType == analyticalStudy)
				{
					return study;
				}
			}
			return null;
		}

		internal bool IsStudyVisible(AnalyticalStudy analyticalStudy, ref int index)
		{
			// index ends at the position of the first match, or -1 when none is found. In that
			// case the result is false.
			index = 0;
			foreach (Study study in this)
			{
				if (StudiesList.GetStudyAttribute(study).StudyType == analyticalStudy) 
				{
					return study.Visible;
				}
				index ++;
			}
			index = -1;
			return false;
		}

		internal bool IsTypeVisible(Type studyType, ref int index)
		{
			// Matches the exact runtime type only. Subclasses of studyType do not count.
			index = 0;
			foreach (Study study in this)
			{
				if (study.GetType() == studyType) 
				{
					return study.Visible;
				}
				index ++;
			}
			index = -1;
			return false;
		}

		/// <summary>
		/// Counts bound series of static studies only. With excludeVolume set, Volume studies are
		/// left out.
		/// </summary>
		internal int SumStaticStudies(bool excludeVolume)
		{
			int count = 0;
			foreach (Study study in List)
			{
				if (!(study is StaticStudy))
				{
					continue;
				}
				else if (excludeVolume && (study is Volume))
				{
					continue;
				}
				count += ((StaticStudy)study).CountBoundSeries();
			}
			return count;		
		}

		/// <summary>
		/// Performs additional custom processes after removing a <see cref="Study"/> (or derivative) from the collection. 
		/// </summary>
		protected override void OnRemoveComplete(int index, object value)
		{
			// After a removal, each remaining visible non-price study assigns PaneIndex to itself,
			// which runs that setter again. Hidden studies are skipped.
			foreach (Study study in this)
			{
				if (!study.Visible)
				{
					continue;
				}
				if (study is NonPricesStudy)
				{
					((NonPricesStudy)study).PaneIndex = ((NonPricesStudy)study).PaneIndex;
				}
			}
		}

		/// <summary>
		/// Performs additional custom processes when removing a <see cref="Study"/> (or derivative) from the collection.
		/// </summary>
		protected override void OnRemove(int index, object value)
		{
			((Study)value).Hide();
			// The study is hidden before the base removal runs, so its series leave the chart
			// while it is still in the list.
			base.OnRemove(index, value);
		}

		/// <summary>
		/// Performs additional custom processes after clearing the contents of the <see cref="Study"/>'s collection.
		/// </summary>
		protected override void OnClear()
		{
			// All studies are hidden before the list is emptied.
			foreach (Study study in List)
				study.Hide();
			base.OnClear ();
		}

		/// <summary>
		/// Adds an array of Study objects to the end of the StudiesCollection collection.
		/// </summary>
		/// <param name="items">An array of Study objects.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddRange(Study[] items)
		{
			// Each item goes through Add, so every study gets the same attach check as a single
			// add.
			foreach(Study study in items)
				Add (study);
		}
	}
}
