/*
 * Declares what a chart reads from its data: item and series counts, primary and secondary data
 * arrays, whether X values exist, and the labels.
 */
using DravoTec.WinForms.Financial;
using System.Runtime.CompilerServices;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial
{
	internal interface IChartDataSource
	{
		 int ItemCount();
		 int SeriesCount();
		 IDataArray PrimaryData();
		 IDataArray SecondaryData();
		 bool HasXValues();
		 ILabelCollection GetLabels();
	}
}
