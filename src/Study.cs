/*
 * Study is the abstract base for an analytical study on a financial chart. Its values are computed
 * into chart series that belong to an owning Analytical object. A study starts detached and
 * creates its series, name and axis lazily. Attach sets the owner, after which Invalidate and
 * RecalculateIfNeeded pass the chart's primary data and Y data to CalculateValues, which does
 * nothing in this base class. The NameSetByUser and ShowIncompleteResultSetByUser flags decide
 * whether the study's own value or a derived or owner-supplied value applies, and whether that
 * value is persisted. PricesStudy places its series on the owner's price axis.
 */
using System;
using System.Collections;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using DravoTec.WinForms.Financial.Internal;

namespace DravoTec.WinForms.Financial
{
	/// <include file='CS.doc' path='Financial/Study/class[@name="Study"]/*' />
	[TypeConverter(typeof(DravoTec.WinForms.Financial.Internal.StudyInstanceDescriptorConverter))]
	[Study("", AnalyticalStudy.Unknown)]
	public abstract class Study: PropertyGridCustomizer, IPersistable
	{
		#region Construction
		/// <summary>
		/// Because the constructor is internal, only types in this assembly can derive from Study.
		/// </summary>
		internal Study()
		{
			// An empty name means "not yet resolved"; the Name getter replaces it from resources
			// on first read.
			this._name = string.Empty;
			// The Series getter creates the collection on first use.
			this._studySeriesCollection = null;
			// The AxisY getter resolves the axis once the study is attached.
			this.studyAxis = null;
		}
		#endregion
		#region Runtime information
		/// <summary>
		/// Setting this flag makes IsRunTime true regardless of the chart's design mode.
		/// </summary>
		internal bool RunTime
		{
			get { return this._RunTime; }
			set { this._RunTime = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public override bool IsRunTime
		{
			// The explicit flag is checked first; a detached study otherwise reports false, and an
			// attached one follows its chart's design mode.
			get 
			{
				if(this._RunTime)	return true;
				if(this.owner == null) return false;
				return !this.owner.ParentChart.IsDesignMode;
			}
		}
		#endregion
		#region IsAttached
		/// <summary>
		/// The owner is assigned only by Attach, so nothing here ever clears it.
		/// </summary>
		internal bool IsAttached
		{
			get { return this.owner != null; }
		}
		#endregion
		#region ShowIncompleteResult
		private const bool _defaultShowIncompleteResult = true;
		/// <include file='CS.doc' path='Financial/Study.ShowIncompleteResult/ShowIncompleteResult/class[@name="Study"]/*' />
		public bool ShowIncompleteResult
		{
			// A detached study returns its own value; an attached one returns its own value only
			// if the user set it, and otherwise inherits the owner's setting.
			get 
			{ 
				if(!this.IsAttached)
					return this._ShowIncompleteResult;
				if(this._ShowIncompleteResultSetByUser)
					return this._ShowIncompleteResult;
				else
					return this.owner.ShowIncompleteResult;
			}
			// The setter returns early only when the value was already user-set to the same thing.
			// Assigning an equal value that was not user-set still marks it as user-set, which
			// stops the owner's value from applying.
			set
			{
				if(this._ShowIncompleteResultSetByUser && 
					this._ShowIncompleteResult == value)
					return;
				this._ShowIncompleteResultSetByUser	= true;
				this._ShowIncompleteResult = value;
				Invalidate(true);
			}
		}
		/// <include file='CS.doc' path='Financial/Study.ShowIncompleteResult/ResetShowIncompleteResult/class[@name="Study"]/*' />
		public void ResetShowIncompleteResult()
		{
			// Clearing the flag makes an attached study follow the owner again and keeps the value
			// out of persistence.
			this._ShowIncompleteResultSetByUser	= false;
			this._ShowIncompleteResult = Study._defaultShowIncompleteResult;
			this.Invalidate(true);
		}
		#endregion
		#region Local resources
		/// <summary>
		/// An attached study uses its chart's resources. A detached one loads a private "Commands"
		/// resource set once and caches it in _commandsResources.
		/// </summary>
		internal ChartResources Resources
		{
			get 
			{
				if(this.IsAttached)
					return this.owner.ParentChart.Resources;

				if(this._commandsResources == null)
				{
					this._commandsResources = new ChartResources();
					this._commandsResources.LoadExecutingResourceSet("Commands", null);
				}

				return this._commandsResources; 
			}
		}
		#endregion
		#region Title Painter
		internal AdornmentCollection TitlePainter
		{
			get {	return this.titlePainter; }
			set { this.titlePainter = value; }
		}
		#endregion

		#region Informers
		/// <summary>
		/// The study is always marked dirty. Recalculation only happens when the study is visible
		/// and attached, its owner is active and auto-recalc is on. In every other case NeedRecalc
		/// stays true, so a later RecalculateIfNeeded, for example from
		/// UpdateSeriesVisibility(true), picks up the change.
		/// </summary>
		internal virtual void Invalidate(bool rescale)
		{
			this.NeedRecalc = true;
			
			if(!this.Visible || !this.IsAttached)
				return;

			if(!this.owner.IsActive)
				return;

			if(!this.owner.AutoRecalc)
				return;

			this.RecalculateIfNeeded();
			// The scale is recalculated only after a recalculation attempt, and only when the
			// caller asks for it.
			if(rescale)
				this.owner.ParentChart.Chart.RecalculateScale();
		}
		#endregion

		#region AttachSeries
		/// <summary>
		/// This needs an attached study, because it uses owner. Each series gets its data source
		/// first and is then handed to the owner; changes are committed once after the loop.
		/// </summary>
		internal void AttachSeries()
		{
			this.AssignData();

			StudySeries[] studySeries = this.Series.GetAllSeries();
			for(int i = 0; i < studySeries.Length; ++i)
			{
				StudySeries series = studySeries[i];
				this.owner.UpdateSeries(series);
			}

			this.owner.CommitDataChanges();
		}
		#endregion

		#region Persist
		/// <summary>
		/// The explicit interface call forwards to the virtual SerializeCore so that derived
		/// studies can extend persistence.
		/// </summary>
		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			this.SerializeCore(saving, persist);
		}

		/// <summary>
		/// One routine both reads and writes, so the order of keys must stay identical in both
		/// directions.
		/// </summary>
		internal virtual void SerializeCore(bool saving, IPersistBase persist)
		{
			StudySeriesCollection studySeries = null;
			
			// NameSetByUser is handled before Name because on load the flag decides whether a Name
			// key is read. A resource-derived name is never stored and is derived again after
			// loading.
			persist.Serialize("NameSetByUser", ref this._NameSetByUser, false);
			
			if(this._NameSetByUser)
				persist.Serialize("Name", ref this._name);
			
			this._DataSeries = (SourceData)persist.Serialize("DataSeries", this._DataSeries, SourceData.ClosePrice);
			this.studyAxis = (AxisY)persist.Serialize("AxisY", this.studyAxis, null, ObjFlags.ReferencedObject);

			// On save the existing collection is written. On load a fresh collection is created,
			// handed to Serialize, and the returned object is stored.
			if(saving)
				studySeries = this._studySeriesCollection;
			else
				studySeries = this.CreateSeriesCollection();

			studySeries = (StudySeriesCollection)persist.Serialize("StudySeriesCollection", studySeries, null, 
				ObjFlags.Abstract | ObjFlags.Explicit | ObjFlags.Interface | ObjFlags.Optional | ObjFlags.Serializable);

			if(!saving)
				this._studySeriesCollection = studySeries;

			persist.Serialize("Visible", ref this.visible, true);

			// Files with FileVersion below 1 carry no ShowIncompleteResult keys, so those fields
			// keep their defaults.
			if(persist.FileVersion >= 1)
			{
				persist.Serialize("ShowIncompleteResultSetByUser", ref this._ShowIncompleteResultSetByUser, false);
				// The flag has just been read, so the value key is only processed when the flag is
				// true.
				if(this.ShouldSerializeShowIncompleteResult())
					persist.Serialize("ShowIncompleteResult", ref this._ShowIncompleteResult, true);
			}

			// A freshly loaded study must be recalculated before its values are used.
			if(!saving)
				this.NeedRecalc = true;
		}
		#endregion
		
		#region Updaters
		/// <summary>
		/// Showing reassigns data and recalculates before the series are made visible; hiding only
		/// hides them. A detached study ignores the call.
		/// </summary>
		internal virtual void UpdateSeriesVisibility(bool show)
		{
			if(!this.IsAttached)
				return;

			if(show)
			{
				this.AttachSeries();
				this.RecalculateIfNeeded();
			}

			this.Series.SetVisible(show);

			// The axis is only touched if it has already been resolved; when hiding, the series
			// are unassigned from it.
			if(this.studyAxis != null)
				this.Series.SetAxisY(show ? this.studyAxis : null);

			this.ShowHideStudySeriesLegendItems(!show);
		}
		#endregion

		#region ShowHideStudySeriesLegendItems
		/// <include file='CS.doc' path='Financial/Study/ShowHideStudySeriesLegendItems/class[@name="Study"]/*' />
		protected void ShowHideStudySeriesLegendItems(bool bShow)
		{
			// Nothing happens unless UsesSeriesCollection returns true, and the base returns
			// false. Only series for which IsSeriesVisible returns true have their legend state
			// changed, and the base returns false for every index.
			if(!this.UsesSeriesCollection()) return;
			
			int _SeriesCount = ((ICollection)this.Series).Count;
			
			for(int _SeriesIndex = 0; _SeriesIndex < _SeriesCount; _SeriesIndex++)
			{
				if(this.IsSeriesVisible(_SeriesIndex))
					this.owner.SetSeriesLegendVisible(this.Series[_SeriesIndex], bShow);
			}
		}
		#endregion
		
		#region Abstractions and Virtualizations

		protected abstract AxisY GetStudyAxis();

		#region Data
		/// <summary>
		/// This starts true through the needRecalc initializer and is cleared only by
		/// RecalculateIfNeeded after CalculateValues returns.
		/// </summary>
		internal virtual bool NeedRecalc
		{
			get { return this.needRecalc; }
			set { this.needRecalc = value; }
		}
		#endregion
		#region Study Name

		/// <summary>
		/// The resource key is StudyNameLink followed by "_study_name". If StudyNameLink is null,
		/// C# concatenation yields just the suffix.
		/// </summary>
		internal virtual string GetStudyName()
		{
			return this.Resources.GetString(this.StudyNameLink + Study.StudyNameRes); 
		}
		#endregion
		#region Study Legend
		internal virtual string GetLegendName()
		{
			return this.Resources.GetString(this.StudyNameLink + Study.StudyLegendRes); 
		}
		#endregion
		#region CreateSeries
		/// <summary>
		/// When attached, each new series is bound to the chart with an index after the existing
		/// chart series; with 5 chart series and count 2 the indices are 5 and 6. A detached study
		/// gets unbound series. Every series starts with the Lines gallery.
		/// </summary>
		internal StudySeries[] CreateSeries(int count)
		{
			Chart _chart = null;
			IContainerX _core = null;
			bool _ValidateSeriesGallery = false;
			StudySeries[] _studySeries = new StudySeries[count];
			StudySeries _series = null;

			if(this.IsAttached)
			{
				_chart = this.owner.ParentChart.Chart;
				_core = this.owner.ParentChart.Core;
				_ValidateSeriesGallery = _core.ValidateSeriesGallery;
				// Gallery validation is switched off while galleries are assigned and restored
				// afterwards to its previous value.
				_core.ValidateSeriesGallery = false;
			}
			for(int _index = 0; _index < count; _index++)
			{
				if(_chart == null)
					_series = new StudySeries();
				else
					_series = new StudySeries(_chart, _chart.Series.Count + _index);

				_studySeries[_index] = _series;
				_series.Attributes.Gallery = Gallery.Lines;
			}

			if(_core != null)
				_core.ValidateSeriesGallery = _ValidateSeriesGallery;

			// This records whether the most recent series were created bound to a chart.
			this.hasChartSeries = _chart != null;
			
			return _studySeries;
		}

		/// <summary>
		/// The default collection holds a single series.
		/// </summary>
		internal virtual StudySeriesCollection CreateSeriesCollection()
		{
			return new StudySeriesCollection(this.CreateSeries(1));
		}
		#endregion
		#region StudyNameLink
		internal string StudyNameLink
		{
			get
			{
				// The first attribute whose exact type is StudyAttribute supplies the link through
				// ToString; subclasses of StudyAttribute are not matched, and null is returned
				// when none is found.
				Attribute[] attributes = Attribute.GetCustomAttributes(this.GetType());
				
				foreach(Attribute attribute in attributes)
				{
					if(attribute.GetType() == typeof(StudyAttribute))
						return attribute.ToString();
				}

				return null;
			}
		}
		#endregion
		#region Study Attributes
		internal static string StudyNameRes
		{
			get
			{ 
				return "_study_name"; 
			}
		}

		internal static string StudyLegendRes
		{
			get
			{ 
				return "_study_legend"; 
			}
		}
		#endregion
		#region Attach
		/// <summary>
		/// owner must be set before Series is read, so that a lazily created collection gets
		/// chart-bound series and a chart ambient, and Name can resolve through the chart's
		/// resources.
		/// </summary>
		internal virtual void Attach(Analytical analytical)
		{
			this.owner = analytical;
			
			StudySeries[] studySeries = this.Series.GetAllSeries();
			for(int i = 0; i < studySeries.Length; ++i)
			{
				StudySeries series = studySeries[i];
				((IRequiresAmbient)series.Attributes).SetAmbient(this.owner.ParentChart.Ambient);
			}
		
			this.SetDefaultText();
		}
		#endregion
		#region ChangeOfVisibility
		internal virtual void Hide()
		{
			this.Visible = false;
		}
		#endregion
		#region MarkForRecalc
		internal virtual void MarkForRecalc()
		{
			this.NeedRecalc = true;
		}
		#endregion
		#region RecalculateIfNeeded
		internal virtual bool RecalculateIfNeeded()
		{
			// IsDataBound reads owner, so this needs an attached study. It returns false when the
			// study is unbound or already up to date.
			if(!this.IsDataBound())
				return false;
			if(!this.NeedRecalc)
				return false;

			FinancialChartData _data = this.owner.ParentChart.ChartData;
			IChartDataSource _source = _data;
			// The source index comes from mapping DataSeries through the binding settings. Results
			// are written into the chart's Y data starting at the owner's index of the first study
			// series.
			int _dataSeriesIndex = this.owner.ParentChart.DataBindingSettings.GetSeriesIndex(this.DataSeries);
			int _targetIndex = this.owner.IndexOfSeries(this.Series.GetSeries(0));

			this.CalculateValues(
				(IDataArrayEx)_source.PrimaryData(),
				_dataSeriesIndex,
				(IDataArrayEx)_data.GetData().Y,
				_targetIndex,
				_source.ItemCount(),
				this.ShowIncompleteResult);

			// The flag is cleared only after CalculateValues returns, so an exception leaves the
			// study dirty.
			this.NeedRecalc = false;

			return true;
		}
		#endregion
		#region AssignData
		/// <summary>
		/// Bound studies get null Data. Unbound ones get a MissingValueSeries placeholder.
		/// </summary>
		internal virtual void AssignData()
		{
			bool _bound = this.IsDataBound();
			
			this.owner.ParentChart.ChartData.ItemCount();

			StudySeries[] studySeries = this.Series.GetAllSeries();
			for(int i = 0; i < studySeries.Length; ++i)
			{
				StudySeries series = studySeries[i];
				if(_bound)
					series.Data = null;
				else
					series.Data = new MissingValueSeries();
			}
		}
		#endregion
		#region SetDefaultText
		/// <summary>
		/// Only the first series is named, and only when it has no text yet. Setting InternalText
		/// leaves Text as the user-facing value.
		/// </summary>
		internal virtual void SetDefaultText()
		{
			if(this.Series[0].Text != null)
				return;
		
			this.Series[0].InternalText = this.Name;
		}
		#endregion
		#region IsDataBound
		/// <summary>
		/// The mapped index must lie within [0, SeriesCount); a mapping of -1, or one past the last
		/// series, reports unbound.
		/// </summary>
		internal virtual bool IsDataBound()
		{
			int _dataSeriesIndex = this.owner.ParentChart.DataBindingSettings.GetSeriesIndex(this.DataSeries);
			
			if(_dataSeriesIndex >= 0 && _dataSeriesIndex < this.owner.ParentChart.ChartData.SeriesCount())
				return true;
			
			return false;
		}
		#endregion
		#region CalculateValues
		/// <include file='CS.doc' path='Financial/Study/Calc/class[@name="Study"]/*' />
		internal virtual void CalculateValues(IDataArrayEx source, int sourceIndex, IDataArrayEx target, int targetIndex, int count,
			bool showIncompleteResult)
		{
		}
		#endregion
		#region IsOverlay
		internal virtual bool IsOverlay()
		{
			return false;
		}
		#endregion
		#region MapIndex
		/// <summary>
		/// The base mapping returns the index unchanged.
		/// </summary>
		internal virtual int MapIndex(int index)
		{
			return index;
		}
		#endregion
		#region UsesSeriesCollection
		internal virtual bool UsesSeriesCollection()
		{
			return false;
		}
		#endregion
		#region IsSeriesVisible
		internal virtual bool IsSeriesVisible(int index)
		{
			return false;
		}
		#endregion
		#region IsValidSeriesIndex
		/// <summary>
		/// Converts a chart series index to a position relative to the first study series. With the
		/// first series at chart index 4 and three series, 4–6 are valid, while 3 and 7 are not.
		/// </summary>
		internal bool IsValidSeriesIndex(int seriesIndex)
		{
			int _relativeSeriesIndex = seriesIndex - this.Series[0].SeriesIndex;
			
			if(_relativeSeriesIndex < 0) return false;
			if(_relativeSeriesIndex >= ((ICollection)this.Series).Count) return false;
			
			return true;
		}
		#endregion
		#endregion

		#region Properties

		#region Name
		/// <include file='CS.doc' path='Financial/Study.Name/Name/class[@name="Study"]/*' />
		[Browsable(false)]
		public virtual string Name
		{
			get 
			{ 
				// A user-set name is returned as stored. Otherwise an empty name is filled from
				// resources and cached; if the resource is also empty, the lookup repeats on the
				// next read.
				if(this._NameSetByUser)
					return this._name;
				if(this._name == string.Empty)
					this._name = this.GetStudyName();
				return this._name;
			}
			set
			{
				// An empty string is rejected because it is the "unresolved" marker.
				if(value == string.Empty)
					throw new ArgumentException();
				this._name = value;
				this._NameSetByUser = true;

				// When attached, commands and legend are refreshed. If the study is visible the
				// pane title also changes, and reading AxisY may resolve the axis.
				if(this.IsAttached)
				{
					this.owner.RefreshCommandsAndLegend();
					if(this.Visible)
						this.AxisY.Pane.Title.Text = this._name;
				}
			}
		}
		#endregion
		#region DataSeries
		/// <include file='CS.doc' path='Financial/Study.DataSeries/DataSeries/class[@name="Study"]/*' />
		[System.ComponentModel.DefaultValue(SourceData.ClosePrice)]
		public SourceData DataSeries
		{
			get { return this._DataSeries; }
			set 
			{ 
				// Assigning an unchanged value triggers no recalculation.
				if(this._DataSeries != value)
				{
					this._DataSeries = value;
					this.Invalidate(true);
				}
			}
		}
		#endregion
		#region DataSeriesEditor
		/// <include file='CS.doc' path='Financial/Study.DataSeriesEditor/DataSeriesEditor/class[@name="Study"]/*' />
		[EditorAttribute("DravoTec.WinForms.Financial.Editors.ExternalEditor",
			 typeof(System.Drawing.Design.UITypeEditor))]
		[System.ComponentModel.DefaultValue(DravoTec.WinForms.Financial.DataSeriesEditor.ClosePrice)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public DataSeriesEditor DataSeriesEditor
		{
			// This shares the DataSeries backing field, with casts between the two enums.
			get { return (DataSeriesEditor)this._DataSeries; }
			set 
			{ 
				SourceData _previous = this._DataSeries;
				this._DataSeries = (SourceData)value;
				
				// While attached, a choice that maps to no bound series is silently reverted
				// without invalidation; a detached study accepts any value.
				if(this.IsAttached && !this.IsDataBound())
				{
					this._DataSeries = _previous;
					return;
				}

				this.Invalidate(true);
			}
		}
		#endregion
		#region Visible
		/// <include file='CS.doc' path='Financial/Study.Visible/class[@name="Study"]/*' />
		[System.ComponentModel.DefaultValue(true)]
		[Browsable(false)]
		public virtual bool Visible
		{
			get { return this.visible; }
			set
			{
				// The value is stored even while detached. Series visibility is updated only when
				// the owner is active, but commands, legend and scale are refreshed whenever the
				// study is attached.
				this.visible = value;
				
				if(!this.IsAttached) return;

				if(this.owner.IsActive)
					this.UpdateSeriesVisibility(value);

				this.owner.RefreshCommandsAndLegend();
				this.owner.ParentChart.Chart.RecalculateScale();
			}
		}
		#endregion
		#region IsPriceStudy
		/// <include file='CS.doc' path='Financial/Study.IsPriceStudy/IsPriceStudy/class[@name="Study"]/*' />
		[Browsable(false)]
		public virtual bool IsPriceStudy
		{
			get { return false;}
		}
		#endregion
		#region AxisY
		/// <include file='CS.doc' path='Financial/Study.AxisY/AxisY/class[@name="Study"]/*' />
		[Browsable(false)]
		public virtual AxisY AxisY 
		{ 
			get 
			{ 
				// Returns null while detached. The first attached read asks GetStudyAxis and
				// assigns the result to all series.
				if(!this.IsAttached)
					return null;
				
				if(this.studyAxis == null)
				{
					this.studyAxis = this.GetStudyAxis();
					this.Series.SetAxisY(this.studyAxis);
				}
				return this.studyAxis;
			}
		}
		#endregion
		#region Series
		/// <include file='CS.doc' path='Financial/Study.Series/Series/class[@name="Study"]/*' />
		[Browsable(false)]
		public virtual StudySeriesCollection Series
		{
			get 
			{
				if(this._studySeriesCollection == null)
				{
					// The field is assigned before SetDefaultText runs, so SetDefaultText's own
					// read of Series does not recreate it.
					this._studySeriesCollection = this.CreateSeriesCollection();
					this.SetDefaultText();
				}
				return this._studySeriesCollection;
			}
		}
		#endregion
		#region Indexer

		/// <include file='CS.doc' path='Financial/Study.Indexer/Indexer/class[@name="Study"]/*' />
		public double this[int point]
		{
			// Reads from the first study series.
			get { return this[0, point]; }
		}

		/// <include file='CS.doc' path='Financial/Study.Indexer/Indexer2/class[@name="Study"]/*' />
		public double this[int series, int point]
		{
			get 
			{
				// Returns 1e108 when detached or when the series offset is not below the series
				// count. Otherwise it reads the chart row at the first series' chart index plus
				// the offset; first at 4 with offset 1 gives row 5.
				if(!this.IsAttached || series >= ((ICollection)this.Series).Count)
					return 1e108;
				else
					return this.owner.ParentChart.ChartData.GetData().Y[this.Series[0].SeriesIndex + series, point];
			}
		}

		/// <include file='CS.doc' path='Financial/Study.Indexer/Indexer3/class[@name="Study"]/*' />
		public double this[DateTime date]
		{
			get { return this[date, 0];}
		}

		/// <include file='CS.doc' path='Financial/Study.Indexer/Indexer4/class[@name="Study"]/*' />
		public double this[DateTime date, int series]
		{
			get 
			{
				// The double holds the point index found for the date; -1 is returned when
				// detached or when FindIndexForDate returns -1.
				double retVal = -1;
				
				if(!this.IsAttached)
					return retVal;

				retVal = this.owner.FindIndexForDate(date);
				
				if(retVal != -1)
					retVal = this[series, (int)retVal];
				
				return retVal;
			}
		}
		#endregion

		#region ShouldSerialize
		/// <summary>
		/// Designers and the property grid call ShouldSerializeX to decide whether X is persisted.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeName()
		{
			return this._NameSetByUser;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeShowIncompleteResult()
		{
			return this._ShowIncompleteResultSetByUser;
		}
		#endregion
		#endregion

		#region Local resources
		private const SourceData _SourceDataDefault = SourceData.ClosePrice;
		/// <include file='CS.doc' path='Financial/Study.DataSeries/DataSeries/class[@name="Study"]/*' />
		private SourceData _DataSeries = _SourceDataDefault;
		
		/// <include file='CS.doc' path='Financial/Study.Name/Name/class[@name="Study"]/*' />
		private	string _name;
		/// <summary>
		/// Becomes true only through the Name setter or when loaded.
		/// </summary>
		private bool _NameSetByUser = false;
		private StudySeriesCollection _studySeriesCollection;
		/// <include file='CS.doc' path='Financial/Study.Visible/class[@name="Study"]/*' />
		protected internal bool visible = true;
		/// <include file='CS.doc' path='Financial/Study.AxisY/AxisY/class[@name="Study"]/*' />
		protected AxisY studyAxis;
		/// <summary>
		/// Assigned by Attach; every attached-only path dereferences it.
		/// </summary>
		internal Analytical owner = null;
		protected internal bool hasChartSeries = false;
		private bool _ShowIncompleteResultSetByUser = false;
		private bool _ShowIncompleteResult = Study._defaultShowIncompleteResult;
		private ChartResources _commandsResources = null;
		private bool _RunTime = false;
		internal AdornmentCollection titlePainter = null;
		/// <summary>
		/// Starting true makes the first RecalculateIfNeeded run.
		/// </summary>
		protected internal bool needRecalc = true;

		#endregion
	}
	/// <include file='CS.doc' path='Financial/PricesStudy/class[@name="PricesStudy"]/*' />
	public abstract class PricesStudy: Study
	{
		#region Construction
		/// <include file='CS.doc' path='Financial/PricesStudy/cs_compiler_please_forget_about_this/class[@name="PricesStudy"]/*' />
		protected PricesStudy(): base()
		{
		}
		#endregion

		#region Abstractions and Virtualizations
		/// <summary>
		/// Price studies draw on the owner's price axis instead of supplying their own axis.
		/// </summary>
		protected override AxisY GetStudyAxis()
		{ 
			return this.owner.PriceAxis;
		}

		internal override void Attach(Analytical analytical)
		{
			base.Attach(analytical);

			// Reassigning true runs the Visible setter, which attaches and recalculates the series
			// and refreshes the legend and scale straight after attaching.
			if(this.Visible && this.owner.IsActive)
				this.Visible = true;
		}
		#endregion

		#region Properties
		/// <include file='CS.doc' path='Financial/PricesStudy.IsPriceStudy/IsPriceStudy/class[@name="PricesStudy"]/*' />
		[Browsable(false)]
		public override bool IsPriceStudy
		{
			// Always true here and always false in Study.
			get { return true;}
		}
		#endregion
	}
}
