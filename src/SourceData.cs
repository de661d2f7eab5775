/*
 * Names the five price and volume inputs with negative values from -5 to -1.
 */
namespace DravoTec.WinForms.Financial
{
	public enum SourceData
	{
		LowPrice	=	-5,
		OpenPrice	=	-4,
		ClosePrice	=	-3,
		HighPrice	=	-2,
		Volume		=	-1
	}
}
