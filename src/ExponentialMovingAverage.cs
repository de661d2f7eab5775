/*
 * Computes an exponential moving average in which 1e108 marks a missing value in both source and
 * target. CalculateAverage hands off to CalculateSimple, which turns the period count into a
 * smoothing percent. CalculateScaled then seeds the output from the first present source value and
 * blends each later present value with the last computed output. The `new` statics hide the
 * simple-average versions, so only calls resolved in this class reach them.
 */
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Financial.Internal;

namespace DravoTec.WinForms.Financial
{
	/// <summary>
	/// Specifies the series to use for calculating an exponential moving average study.
	/// </summary>
	[Study("ema", AnalyticalStudy.ExponentialMovingAverage)]
	public class ExponentialMovingAverage : SimpleMovingAverage
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="T:DravoTec.WinForms.Financial.ExponentialMovingAverage"></see> class with its default settings.
		///</summary>
		public ExponentialMovingAverage()
		{
			this.PeriodCount=10;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="T:DravoTec.WinForms.Financial.ExponentialMovingAverage"></see> class with the specified number of periods.
		///</summary>
		/// <param name="periods">The number of periods to include in the average.</param>
		public ExponentialMovingAverage(int periods) : base(periods)
		{
		}
		/// <summary>
		/// Specifies the Periods default value.
		/// </summary>
		internal override int DefaultPeriods
		{
			get
			{
				// Matches the constructor's 10 so that ShouldSerializePeriods and persistence
				// treat 10 as unchanged.
				return 10;
			}
		}


		internal override void CalculateAverage(DravoTec.WinForms.Internal.IDataArrayEx source,int sourceIndex,DravoTec.WinForms.Internal.IDataArrayEx target,int targetIndex,int count,bool showIncomplete,int periods)
		{			
			CalculateSimple(source,sourceIndex,target,targetIndex,count,showIncomplete,periods);
		}


		internal static new void CalculateSimple(DravoTec.WinForms.Internal.IDataArrayEx source,int sourceIndex,DravoTec.WinForms.Internal.IDataArrayEx target,int targetIndex,int count,bool showIncomplete,int periods)
		{
			if(source==null||!source.HasData)
			{
				for(int i=0; i<count; i++)
				{
					target[targetIndex,i]=1e108;
				}
				return;
			}
			if(periods>0)
			{
				// With 10 periods this is 200/11, about 18.18 percent.
				double percent=200.0/(periods+1);
				ExponentialMovingAverage.CalculateScaled(source,sourceIndex,target,targetIndex,count,showIncomplete,periods,percent);
				return ;
			}
			for(int i=0; i<count; i++)
			{
				target[targetIndex,i]=1e108;
			}
		}


		internal static new void CalculateScaled(DravoTec.WinForms.Internal.IDataArrayEx source,int sourceIndex,DravoTec.WinForms.Internal.IDataArrayEx target,int targetIndex,int count,bool showIncomplete,int periods,double percent)
		{
			int previous=0;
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
				if(percent>0)
				{
					double factor,complement;
					factor=percent/100;
					complement=1-factor;
					int index=0;
					int valid=0;
					// Leading missing values are copied through until the first present value,
					// which becomes the seed output.
					while(index<count)
					{
						target[targetIndex,index]=source[sourceIndex,index];
						if(source[sourceIndex,index]!=1e108)
						{
							previous=index;
							index++;
							valid++;
							break;
						}
						index++;
					}
					for(; index<count; index++)
					{
						// The gap stays missing and previous is not moved, so the next present
						// value blends with the last real output.
						if(source[sourceIndex,index]==1e108)
						{
							target[targetIndex,index]=source[sourceIndex,index];
							continue;
						}
						// With factor 0.1818, a value of 21 and a previous output of 10, the
						// result is about 12.0.
						target[targetIndex,index]=source[sourceIndex,index]*factor+complement*target[targetIndex,previous];
						// The previous output is blanked only after it has fed the blend above;
						// blanking it first would corrupt this result.
						if(!showIncomplete&&valid<periods)
						{
							target[targetIndex,previous]=1e108;
						}
						valid++;
						previous=index;
					}
					// Also hides the final output when the series never reached periods present
					// values.
					if(!showIncomplete&&valid<periods)
					{
						target[targetIndex,previous]=1e108;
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
			else
			{
				for(int i=0; i<count; i++)
				{
					target[targetIndex,i]=1e108;
				}
			}
		}
	}
}
