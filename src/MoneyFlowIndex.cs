/*
 * Computes the Money Flow Index study from high, low, close and volume columns. The value 1e108
 * marks a point with no value, both in the input and in the output. ComputeMoneyFlow builds a
 * scratch array that holds the typical price and its positive and negative flows. A warm-up pass
 * sums the first valid flows, and a sliding pass then keeps a running sum over a fixed number of
 * valid points. Each output value is 100 - 100 / (1 + positive / negative).
 */
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.ComponentModel;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Financial.Internal;

namespace DravoTec.WinForms.Financial
{
	/// <summary>
	/// The <see cref="MoneyFlowIndex"/> class is an <see cref="Study"/>
	/// that measures the advantage of buyers over sellers by
	/// making several comparisons and calculating a ratio from 0 to 100.
	/// </summary>
	[Study("mfi", AnalyticalStudy.MoneyFlowIndex, GoodSourceDataFlags.Low | 
		GoodSourceDataFlags.High | GoodSourceDataFlags.Close | GoodSourceDataFlags.Volume)]
	public class MoneyFlowIndex : HighLowCloseVolumeStudy
	{
		private int m_periods = DefaultPeriods;
		private const int DefaultPeriods = 10;
		/// <summary>
		/// This value marks a missing point. Each input column is tested against it, and it is
		/// written wherever no result can be produced.
		/// </summary>
		private const double HiddenValue = 1e108;

		/// <summary>
		/// Initializes a new instance of a <see cref="MoneyFlowIndex"/> class.
		/// </summary>
		public MoneyFlowIndex()
		{
		}

		/// <summary>
		/// Initializes a new instance of a <see cref="MoneyFlowIndex"/> class.
		/// </summary>
		/// <param name="periods">The number of periods.</param>
		public MoneyFlowIndex(int periods)
		{
			m_periods = periods;
		}

		internal override void SerializeCore(bool isWriting, IPersistBase persist)
		{
			base.SerializeCore(isWriting, persist);
			// The period count is saved under the key "Period", with 10 as its default.
			persist.Serialize("Period", ref m_periods, MoneyFlowIndex.DefaultPeriods);
		}

		internal override void CalculateVolumeStudy(IDataArrayEx data, int highCol, 
			int lowCol, int closeCol, int volumeCol, IDataArrayEx result, 
			int resultCol, int count, bool showIncompleteResult)
		{
			MoneyFlowIndex.ComputeMoneyFlow(data, highCol, lowCol, closeCol, volumeCol, 
				result, resultCol, count, showIncompleteResult, m_periods);
		}

		/// <summary>
		/// Returns or sets the number of periods.
		/// </summary>
		/// <remarks>
		/// This property returns or sets the number of periods over which
		/// the money flow is accumulated.
		/// </remarks>
		[DefaultValue(DefaultPeriods)]
		public int Periods
		{
			get
			{
				return m_periods;
			}
			set
			{
				// Setting the same value again skips Invalidate, so the study is not recomputed
				// for no change.
				if (m_periods == value)
				{
					return;
				}

				m_periods = value;

				Invalidate(true);
			}
		}

		internal static void ComputeMoneyFlow(IDataArrayEx data, int highCol, int lowCol, 
			int closeCol, int volumeCol, IDataArrayEx result, int resultCol, 
			int count, bool showIncompleteResult, int periods)
		{
			double positiveFlow;
			double negativeFlow;
			double priorPrice;
			int i;
			int first;
			int fullStart;
			IDataArrayEx typicalPrice;

			// With no data, or with fewer series than the volume column needs, every result point
			// is marked hidden.
			if ((data == null) || (!data.HasData) || (data.Data.Series <= volumeCol))
			{
				for (i = 0; i < count; i++)
				{
					result[resultCol, i] = HiddenValue;
				}
				return;
			}

			// The scratch array has three rows: row 0 is the typical price, row 1 the positive
			// money flow and row 2 the negative money flow.
			typicalPrice = FinancialChartData.CreateDataArray(result.Data, 3, count);
			priorPrice = HiddenValue;

			TypicalPrice.CalculateTypicalPrice(data, highCol, lowCol, closeCol, 
				typicalPrice, 0, count);

			// split the raw money flow into positive (row 1) and negative (row 2) parts:
			for (i = 0; i < count; i++)
			{
				// A point missing any input gets hidden flows. priorPrice is not updated for such
				// a point, so the next valid point is compared with the last valid price before
				// the gap.
				if ((data[highCol, i] == HiddenValue) ||
					(data[lowCol, i] == HiddenValue) ||
					(data[closeCol, i] == HiddenValue) ||
					(data[volumeCol, i] == HiddenValue))
				{
					typicalPrice[1, i] = HiddenValue;
					typicalPrice[2, i] = HiddenValue;
				}
				else if (priorPrice == HiddenValue)
				{
					typicalPrice[1, i] = HiddenValue;
					typicalPrice[2, i] = HiddenValue;
					priorPrice = typicalPrice[0, i];
				}
				else
				{
					if (typicalPrice[0, i] > priorPrice)
					{
						// Worked example: a prior price of 10, a typical price of 12 and a volume
						// of 100 give a positive flow of 1200 and a negative flow of 0.
						typicalPrice[1, i] = typicalPrice[0, i] * data[volumeCol, i];
						typicalPrice[2, i] = 0;
					}
					else if (typicalPrice[0, i] < priorPrice)
					{
						typicalPrice[2, i] = typicalPrice[0, i] * data[volumeCol, i];
						typicalPrice[1, i] = 0;
					}
					else
					{
						typicalPrice[1, i] = 0;
						typicalPrice[2, i] = 0;
					}
					priorPrice = typicalPrice[0, i];
				}
			}

			positiveFlow = negativeFlow = 0.0;
			first = 0;

			// accumulate the first periods - 1 valid values:
			for (i = 0; (i < periods + first - 1) && (i < count); i++)
			{
				if ((typicalPrice[1, i] == HiddenValue) || (typicalPrice[2, i] == HiddenValue))
				{
					result[resultCol, i] = HiddenValue;
					first++;
					continue;
				}

				positiveFlow += typicalPrice[1, i];
				negativeFlow += typicalPrice[2, i];

				// During warm-up a value is shown only when partial results are requested and the
				// negative sum is not zero.
				if ((!showIncompleteResult) || (negativeFlow == 0.0))
				{
					result[resultCol, i] = HiddenValue;
					continue;
				}

				result[resultCol, i] = positiveFlow / negativeFlow;
				if (1.0 + result[resultCol, i] == 0.0)
				{
					result[resultCol, i] = HiddenValue;
				}
				else
				{
					// Worked example: a positive sum of 3000 and a negative sum of 1000 give a
					// ratio of 3, and 100 - 100/4 = 75.
					result[resultCol, i] = 100.0 - (100.0 / (1.0 + result[resultCol, i]));
				}
			}

			fullStart = i;
			first = 0;

			for (; i < count; i++)
			{
				if ((typicalPrice[1, i] == HiddenValue) || (typicalPrice[2, i] == HiddenValue))
				{
					result[resultCol, i] = HiddenValue;
					continue;
				}

				// This moves first past any hidden flows, so that first points at the oldest valid
				// point still in the sum.
				while ((first < count) &&
					((typicalPrice[1, first] == HiddenValue) || (typicalPrice[2, first] == HiddenValue)))
				{
					first++;
				}

				positiveFlow += typicalPrice[1, i];
				negativeFlow += typicalPrice[2, i];

				if (negativeFlow == 0.0)
				{
					result[resultCol, i] = HiddenValue;
				}
				else
				{
					result[resultCol, i] = positiveFlow / negativeFlow;
					if (1.0 + result[resultCol, i] == 0.0)
					{
						result[resultCol, i] = HiddenValue;
					}
					else
					{
						result[resultCol, i] = 100.0 - (100.0 / (1.0 + result[resultCol, i]));
					}
				}

				if (i >= fullStart)
				{
					// After a value is written, the oldest valid flow is taken out of the sum.
					// Worked example with periods = 3 and no input gaps: index 0 is hidden, the
					// warm-up sums indices 1 and 2, and at i = 3 the sum covers 1 to 3 before
					// index 1 is removed.
					positiveFlow -= typicalPrice[1, first];
					negativeFlow -= typicalPrice[2, first];
					first++;
				}
			}

			typicalPrice.Clear();
			typicalPrice = null;
		}
	}
}
