using System;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Financial.Internal;

namespace DravoTec.WinForms.Financial
{
	/// <summary>
	/// Specifies the series to use for calculating a simple moving average study.
	/// </summary>
	[Study("sma", AnalyticalStudy.SimpleMovingAverage)]
	public class SimpleMovingAverage : PricesStudy
	{
		internal const int DefaultPeriodCount = 30;

		/// <summary>
		/// Persisted under the key "Periods".
		/// </summary>
		internal int PeriodCount;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:DravoTec.WinForms.Financial.SimpleMovingAverage"></see> class with its default settings.
		///</summary>
		public SimpleMovingAverage()
		{
			this.PeriodCount=SimpleMovingAverage.DefaultPeriodCount;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="T:DravoTec.WinForms.Financial.SimpleMovingAverage"></see> class with the specified number of periods.
		///</summary>
		/// <param name="periods">The number of periods to include in the average.</param>
		public SimpleMovingAverage(int periods)
		{
			this.PeriodCount=periods;
		}

		internal override void SerializeCore(bool saving,DravoTec.WinForms.Internal.IPersistBase persist)
		{
			base.SerializeCore(saving,persist);
			persist.Serialize("Periods",ref this.PeriodCount,this.DefaultPeriods);
		}

		internal virtual int DefaultPeriods
		{
			get
			{
				return SimpleMovingAverage.DefaultPeriodCount;
			}
		}


		internal override void CalculateValues(DravoTec.WinForms.Internal.IDataArrayEx source,int sourceIndex,
			DravoTec.WinForms.Internal.IDataArrayEx target,int targetIndex,int count,bool showIncomplete)
		{
			this.CalculateAverage(source,sourceIndex,target,targetIndex,count,this.ShowIncompleteResult,this.Periods);
		}


		internal virtual void CalculateAverage(DravoTec.WinForms.Internal.IDataArrayEx source,int sourceIndex,
			DravoTec.WinForms.Internal.IDataArrayEx target,int targetIndex,int count,bool showIncomplete,int periods)
		{
			CalculateSimple(source,sourceIndex,target,targetIndex,count,showIncomplete,periods);
		}


		internal static void CalculateSimple(DravoTec.WinForms.Internal.IDataArrayEx source,int sourceIndex,
			DravoTec.WinForms.Internal.IDataArrayEx target,int targetIndex,int count,bool showIncomplete,int periods)
		{
			CalculateScaled(source,sourceIndex,target,targetIndex,count,showIncomplete,periods,0);
		}


		/// <summary>
		/// Output is multiplied by 10 to the power scaleExponent. Example: exponent 2 multiplies by
		/// 100; CalculateSimple passes 0, giving 1.
		/// </summary>
		internal static void CalculateScaled(DravoTec.WinForms.Internal.IDataArrayEx source,int sourceIndex,
			DravoTec.WinForms.Internal.IDataArrayEx target,int targetIndex,int count,bool showIncomplete,int periods,double scaleExponent)
		{
			int skipped=0;
			double sum=0;
			double scale=System.Math.Pow(10,scaleExponent);
			if(source==null)
			{
				for(int i=0; i<count; i++)
				{
					target[targetIndex,i]=1e108;
				}
				return;
			}
			if(source.HasData)
			{
				// Non-positive periods would divide by zero or never fill a window, so everything
				// is marked missing.
				if(periods<=0)
				{
					for(int j=0; j<count; j++)
					{
						target[targetIndex,j]=1e108;
					}
					return;
				}
				int index;
				// Warm-up covers periods-1 valid points plus skipped ones. With showIncomplete
				// each point shows the mean so far. Example: values 2, 4 give 2, then 3.
				for(index=0; index<periods-1+skipped&&index<count; index++)
				{
					if(source[sourceIndex,index]==1e108)
					{
						skipped++;
						target[targetIndex,index]=1e108;
						continue;
					}
					sum+=source[sourceIndex,index];
					if(showIncomplete)
					{
						target[targetIndex,index]=sum/(index+1-skipped)*scale;
					}
					else
					{
						target[targetIndex,index]=1e108;
					}
				}
				// oldest tracks the oldest valid value still inside sum; missing points are
				// skipped over.
				int oldest=0;
				for(; index<count; index++)
				{
					while(oldest<count&&source[sourceIndex,oldest]==1e108)
					{
						oldest++;
					}
					if(source[sourceIndex,index]!=1e108)
					{
						// Adds the new value, writes the mean and then drops the oldest, so sum
						// holds periods-1 values for the next step. Example: periods 3, values 1,
						// 2, 3 give 6/3 = 2, and sum becomes 5.
						sum+=source[sourceIndex,index];
						target[targetIndex,index]=sum/periods*scale;
						sum-=source[sourceIndex,oldest];
						oldest++;
						continue;
					}
					// A missing input leaves sum and oldest untouched.
					target[targetIndex,index]=1e108;
				}
			}
			else
			{
				for(int i=0; i<count; i++)
				{
					target[targetIndex,i]=1e108;
				}
			}
		}

		/// <summary>
		/// Gets/Sets how many periods to include in the simple moving average. 
		/// </summary>
		public int Periods
		{
			get
			{
				return this.PeriodCount;
			}
			set
			{
				// Invalidate only runs on a real change.
				if(this.PeriodCount!=value)
				{
					this.PeriodCount=value;
					this.Invalidate(true);
				}
			}
		}
		/// <summary>
		/// Indicates whether the Periods has been changed from its default value.
		/// </summary>
		/// <returns>true if it should persist</returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool ShouldSerializePeriods()
		{
			// Uses the virtual DefaultPeriods so subclasses compare against their own default.
			return this.Periods!=this.DefaultPeriods;
		}
	}
}
