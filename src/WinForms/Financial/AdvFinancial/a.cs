using DravoTec.WinForms.Financial;
using System.Runtime.CompilerServices;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial
{
	internal interface IChartDataSource
	{
		 int ItemCount { get; }
		 int SeriesCount { get; }
		 IDataArray PrimaryData { get; }
		 IDataArray SecondaryData { get; }
		 bool IsVisible { get; }
		 ILabelCollection GetLabels();
	}
}
