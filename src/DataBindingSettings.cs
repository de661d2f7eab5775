/*
 * Maps the five roles of a financial chart (low, open, close, high and volume) to series indices
 * of a chart data source, with Unassigned for a role that has no series. Until a setter runs,
 * reads fill the roles lazily from default layouts chosen by the series count. After a setter
 * runs, the stored indices are used as given and are persisted. Changes set a dirty flag:
 * TryCommitDirtyBinding clears it only when every assigned index fits the series count, and
 * Refresh notifies the owning Financial while it is set. ValidateSeriesIndex reports too many
 * series, repeated indices, out-of-range indices and missing required roles through
 * Financial.AddError.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Financial.Internal;

namespace DravoTec.WinForms.Financial
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class DataBindingSettings : IPersistable
	{
		/// <summary>
		/// Marks a role that is bound to no series; SetSourceData raises any lower value to it.
		/// </summary>
		public const int Unassigned = -1;

		private Financial financial;
		private int lowSeries;
		private int openSeries;
		private int closeSeries;
		private int highSeries;
		private int volumeSeries;
		private bool isDirty;
		/// <summary>
		/// Once true, EnsureBindingsApplied never overwrites the indices with defaults.
		/// </summary>
		private bool isManuallyConfigured;
		private bool defaultsApplied;
		private bool defaultHasVolume;
		/// <summary>
		/// Cached series count; Unassigned means it is read again from ChartData on next access.
		/// </summary>
		private int seriesNumber;
		private IChartDataSource chartData;

		public DataBindingSettings(Financial finX)
		{
			this.financial = finX;
			// The field starts false, so this setter takes its change branch and calls
			// ResetDefaultedBinding before storing true.
			Default4SeriesHaveVolume = true;

			isDirty = true;
			defaultsApplied = false;
			seriesNumber = Unassigned;

			// Leaves all roles Unassigned and not user-configured, so the first read applies
			// defaults.
			Clear();
		}

		/// <summary>
		/// One method both saves and loads, since each field goes by ref. Indices are only
		/// exchanged when user-configured; otherwise they are rebuilt from defaults on the next
		/// read. After a load, both flags reset below force that rebuild and a refresh.
		/// </summary>
		void IPersistable.Serialize(bool saving, IPersistBase info)
		{
			info.Serialize("Default4SeriesHaveVolume", ref this.defaultHasVolume, true);
			info.Serialize("UserConfiguredValues", ref this.isManuallyConfigured, false);
			if (this.isManuallyConfigured)
			{
				info.Serialize("LowSeriesIndex", ref this.lowSeries, Unassigned);
				info.Serialize("OpenSeriesIndex", ref this.openSeries, Unassigned);
				info.Serialize("CloseSeriesIndex", ref this.closeSeries, Unassigned);
				info.Serialize("HighSeriesIndex", ref this.highSeries, Unassigned);
				info.Serialize("VolumeSeriesIndex", ref this.volumeSeries, Unassigned);
			}
			if (!saving)
			{
				this.defaultsApplied = false;
				IsDirty = true;
			}
		}

		internal bool IsDirty
		{
			get
			{
				return this.isDirty;
			}
			set
			{
				this.isDirty = value;
			}
		}

		internal bool IsConfiguredByUser
		{
			get
			{
				return this.isManuallyConfigured;
			}
			set
			{
				this.isManuallyConfigured = value;
			}
		}

		internal IChartDataSource ChartData
		{
			get
			{
				return this.chartData;
			}
			set
			{
				this.chartData = value;
				// The cached count follows the new source at once, by calling SeriesCount on the
				// new value.
				SeriesNumber = ChartData.SeriesCount();
				IsDirty = true;
			}
		}

		internal bool HasLowSeriesData
		{
			get
			{
				// Each Has check applies defaults first, so merely asking can rewrite the index
				// fields.
				EnsureBindingsApplied();
				return LowSeries != Unassigned;
			}
		}

		internal bool HasOpenSeriesData
		{
			get
			{
				EnsureBindingsApplied();
				return OpenSeries != Unassigned;
			}
		}

		internal bool HasCloseSeriesData
		{
			get
			{
				EnsureBindingsApplied();
				return CloseSeries != Unassigned;
			}
		}

		internal bool HasHighSeriesData
		{
			get
			{
				EnsureBindingsApplied();
				return HighSeries != Unassigned;
			}
		}

		internal bool HasVolumeSeriesData
		{
			get
			{
				EnsureBindingsApplied();
				return VolumeSeries != Unassigned;
			}
		}

		internal int SeriesNumber
		{
			get
			{
				if (this.seriesNumber == Unassigned)
					this.seriesNumber = ChartData.SeriesCount();
				return this.seriesNumber;
			}
			set
			{
				// Storing a count does not mark dirty or reset defaults; OnSeriesNumberChanged
				// does that.
				if (this.seriesNumber != value)
				{
					this.seriesNumber = value;
				}
			}
		}

		/// <summary>
		/// Returns true when already clean. Example: CloseSeries 5 with 4 series fails the range
		/// check, returns false and stays dirty.
		/// </summary>
		internal bool TryCommitDirtyBinding()
		{
			if (!IsDirty)
				return true;

			if (AreSeriesIndicesInRange(SeriesNumber))
			{
				IsDirty = false;
				return true;
			}

			return false;
		}

		/// <summary>
		/// The bound is strict: with 3 series, index 2 passes and 3 fails. Unassigned roles are
		/// skipped.
		/// </summary>
		internal bool AreSeriesIndicesInRange(int seriesNumber)
		{
			if (HasLowSeriesData && LowSeries >= seriesNumber)
				return false;
			if (HasOpenSeriesData && OpenSeries >= seriesNumber)
				return false;
			if (HasCloseSeriesData && CloseSeries >= seriesNumber)
				return false;
			if (HasHighSeriesData && HighSeries >= seriesNumber)
				return false;
			if (HasVolumeSeriesData && VolumeSeries >= seriesNumber)
				return false;

			return true;
		}

		/// <summary>
		/// Compares each of the ten pairs of roles, skipping unassigned ones, so two Unassigned
		/// roles never count as repeated.
		/// </summary>
		internal bool HasDuplicateSeriesIndex()
		{
			if (HasLowSeriesData && HasOpenSeriesData)
			{
				if (LowSeries == OpenSeries)
					return true;
			}

			if (HasLowSeriesData && HasCloseSeriesData)
			{
				if (LowSeries == CloseSeries)
					return true;
			}

			if (HasLowSeriesData && HasHighSeriesData)
			{
				if (LowSeries == HighSeries)
					return true;
			}

			if (HasLowSeriesData && HasVolumeSeriesData)
			{
				if (LowSeries == VolumeSeries)
					return true;
			}

			if (HasOpenSeriesData && HasCloseSeriesData)
			{
				if (OpenSeries == CloseSeries)
					return true;
			}

			if (HasOpenSeriesData && HasHighSeriesData)
			{
				if (OpenSeries == HighSeries)
					return true;
			}

			if (HasOpenSeriesData && HasVolumeSeriesData)
			{
				if (OpenSeries == VolumeSeries)
					return true;
			}

			if (HasCloseSeriesData && HasHighSeriesData)
			{
				if (CloseSeries == HighSeries)
					return true;
			}

			if (HasCloseSeriesData && HasVolumeSeriesData)
			{
				if (CloseSeries == VolumeSeries)
					return true;
			}

			if (HasHighSeriesData && HasVolumeSeriesData)
			{
				if (HighSeries == VolumeSeries)
					return true;
			}
			return false;
		}

		private void Clear()
		{
			lowSeries = openSeries = closeSeries = highSeries = volumeSeries = DataBindingSettings.Unassigned;
			this.isManuallyConfigured = false;
		}

		/// <summary>
		/// Starts invalid. The first failing check adds its error and returns, so only the last
		/// step can set IsStillValid. Example: 6 series gives "ToManySeries" whatever the bindings
		/// are.
		/// </summary>
		internal void ValidateSeriesIndex(ValidationInfo info, int seriesNumber)
		{
			info.IsStillValid = false;
			if (seriesNumber > 5)
			{
				financial.AddError(info, "ToManySeries");
				return;
			}
			if (HasDuplicateSeriesIndex())
			{
				financial.AddError(info, "RepeatedBindingIndex");
				return;
			}

			if (!AreSeriesIndicesInRange(seriesNumber))
			{
				financial.AddError(info, "ToLittleSeries");
				return;
			}

			// The hint is read as the set of roles that must be bound.
			RequireGoodForDefaultsOf4Series(info, (GoodSourceDataFlags)info.Hint);
		}

		private void RequireGoodForDefaultsOf4Series(ValidationInfo info, GoodSourceDataFlags goodForDefaults)
		{
			// No required roles means valid with no checks. Otherwise roles are checked in the
			// order close, low, high, open, volume, and only the first missing one is reported.
			if (goodForDefaults == 0)
			{
				info.IsStillValid = true;
				return;
			}
			info.IsStillValid = false;
			if ((goodForDefaults & GoodSourceDataFlags.Close) != 0 && !HasCloseSeriesData)
			{
				financial.AddError(info, "NoCloseSeries");
				return;
			}
			if ((goodForDefaults & GoodSourceDataFlags.Low) != 0 && !HasLowSeriesData)
			{
				financial.AddError(info, "NoLowSeries");
				return;
			}
			if ((goodForDefaults & GoodSourceDataFlags.High) != 0 && !HasHighSeriesData)
			{
				financial.AddError(info, "NoHighSeries");
				return;
			}
			if ((goodForDefaults & GoodSourceDataFlags.Open) != 0 && !HasOpenSeriesData)
			{
				financial.AddError(info, "NoOpenSeries");
				return;
			}
			if ((goodForDefaults & GoodSourceDataFlags.Volume) != 0 && !HasVolumeSeriesData)
			{
				financial.AddError(info, "NoVolumeSeries");
				return;
			}
			info.IsStillValid = true;
		}

		internal void SetFinancial(Financial financial)
		{
			this.financial = financial;
		}

		/// <summary>
		/// Compares before clamping, so setting -7 on an Unassigned role stores -1 and still marks
		/// dirty. Any set, even of the same value, makes the binding user-configured. The other
		/// roles keep their current fields: defaults if a read had applied them, else Unassigned.
		/// </summary>
		private void SetSourceData(ref int member, int setValue)
		{
			if (member != setValue)
			{
				if (setValue < DataBindingSettings.Unassigned)
					setValue = DataBindingSettings.Unassigned;
				member = setValue;
				IsDirty = true;
			}

			IsConfiguredByUser = true;
		}

		private int GetSourceData(ref int member)
		{
			EnsureBindingsApplied();
			return member;
		}

		/// <summary>
		/// Forces both the series count and the default layout to be recomputed on the next read.
		/// User-set indices are kept, since the user-configured flag is untouched.
		/// </summary>
		public void ResetDefaultedBinding()
		{
			IsDirty = true;

			defaultsApplied = false;
			seriesNumber = Unassigned;
		}

		/// <summary>
		/// Also discards user indices and restores the volume default, so defaults apply again.
		/// </summary>
		public void Reset()
		{
			ResetDefaultedBinding();

			Clear();
			defaultHasVolume = true;
		}

		/// <summary>
		/// Does nothing without an owner or when clean, and leaves IsDirty as it is.
		/// </summary>
		public void Refresh()
		{
			if (financial == null)
				return;
			if (!IsDirty)
				return;

			((IDataX)financial).DataChanged();
			if (financial.Gallery.Current != 0)
			{
				(financial.Chart.GalleryAttributes as IGalleryTypeEx).ConvertData(0);
			}
		}

		[DefaultValue(true)]
		public bool Default4SeriesHaveVolume
		{
			get
			{
				return this.defaultHasVolume;
			}
			set
			{
				// This flag only changes the 4-series layout, but defaults are reset for any
				// count.
				if (value != this.defaultHasVolume)
				{
					ResetDefaultedBinding();
					this.defaultHasVolume = value;
				}
			}
		}

		/// <summary>
		/// Reading applies defaults when needed; writing makes all five roles user-configured.
		/// </summary>
		public int LowSeries
		{
			get
			{
				return GetSourceData(ref this.lowSeries);
			}
			set
			{
				SetSourceData(ref this.lowSeries, value);
			}
		}

		public int OpenSeries
		{
			get
			{
				return GetSourceData(ref this.openSeries);
			}
			set
			{
				SetSourceData(ref this.openSeries, value);
			}
		}

		public int CloseSeries
		{
			get
			{
				return GetSourceData(ref this.closeSeries);
			}
			set
			{
				SetSourceData(ref this.closeSeries, value);
			}
		}

		public int HighSeries
		{
			get
			{
				return GetSourceData(ref this.highSeries);
			}
			set
			{
				SetSourceData(ref this.highSeries, value);
			}
		}

		public int VolumeSeries
		{
			get
			{
				return GetSourceData(ref this.volumeSeries);
			}
			set
			{
				SetSourceData(ref this.volumeSeries, value);
			}
		}

		internal bool IsUserConfigured()
		{
			return IsConfiguredByUser;
		}

		/// <summary>
		/// Follows the WinForms ShouldSerialize pattern, so the designer writes all five indices
		/// only after a user has set one.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeLowSeries()
		{
			return IsUserConfigured();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeOpenSeries()
		{
			return IsUserConfigured();
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeCloseSeries()
		{
			return IsUserConfigured();
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeHighSeries()
		{
			return IsUserConfigured();
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeVolumeSeries()
		{
			return IsUserConfigured();
		}

		/// <summary>
		/// Negative indices return false, so Unassigned never counts as used. The raw fields are
		/// compared after defaults have been applied.
		/// </summary>
		internal bool IsSeriesIndexUsed(int index)
		{
			if (index < 0)
				return false;

			EnsureBindingsApplied();
			if (index == this.lowSeries ||
				index == this.openSeries ||
				index == this.closeSeries ||
				index == this.highSeries ||
				index == this.volumeSeries)
				return true;

			return false;
		}

		/// <summary>
		/// The five roles return their index or Unassigned. Any other value is taken as a raw
		/// series index: with 3 series, 2 returns 2 and 3 returns Unassigned.
		/// </summary>
		internal int GetSeriesIndex(SourceData sourceData)
		{
			switch (sourceData)
			{
				case SourceData.LowPrice:
					return HasLowSeriesData ? LowSeries : DataBindingSettings.Unassigned;
				case SourceData.OpenPrice:
					return HasOpenSeriesData ? OpenSeries : DataBindingSettings.Unassigned;
				case SourceData.ClosePrice:
					return HasCloseSeriesData ? CloseSeries : DataBindingSettings.Unassigned;
				case SourceData.HighPrice:
					return HasHighSeriesData ? HighSeries : DataBindingSettings.Unassigned;
				case SourceData.Volume:
					return HasVolumeSeriesData ? VolumeSeries : DataBindingSettings.Unassigned;
			}
			int index = (int)sourceData;
			if (index < 0 || index >= SeriesNumber)
				return DataBindingSettings.Unassigned;
			return index;
		}

		/// <summary>
		/// The order matters. OnSeriesNumberChanged compares against the old cached count, and its
		/// reset clears the cache before the setter stores the new count.
		/// </summary>
		internal void SyncSeriesNumber()
		{
			if (ChartData.SeriesCount() != SeriesNumber)
			{
				this.OnSeriesNumberChanged(ChartData.SeriesCount());
				SeriesNumber = ChartData.SeriesCount();
			}
		}

		/// <summary>
		/// Reading SeriesNumber here may first load the count from ChartData.
		/// </summary>
		internal void OnSeriesNumberChanged(int seriesNumber)
		{
			if (seriesNumber != SeriesNumber)
			{
				this.ResetDefaultedBinding();
			}
		}

		internal void EnsureBindingsApplied()
		{
			if (!IsConfiguredByUser && !defaultsApplied)
			{
				ApplyDefaultSeriesIndices(SeriesNumber);
			}
		}

		/// <summary>
		/// Clear also resets the user-configured flag. Layouts by count: 1 gives close 0; 2 gives
		/// close 0 and volume 1; 3 gives low, close and high at 0–2. With 4, low is 0 and the rest
		/// are close, high, volume or open, close, high depending on Default4SeriesHaveVolume. Any
		/// value outside 0–4 gets all five roles at 0–4.
		/// </summary>
		internal void ApplyDefaultSeriesIndices(int seriesNumber)
		{
			this.Clear();
			switch (seriesNumber)
			{
				case 0:
					break;
				case 1:
					this.closeSeries = 0;
					break;
				case 2:
					this.closeSeries = 0;
					this.volumeSeries = 1;
					break;
				case 3:
					this.lowSeries = 0;
					this.closeSeries = 1;
					this.highSeries = 2;
					break;
				case 4:
					this.lowSeries = 0;
					if (this.defaultHasVolume)
					{
						this.closeSeries = 1;
						this.highSeries = 2;
						this.volumeSeries = 3;
					}
					else
					{
						this.openSeries = 1;
						this.closeSeries = 2;
						this.highSeries = 3;
					}
					break;
				default:
					this.lowSeries = 0;
					this.openSeries = 1;
					this.closeSeries = 2;
					this.highSeries = 3;
					this.volumeSeries = 4;
					break;
			}
			// Later reads keep these indices until ResetDefaultedBinding or a load clears this
			// flag.
			this.defaultsApplied = true;
		}
	}
}
