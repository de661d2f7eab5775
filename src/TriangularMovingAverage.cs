using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Financial.Internal;

namespace DravoTec.WinForms.Financial
{
	/// <summary>
	/// Specifies the series to use for calculating a tringular moving average study.
	/// </summary>
	[Study("tma", AnalyticalStudy.TriangularMovingAverage)]
	public class TriangularMovingAverage : SimpleMovingAverage
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="T:DravoTec.WinForms.Financial.TriangularMovingAverage"></see> class with its default settings.
		///</summary>
		public TriangularMovingAverage()
		{
			this.PeriodCount=10;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="T:DravoTec.WinForms.Financial.TriangularMovingAverage"></see> class with the specified number of periods.
		///</summary>
		/// <param name="periods">The number of periods to include in the average.</param>
		public TriangularMovingAverage(int periods) : base(periods)
		{
		}
		/// <summary>
		/// Specifies the Periods default value.
		/// </summary>
		internal override int DefaultPeriods
		{
			get
			{
				return 10;
			}
		}


		internal override void CalculateAverage(DravoTec.WinForms.Internal.IDataArrayEx source,int sourceIndex,
			DravoTec.WinForms.Internal.IDataArrayEx target,int targetIndex,int count,bool showIncomplete,int periods)
		{
			CalculateSimple(source,sourceIndex,target,targetIndex,count,showIncomplete,periods);
		}


		internal static new void CalculateSimple(DravoTec.WinForms.Internal.IDataArrayEx source,int sourceIndex,DravoTec.WinForms.Internal.IDataArrayEx target,
			int targetIndex,int count,bool showIncomplete,int periods)
		{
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
				int half;
				if(periods<=0)
				{
					for(int i=0; i<count; i++)
					{
						target[targetIndex,i]=1e108;
					}
					return;
				}
				bool odd;
				// Two passes with windows half and half+1 (even) or half and half (odd) give a
				// total span of periods. For example, 10 gives 5 then 6, and 9 gives 5 then 5.
				half=periods/2;
				odd=(periods%2)!=0;
				if(odd)
				{
					half++;
				}
				IDataArrayEx averageArray;
				// This is a one-series scratch buffer of count points holding the first-pass
				// average.
				averageArray=FinancialChartData.CreateDataArray(target.Data,1,count);
				SimpleMovingAverage.CalculateSimple(source,sourceIndex,averageArray,0,count,showIncomplete,half);
				if(!odd)
				{
					half++;
				}
				SimpleMovingAverage.CalculateSimple(averageArray,0,target,targetIndex,count,showIncomplete,half);
				// The scratch buffer is cleared once the second pass has read it into target.
				averageArray.Clear();
				averageArray=null;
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
