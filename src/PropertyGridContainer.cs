/*
 * Hosts a PropertyGridEx placed at (-15,-1) and, on each non-empty resize, sized 17 wider and 2
 * taller than the client area, so 15 pixels on its left, 2 on its right and 1 at top and bottom
 * fall outside the visible area.
 */
using System;
using System.ComponentModel;
using DravoTec.WinForms.Financial.Internal;
using System.Windows.Forms;
using System.Drawing;

namespace DravoTec.WinForms.Financial 
{
	[ToolboxItem(false)]
	public class PropertyGridContainer : Control
	{
		private PropertyGridEx propertyGrid;
		public PropertyGridContainer()
		{
			this.propertyGrid = new PropertyGridEx();
			this.propertyGrid.Location = new Point(-15, -1);
			this.propertyGrid.Size = new Size(0, 0);
			this.propertyGrid.Visible = true;
			Controls.Add(this.propertyGrid);
		}

		protected override void OnResize(EventArgs e)
		{
			if (ClientSize.IsEmpty)
			{
				return;
			}
			Size clientSize;
				clientSize = ClientSize;
			clientSize.Width += 17;
			clientSize.Height += 2;
			this.propertyGrid.Size = clientSize;
		}

		public PropertyGridEx PropertyGrid
		{ 
			get
			{
			
				return this.propertyGrid;
			
			}
		}
		
	}
}
