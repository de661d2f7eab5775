/*
 * Marks a study class with a display name, an AnalyticalStudy kind and the source series it needs,
 * and checks those needs against a chart's data binding. IsGoodSourceData makes one test per
 * series: each series named by a set flag must be present in the DataBindingSettings, or the
 * answer is false.
 */
using System;

namespace DravoTec.WinForms.Financial.Internal
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public sealed class StudyAttribute : Attribute, IDataSeriesRequirements
	{
		private string name;
		private AnalyticalStudy studyType;
		private GoodSourceDataFlags requiredData;

		/// <summary>
		/// Sets no flags, which IsGoodSourceData treats as needing the close series only.
		/// </summary>
		public StudyAttribute(string name, AnalyticalStudy type)
			: this(name, type, GoodSourceDataFlags.None)
		{
		}

		public StudyAttribute(string name, AnalyticalStudy type, GoodSourceDataFlags flags)
		{
			this.name = name;
			this.studyType = type;
			this.requiredData = flags;
		}

		public string Name
		{
			get { return this.name; }
		}

		public AnalyticalStudy StudyType
		{
			get { return this.studyType; }
		}

		public GoodSourceDataFlags RequiredDataSeries
		{
			get { return this.requiredData; }
		}

		/// <summary>
		/// Example: with High | Low and settings lacking high data, the Low test passes and the
		/// High test returns false; with None, only HasCloseSeriesData decides.
		/// </summary>
		internal bool IsGoodSourceData(DataBindingSettings settings)
		{
			// a study without flags reads its DataSeries, which defaults to the close price
			GoodSourceDataFlags flags = this.requiredData == GoodSourceDataFlags.None ? GoodSourceDataFlags.Close : this.requiredData;
			if ((flags & GoodSourceDataFlags.Low) != 0 && !settings.HasLowSeriesData)
				return false;
			if ((flags & GoodSourceDataFlags.High) != 0 && !settings.HasHighSeriesData)
				return false;
			if ((flags & GoodSourceDataFlags.Close) != 0 && !settings.HasCloseSeriesData)
				return false;
			if ((flags & GoodSourceDataFlags.Open) != 0 && !settings.HasOpenSeriesData)
				return false;
			if ((flags & GoodSourceDataFlags.Volume) != 0 && !settings.HasVolumeSeriesData)
				return false;
			return true;
		}

		public override string ToString()
		{
			return this.name;
		}
	}
}
