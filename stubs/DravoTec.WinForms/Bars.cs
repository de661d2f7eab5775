// Stand-in for the chart core (DravoTec.WinForms): dockable bars - a bar's window docked at an edge of the chart.
using System.Windows.Forms;

namespace DravoTec.WinForms
{
	public enum DockArea
	{
		None,
		Left,
		Top,
		Right,
		Bottom
	}

	public interface IDockableBar
	{
		Control Control { get; }
		DockArea Dock { get; set; }
		bool Visible { get; set; }
		int ZOrder { get; set; }
	}

	public class DockableBar : IDockableBar
	{
		Control control;
		DockArea dock;
		bool visible;

		public DockableBar()
		{
			dock = DefaultDock;
			visible = DefaultVisible;
		}

		protected virtual bool DefaultVisible { get { return true; } }
		protected virtual DockArea DefaultDock { get { return DockArea.Left; } }

		public int ZOrder { get; set; }

		public DockArea Dock
		{
			get { return dock; }
			set
			{
				dock = value;
				if (control != null)
					control.Dock = ToDockStyle(value);
			}
		}

		public virtual bool Visible
		{
			get { return visible; }
			set
			{
				visible = value;
				if (control != null)
					control.Visible = value;
			}
		}

		// The bar's window, made on first use.
		protected internal Control Window
		{
			get
			{
				if (control == null)
				{
					control = CreateControl();
					control.Dock = ToDockStyle(dock);
					control.Visible = visible;
				}
				return control;
			}
		}

		protected virtual Control CreateControl()
		{
			return new Panel { Width = 150 };
		}

		Control IDockableBar.Control { get { return Window; } }

		internal static DockStyle ToDockStyle(DockArea area)
		{
			switch (area)
			{
				case DockArea.Left: return DockStyle.Left;
				case DockArea.Top: return DockStyle.Top;
				case DockArea.Right: return DockStyle.Right;
				case DockArea.Bottom: return DockStyle.Bottom;
			}
			return DockStyle.None;
		}
	}
}
