using System;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Financial.Internal;

namespace DravoTec.WinForms.Financial
{
	/// <summary>
	/// Specifies the series to use for calculating a weighted moving average study.
	/// </summary>
	[Study("wma", AnalyticalStudy.WeightedMovingAverage)]
	public class WeightedMovingAverage : SimpleMovingAverage
	{
		private int[] weights;

		/// <summary>
		/// True while the weights are the generated 1..Periods. Custom weights keep this false and
		/// survive period changes.
		/// </summary>
		private bool defaultWeights;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:DravoTec.WinForms.Financial.WeightedMovingAverage"></see> class with its default settings.
		///</summary>
		public WeightedMovingAverage()
		{
			this.PeriodCount=10;
			this.CreateDefaultWeights();
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="T:DravoTec.WinForms.Financial.WeightedMovingAverage"></see> class with the specified number of periods.
		///</summary>
		/// <param name="periods">The number of periods to include in the average.</param>
		public WeightedMovingAverage(int periods) : base(periods)
		{
			if((periods)<=0) throw new System.Exception("Invalid Arg");
			this.CreateDefaultWeights();
		}

		/// <summary>
		/// Weights grow linearly and the newest point gets the largest. With Periods 3 the weights
		/// are 1, 2, 3, and the newest point gets 3.
		/// </summary>
		private void CreateDefaultWeights()
		{
			this.weights=new int[this.Periods];
			for(int i=0; i<this.Periods; i++)
			{
				this.weights[i]=i+1;
			}
			this.defaultWeights=true;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="T:DravoTec.WinForms.Financial.WeightedMovingAverage"></see> class with the specified weights.
		///</summary>
		/// <param name="weights">Specifies the weights to use for the average. The length of the weights array determines the number of Periods to use for calculating the average.</param>
		public WeightedMovingAverage(int[] weights)
		{
			if((weights)==null||(weights.Length==0)) throw new System.Exception("Invalid Arg");
			// Cloned, so later changes to the caller's array do not alter the average.
			this.weights=(int[])(weights.Clone());
			this.defaultWeights=false;
			this.PeriodCount=this.weights.Length;
		}

		internal override int DefaultPeriods
		{
			get
			{
				return 10;
			}
		}

		internal override void SerializeCore(bool saving,DravoTec.WinForms.Internal.IPersistBase persist)
		{
			base.SerializeCore(saving,persist);
			// Weights are stored only when custom; default weights are rebuilt from Periods.
			persist.Serialize("DefaultWeights",ref this.defaultWeights,true);
			if(!this.defaultWeights)
				this.weights=(int[])persist.Serialize("Weights",this.weights,null,ObjFlags.None);
		}


		internal override void CalculateAverage(DravoTec.WinForms.Internal.IDataArrayEx source,int sourceIndex,DravoTec.WinForms.Internal.IDataArrayEx target,int targetIndex,int count,bool showIncomplete,int periods)
		{
			// Default weights are rebuilt whenever their length differs from periods. Custom
			// weights are replaced by defaults only when shorter; a longer array uses its first
			// periods entries.
			if((this.defaultWeights&&this.weights.Length!=periods)||this.weights.Length<periods)
			{
				this.CreateDefaultWeights();
			}
			WeightedMovingAverage.CalculateWeighted(source,sourceIndex,target,targetIndex,count,showIncomplete,periods,this.weights);
		}


		/// <summary>
		/// Gets/Sets the number of periods to include in the weighted moving average.
		/// </summary>
		[System.ComponentModel.DefaultValue(10)]
		new public int Periods
		{
			get
			{
				return base.Periods;
			}
			set
			{
				bool hadDefaultWeights=this.defaultWeights;
				base.Periods=value;
				// Custom weights are kept when Periods changes. Default weights are rebuilt for
				// any positive value.
				if(hadDefaultWeights&&value>0)
				{
					this.CreateDefaultWeights();
				}
			}
		}

		internal static void CalculateWeighted(DravoTec.WinForms.Internal.IDataArrayEx source,int sourceIndex,
			DravoTec.WinForms.Internal.IDataArrayEx target,int targetIndex,int count,bool showIncomplete,
			int periods,int[] weights)
		{
			double total=0;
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
				if(periods<=0)
				{
					for(int i=0; i<count; i++)
					{
						target[targetIndex,i]=1e108;
					}
					return;
				}
				int skipped=0;
				int index;
				// Warm-up covers the first periods - 1 known points, extended by each missing one.
				// With showIncomplete it shows the plain unweighted mean so far; 4 and 6 give 5.
				for(index=0; index<periods-1+skipped&&index<count; index++)
				{
					if(source[sourceIndex,index]==1e108)
					{
						target[targetIndex,index]=1e108;
						skipped++;
						continue;
					}
					total+=source[sourceIndex,index];
					if(showIncomplete)
					{
						target[targetIndex,index]=total/(index+1-skipped);
					}
					else
					{
						target[targetIndex,index]=1e108;
					}
				}
				total=0;
				// The divisor is the sum of the first periods weights; default weights for 3
				// periods sum to 6.
				for(int n=0; n<periods; n++)
				{
					total+=weights[n];
				}
				for(; index<count; index++)
				{
					if(source[sourceIndex,index]==1e108)
					{
						target[targetIndex,index]=1e108;
						continue;
					}
					skipped=0;
					target[targetIndex,index]=0;
					int n=periods-1;
					// Walks back from the newest point, skipping missing ones, so each weight
					// lands on a known value. Values 1, 2, 3 with weights 1, 2, 3 give 14 / 6,
					// about 2.33.
					while(n>=0)
					{
						int position=index-skipped-(periods-n-1);
						if(source[sourceIndex,position]!=1e108)
						{
							target[targetIndex,index]+=source[sourceIndex,position]*weights[n];
							n--;
						}
						else
						{
							skipped++;
						}
					}
					// A non-positive weight sum gives missing instead of a division.
					if(total>0)
					{
						target[targetIndex,index]/=total;
					}
					else
					{
						target[targetIndex,index]=1e108;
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
