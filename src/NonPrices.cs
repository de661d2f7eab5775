using System;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Financial.Internal;

namespace DravoTec.WinForms.Financial
{
	/// <summary>
	/// Base class for studies that require their own dedicated <see cref="Pane"/>.
	/// <para>
	/// Unlike price studies, non-price studies are capable of establishing their own
	/// <see cref="Pane"/> and compute their new values according to the data of the series involved in the
	/// calculation with a user-defined set of parameters. Such a standalone entity provides a homogeneous
	/// interface for plotting and analyzing the indicator data.
	/// </para>
	/// </summary>
	/// <remarks>
	/// <para>You can easily develop new studies as well. Here is the list of essential steps:</para>
	/// <list type="bullet">
	/// <item>Obtain the desired source data to calculate the indicator values;</item>
	/// <item>Develop the new algorithm;</item>
	/// <item>Create appropriate <see cref="StudySeries"/> objects to host the calculated values;</item>
	/// <item>Attach each dynamic series to its study by adding it to the collection returned by the study's
	/// main method.</item>
	/// </list>
	/// </remarks>
	
	public abstract class NonPricesStudy: PricesStudy
	{
		/// <summary>
		/// Proportion given to a pane that this study creates for itself; it is set only when the
		/// pane is new, not when an existing pane is reused.
		/// </summary>
		private const double NonPriceStudyArea = 10.0;

		private Pane pane;
		private int paneIndex;

		/// <summary>
		/// Index of the Pane to which this study is moved. 
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public int PaneIndex
		{
			get
			{
				// Reports the pane's live position in the chart, not the stored paneIndex. A
				// detached study or owner reports 0, so a value written through the setter is not
				// read back here.
				if (IsAttached && owner.IsAttached)
				{
					return owner.ParentChart.Chart.Panes.IndexOf(Pane);
				}
				else
				{
					return 0;
				}
			}
			set
			{
				// Only stored. A nonzero value makes the next Pane access reuse the chart pane at
				// that index instead of creating one.
				paneIndex = value; 
			}
		}

		internal override void SerializeCore(bool saving, IPersistBase persist)
		{
			base.SerializeCore(saving, persist);
			// The pane reference and its index are persisted separately. After loading, a null
			// pane with a nonzero index reattaches to an existing chart pane.
			pane = (Pane)persist.Serialize("Pane", pane, null, ObjFlags.NoDefAccess);
			persist.Serialize("PaneIndex", ref paneIndex, 0);
		}

		/// <summary>
		/// An instanceof <see cref="Pane"/> to which this study is connected.
		/// </summary>
		/// <remarks>
		/// You can use this property to change <see cref="Pane"/> appearance, if needed. (For example, you can
		/// change your <see cref="Pane"/> position in the <see cref="Chart"/> or widen one to provide better
		/// visualization of the indicator. By default, this property is located in this way: indicator is plotted
		/// in a new <see cref="Pane"/> below <see cref="Chart.MainPane"/> (which holds the main data i.e. price
		/// set). Also, its height equals 10% of the <see cref="Chart"/> area height. After the
		/// <see cref="Chart"/> layout operation takes place the standalone <see cref="Pane"/> proportion might
		/// change but it will remain in the same location.)
		/// </remarks>
		protected Pane Pane
		{
			// Lazily resolves the pane, so the owner must already be attached to a chart. A
			// paneIndex of 0 means "create a dedicated pane"; any other value picks an existing
			// pane by index.
			get
			{
				if (pane == null)
				{
					if (paneIndex == 0)
					{
						// The new pane starts hidden and titled with the study name; ShowPane is
						// what makes it visible.
						pane = new Pane();
						pane.Visible = false;
						pane.Proportion = NonPriceStudyArea;
						pane.Title.Text = Name;
						owner.ParentChart.Chart.Panes.Add(pane);
					}
					else
					{
						pane = owner.ParentChart.Chart.Panes[paneIndex];
					}
				}
				return pane;
			}
		}

		/// <summary>
		/// Updates the study series and the layout of its pane after a visibility change.
		/// </summary>
		/// <param name="visible">Visibility value.</param>
		internal override void UpdateSeriesVisibility(bool visible)
		{
			// Detached studies have no owner chart to lay out. Showing rescales the study axis,
			// while hiding hands the pane back to the owner.
			if (!IsAttached) return;
			base.UpdateSeriesVisibility(visible);
			if (visible)
				RecalcScale();
			else
				ApplyPaneLayout();
		}

		internal override void Hide()
		{
			Visible = false;
			// The main pane is shared with the price data and is never removed. Clearing both
			// fields makes the next Pane access build a fresh pane.
			if (pane != null && pane != owner.ParentChart.Chart.MainPane)
			{
				owner.ParentChart.Chart.Panes.Remove(pane);
				pane = null;
				paneIndex = 0;
			}
		}

		internal virtual void RecalcScale()
		{
			// ShowPane may move the pane, so the index it returns replaces the stored one.
			paneIndex = owner.ShowPane(Pane, paneIndex);
			AxisY.AdjustScale();
		}

		internal virtual void ApplyPaneLayout()
		{
			// Reading Pane here creates the pane if it does not exist yet. Resetting the index
			// while invisible makes the next show create a dedicated pane again.
			owner.HidePane(Pane);
			if (!Visible)
			{
				paneIndex = 0;
			}
		}

		/// <summary>
		/// Gets an instance of <see cref="AxisY"/> where analytical data are plotted.
		/// </summary>
		/// <remarks>
		/// By default, a standalone <see cref="Pane"/> will hold the indicator.
		/// If you set a new pane, set it up accordingly.
		/// </remarks>
		/// <returns><see cref="AxisY"/>.</returns>
		protected override AxisY GetStudyAxis()
		{
			// Reading Pane here can create and add the study's pane as a side effect.
			AxisY axis = Pane.AxisY;
			CustomizeStudyYAxis(axis);
			return axis;
		}

		/// <summary>
		/// Overridden in derived classes to update appearance defaults.
		/// </summary>
		/// <param name="axis">The axis to customize.</param>
		protected virtual void CustomizeStudyYAxis(AxisY axis)
		{
			// Indicator values need not include zero, so the axis scales to the data range only.
			axis.Position = AxisPosition.Near;
			axis.AutoScale = true;
			axis.ForceZero = false;
		}

		/// <summary>
		/// This property tells whether a study plots its data as a part of the main data set
		/// (for example replacing or augmenting bar price values by its own values),
		/// or it plots them in a separate pane under the chart.
		/// </summary>
		/// <value>False.</value>
		public override bool IsPriceStudy
		{
			get
			{
				return false;
			}
		}
	}

	/// <summary>
	/// Provides interface for <see cref="StaticStudy"/> studies defined by the user.
	/// </summary>
	
	public abstract class DualTypeStudy: NonPricesStudy
	{
		private bool isPriceStudy;

		/// <summary>
		/// Creates a new instance of <see cref="DualTypeStudy"/>.
		/// </summary>
		public DualTypeStudy()
		{}

		/// <summary>
		/// Only this constructor can mark the study as a price study; the public one always leaves
		/// it analytical.
		/// </summary>
		internal DualTypeStudy(bool pricestudy)
		{
			isPriceStudy = pricestudy;
		}

		
		/// <summary>
		/// Specifies whether <see cref="Study"/> is a Price or Analytical one.
		/// </summary>
		/// <value>
		/// <para>By default, Analytical ones plot indicator values in the standalone <see cref="Pane"/>. Studies
		/// of array dimension other than one, are always analytical.</para>
		/// </value>
		
		public override bool IsPriceStudy
		{
			get
			{
				return isPriceStudy;
			}
		}

		/// <summary>
		/// Hidden.
		/// </summary>
		internal override void RecalcScale()
		{
			// A price study plots on the owner's price axis and has no own pane to show or hide.
			if (IsPriceStudy) return;
			base.RecalcScale();
		}

		internal override void ApplyPaneLayout()
		{
			if (IsPriceStudy) return;
			base.ApplyPaneLayout();
		}

		/// <summary>
		/// Defines an instance of <see cref="AxisY"/> where study data are plotted.
		/// </summary>
		/// <returns><see cref="AxisY"/>.</returns>
		protected override AxisY GetStudyAxis()
		{
			// Price studies share the owner's price axis; analytical ones get the axis of their
			// own pane, which creates that pane.
			return isPriceStudy ? owner.PriceAxis : base.GetStudyAxis();
		}

		private new SourceData DataSeries
		{
			get { return base.DataSeries; }
			set { base.DataSeries = value; }
		}

		internal override void SerializeCore(bool saving, IPersistBase persist)
		{
			base.SerializeCore (saving, persist);
			persist.Serialize("IsPriceStudy", ref isPriceStudy, true);
		}
	}

	/// <summary>
	/// Creates a static study which maps array series 
	/// being multiedimensional does not support any series scrolling
	/// at Source Data Series.
	/// By default plots values in a new <see cref="Pane"/>.
	/// </summary>
	
	[Study("static", AnalyticalStudy.Unknown)]
	public class StaticStudy: DualTypeStudy
	{
		/// <summary>
		/// Indexes of the source series used by the study.
		/// </summary>
		protected int[] seriesIndexes;

		/// <summary>
		/// Creates a new instance of plot study.
		/// </summary>
		public StaticStudy()
		{}

		internal StaticStudy(bool pricestudy)
			: base(pricestudy)
		{}

		///<overloads>
		/// Initializes a new instance of <see cref="StaticStudy"/> class.
		///</overloads>
		///<summary>
		/// Initializes a new instance of <see cref="StaticStudy"/> class.
		///</summary>
		///<param name="name">The name of the study.</param>
		///<param name="seriesindex">An array which holds the index/indices
		/// of data series in a <see cref="SourceData"/> collection.</param>
		public StaticStudy(string name, int [] seriesindex)
			: this (name, false, seriesindex)
		{}

		///<summary>
		/// Initializes a new instance of <see cref="StaticStudy"/> class.
		///</summary>
		///<param name="name">The name of the study.</param>
		///<param name="pricestudy">Specifies whether the study is placed at the bottom pane or at the main one.</param>
		///<param name="seriesindex">An array which holds the index/indices
		/// of data series in a <see cref="SourceData"/> collection.</param>
		public StaticStudy(string name, bool pricestudy, int [] seriesindex)
			: this (pricestudy)
		{
			Name = name;
			// Copied so that later changes to the caller's array do not alter the study.
			seriesIndexes = (int[])seriesindex.Clone();
		}

		///<summary>
		/// Initializes a new instance of <see cref="StaticStudy"/> class.
		///</summary>
		///<param name="name">The name of the study.</param>
		///<param name="pricestudy">Specifies whether the study is placed at the bottom pane or at the main one.</param>
		///<param name="seriesindex">An array which holds the index/indices
		/// of data series in a <see cref="SourceData"/> collection.</param>
		public StaticStudy(string name, bool pricestudy, int seriesindex)
			: this (name, pricestudy, new int[] {seriesindex})
		{}

		///<summary>
		/// Initializes a new instance of <see cref="StaticStudy"/> class.
		///</summary>
		///<param name="name">The name of the study.</param>
		///<param name="seriesindex">Series index.</param>
		public StaticStudy(string name, int seriesindex)
			: this (name, false, seriesindex)
		{}

		internal override void SerializeCore (bool saving, IPersistBase persist)
		{
			// Runs before the base call, so seriesIndexes is already restored when the base
			// members are serialized.
			seriesIndexes = (int[]) persist.Serialize("LinksArray", seriesIndexes, null, ObjFlags.NoDefAccess);
			base.SerializeCore (saving, persist);
		}

		internal override StudySeriesCollection CreateSeriesCollection()
		{
			// One study series per source index; seriesIndexes must be set before this is called.
			return new StudySeriesCollection(CreateSeries(seriesIndexes.Length));
		}

		internal override void SetDefaultText()
		{
			// Labels come from the owner's chart data, so a detached study keeps its text unset.
			if (!IsAttached)
				return;

			int oi; // original position in the source data series collection
			int nseries = seriesIndexes.Length;
			ILabelCollection labels = owner.ParentChart.ChartData.GetLabels();
			for (oi = 0; oi < nseries; oi++)
			{
				// Only unset text is filled, so text the user has assigned is kept. A source label
				// is used when one exists at that index; otherwise the legend name is used.
				if (Series[oi].InternalText == null)
				{
					if (labels != null && labels.Count > seriesIndexes[oi])
						Series[oi].InternalText = labels[seriesIndexes[oi]];
					else
						Series[oi].InternalText = string.Copy(GetLegendName());
				}
			}
		}

		internal override bool IsDataBound()
		{
			int seriesCount = owner.ParentChart.ChartData.SeriesCount();
			int i;
			// Fails as soon as any index is past the source series count. Negative indexes pass
			// this check; AssignData maps them to missing values.
			for (i = seriesIndexes.Length - 1; i > -1; i --)
			{
				if (seriesIndexes[i] >= seriesCount)
					return false;
			}
			return true;
		}

		internal override void AssignData()
		{
			IChartDataSource source = owner.ParentChart.ChartData;
			IDataArrayEx srcDataArray = (IDataArrayEx)source.PrimaryData();
			int i;
			for (i = 0; i < seriesIndexes.Length; i ++)
			{
				// Out-of-range indexes get a MissingValueSeries. One that is already missing is
				// left as it is rather than replaced.
				if (seriesIndexes[i] >= 0 && seriesIndexes[i] < source.SeriesCount())
					Series.GetSeries(i).Data = new DataArrayValueSeries(srcDataArray, source.ItemCount(), seriesIndexes[i]);
				else if (!(Series.GetSeries(i).Data is MissingValueSeries))
					Series.GetSeries(i).Data = new MissingValueSeries();
			}
		}

		internal override bool RecalculateIfNeeded()
		{
			if (!NeedRecalc)
				return false;

			// Rebinds first, so the copy below reads the current source data.
			AssignData();
			IDataEx data = owner.ParentChart.ChartData.GetData();
			IDataArrayEx dstDataArray = data.Y as IDataArrayEx;
			int seriesCount = seriesIndexes.Length;
			int pointCount = data.Points;
			int i, j, originalPosition;
			for (i = 0; i < seriesCount; i ++)
			{
				StudySeries series = Series.GetSeries(i); // destination series
				IValueSeries values = series.Data;
				// Each study series writes back into the chart's Y array at its own original
				// position. Every point up to the chart's point count is overwritten.
				originalPosition = series.Attributes.OriginalPosition;
				if (values != null)
				{
					for (j = 0; j < pointCount; j ++)
						dstDataArray[originalPosition, j] = values.GetValue(j);
				}
			}
			return true;
		}

		internal virtual int CountBoundSeries()
		{
			int count = 0;
			int i;
			if (this.seriesIndexes != null)
			{
				for (i = 0; i < seriesIndexes.Length; i ++)
				{
					// Counts only indexes that the data binding settings do not already use.
					if (!owner.ParentChart.DataBindingSettings.IsSeriesIndexUsed(seriesIndexes[i]))
						count ++;
				}
			}
			return count;
		}
	}

	/// <summary>
	/// Initializes a new instance of <see cref="Volume"/> study.
	/// </summary>
	/// <remarks>
	/// <para>Each study class inherits from specific predefined base class which
	/// governs the essence of study and the data flow. For
	/// <see cref="Volume"/> study plots <see cref="VolumeSeries"/>
	/// of <see cref="SourceData"/> and takes data from it in read-only mode
	/// (use <see cref="StaticStudy"/> to assume an opportunity of data modification in runtime).
	/// By default plots values in the standalone, <see cref="Pane"/> below
	/// the price <see cref="Pane"/> with bar <see cref="Gallery"/>.</para>
	/// </remarks>
	[Study("volume", AnalyticalStudy.Volume, GoodSourceDataFlags.Volume)]
	public class Volume: StaticStudy
	{
		/// <summary>
		/// Creates a new instance of <see cref="Volume"/>,
		/// </summary>
		public Volume(): base(false)
		{}

		internal override StudySeriesCollection CreateSeriesCollection()
		{
			IContainerX core = null;
			bool validateSeriesGallery = false;
			// Volume uses exactly one source index, allocated on first use.
			if(seriesIndexes == null)
			{
				seriesIndexes = new int[1];
			}
			if (IsAttached)
			{
				// Gallery validation is switched off while the series is forced to a bar gallery.
				// It is restored only if it was on before.
				seriesIndexes[0] = owner.ParentChart.DataBindingSettings.VolumeSeries;
				core = owner.ParentChart.Core;
				validateSeriesGallery = core.ValidateSeriesGallery;
				core.ValidateSeriesGallery = false;
			}
			else
			{
				// -1 is out of range, so AssignData gives the series missing values until the
				// study is attached.
				seriesIndexes[0] = -1;
			}
			StudySeriesCollection seriesCollection = base.CreateSeriesCollection();
			SeriesAttributes attributes = seriesCollection[0];
			attributes.Gallery = Gallery.Bar;
			attributes.Volume = 99;
			if (validateSeriesGallery)
			{
				core.ValidateSeriesGallery = validateSeriesGallery;
			}
			return seriesCollection;
		}

		internal override void SetDefaultText()
		{
			// Text already set on the series is kept.
			if(Series[0].Text != null) return;

			Series[0].InternalText = GetLegendName();
		}

		internal override bool IsDataBound()
		{
			return owner.ParentChart.DataBindingSettings.HasVolumeSeriesData;
		}

		internal override void AssignData()
		{
			// The volume index is read again on every assignment, so a change in data binding is
			// picked up without recreating the series.
			seriesIndexes[0] = owner.ParentChart.DataBindingSettings.VolumeSeries;
			base.AssignData();
		}

		protected override void CustomizeStudyYAxis(AxisY axis)
		{
			base.CustomizeStudyYAxis(axis);
			// Volume bars are measured from zero, unlike the base study axis.
			axis.ForceZero = true;
			axis.ScaleUnit = 1000;
		}
	}
}
