/*
 * Adapts any WinForms control to the ICategory interface so a category bar can show it as a
 * category's client area. The bar drives it through Activate, which parents and shows the control
 * when the Activated state bit is set, and otherwise hides, collapses and detaches it. The active
 * flag set there decides whether later Bounds assignments reach the control. Painting, font, flags
 * and size updates are left to the control itself, and enumerating the host yields no items.
 */
using System;
using DravoTec.WinForms.CategBar.Internal;
using System.Drawing;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.CategBar;
using System.Windows.Forms;
using System.Collections;

namespace DravoTec.WinForms.Financial 
{
	public class CategoryClientControlHost : ICategory, IEnumerable, IEnumerator
	{
		private Rectangle bounds;
		private ICategoryBarPainter painter;
		private Control control;
		private Category category;
		private bool active;
		public CategoryClientControlHost(Control control)
		{
			this.control = control;
		}

		Rectangle ICategory.Bounds
		{ 
			get
			{
			
				return this.bounds;
			
			} 
			set
			{
				this.bounds = value;
				// Bounds given while inactive are only stored; they reach the control on the next
				// assignment made while active.
				if (this.active)
				{
					this.control.Bounds = value;
				}
			}
		}

		Font ICategory.Font
		{ 
			get
			{
			
				return null;
			
			}
		}

		void ICategory.Paint(IGraphicsEx graphics, Rectangle rectangle, ColorButton colorButton)
		{
		}

		CategoryFlags ICategory.Flags
		{ 
			get
			{
			
				return CategoryFlags.None;
			
			}
		}

		ICategoryBarPainter ICategory.Painter
		{ 
			get
			{
			
				return this.painter;
			
			} 
			set
			{
			
				this.painter = value;
			
			}
		}

		void ICategory.Activate(ICategoryBar bar, CategoryStates states, bool redraw)
		{
			Control parent;
				parent = null;
			if ((states & CategoryStates.Activated) != 0)
			{
				this.active = true;
				parent = bar.Control;
				if (parent != null)
				{
					parent.Controls.Add(this.control);
					this.control.Visible = true;
				}
				return;
			}
			this.active = false;
			this.control.Visible = false;
			this.control.Size = new Size(0, 0);
			if (this.control.Parent != null)
			{
				this.control.Parent.Controls.Remove(this.control);
			}
		}

		Size ICategory.CalcMinSize(IGraphicsEx graphics)
		{
			// Fixed minimum of 40 wide by 100 high, whatever the hosted control's own size.
			return new Size(40, 100);
		}

		Category ICategory.Category
		{ 
			get
			{
			
				return this.category;
			
			} 
			set
			{
			
				this.category = value;
			
			}
		}

		void ICategory.UpdateSize()
		{
		}

		/// <summary>
		/// The host is its own enumerator and MoveNext always returns false, so a foreach over it
		/// ends at once.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
		
			return this;
		
		}

		void IEnumerator.Reset()
		{
		}

		object IEnumerator.Current
		{ 
			get
			{
			
				return null;
			
			}
		}

		bool IEnumerator.MoveNext()
		{
		
			return false;
		
		}

	}
}
