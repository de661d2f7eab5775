// Stand-in for the chart core (DravoTec.WinForms): the chart's designer, whose action list a linked extension refreshes.
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	[Designer(typeof(ChartDesigner))]
	public partial class Chart
	{
	}
}

namespace DravoTec.WinForms.Internal
{
	public class ChartDesigner : ControlDesigner
	{
		public void RefreshActionList()
		{
			DesignerActionUIService service = GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
			if (service != null)
			{
				service.Refresh(Component);
			}
		}
	}
}
