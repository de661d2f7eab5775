// Stand-in for the chart core (DravoTec.WinForms): commands - the command collection, its resource merge, menus, and the toolbar.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Internal
{
	public interface ICommand
	{
		int ID { get; }
		string Text { get; }
	}

	[Flags]
	public enum CommandMenuFlags
	{
		None = 0
	}

	public class CommandsEventArgs : EventArgs
	{
		public CommandsEventArgs(int nID, int nID2)
		{
			this.nID = nID;
			this.nID2 = nID2;
		}

		public readonly int nID;
		public readonly int nID2;
	}

	public delegate void CommandsEventHandler(object sender, CommandsEventArgs e, ref bool handled);

	public interface ICommandCollection
	{
		bool IgnoreDirty { get; set; }
		void Remove(int id);
		int Merge(ResourceSet resources, int count);
		void OnCommandChange(object sender, int id, int subId, int index, int flags);
		int GetCommandIndexFromID(int id);
		void ShowCommandMenu(ICommand command, int alignment, object owner, Point location, object reserved, CommandMenuFlags flags, object handler);
	}
}

namespace DravoTec.WinForms
{
	public enum CommandId
	{
		Copy = 29513,
		Print = 29457,
		Palette = 29442,
		Gallery = 29467,
		View3D = 29517,
		Rotate = 29518,
		Zoom = 29522,
		DataEditor = 29453,
		LegendBox = 29456,
		Properties = 29558,
		PaletteColors = 29468,
		ChartMenu = 29474,
		FirstGalleryType = 29481,
		LastGalleryType = 29500
	}

	// Button: a click runs the command. Selector: its drop-down is a choice; picking an item runs this command with the item
	// as sub-command (a sub-command id, or for a colour list the colour's index).
	public enum CommandStyle
	{
		Button,
		Selector,
		ColorList
	}

	public class Command : ICommand
	{
		readonly int id;
		string text;
		bool enabled = true, isChecked;
		internal CommandCollection Owner;

		public Command(int id, string text)
		{
			this.id = id;
			this.text = text;
		}

		public int ID { get { return id; } }
		public List<int> SubCommands { get; } = new List<int>();
		public CommandStyle Style { get; set; }

		public string Text
		{
			get { return text; }
			set { if (text != value) { text = value; Changed(); } }
		}

		public bool Enabled
		{
			get { return enabled; }
			set { if (enabled != value) { enabled = value; Changed(); } }
		}

		// Checking an item of a selector unchecks the other items: one choice at a time.
		public bool Checked
		{
			get { return isChecked; }
			set
			{
				if (isChecked == value)
					return;
				isChecked = value;
				if (value && Owner != null)
					Owner.UncheckOthers(this);
				Changed();
			}
		}

		void Changed()
		{
			if (Owner != null)
				Owner.SetDirty();
		}
	}

	public delegate void CommandUIEventHandler(object sender, CommandUIEventArgs e);

	public class CommandUIEventArgs : EventArgs
	{
		public CommandUIEventArgs(int commandId, int subCommandId)
		{
			CommandId = commandId;
			SubCommandId = subCommandId;
		}

		public int CommandId { get; }
		public int SubCommandId { get; }
	}

	public class CommandCollection : ICommandCollection, IEnumerable
	{
		readonly List<Command> list = new List<Command>();
		bool ignoreDirty, dirty;

		// Raised when a command changed (outside IgnoreDirty); the toolbar shows the new states.
		public event EventHandler CommandChanged;
		// Runs a command: id, sub-command (0 for none).
		internal Action<int, int> Execute;
		internal Func<Color[]> PaletteColors;

		public Command this[int id]
		{
			get
			{
				int index = GetCommandIndexFromID(id);
				return index < 0 ? null : list[index];
			}
		}

		public int Count { get { return list.Count; } }

		public Command GetCommandAt(int index)
		{
			return index >= 0 && index < list.Count ? list[index] : null;
		}

		public Command Add(int id, string text, params int[] subCommands)
		{
			Remove(id);
			Command c = new Command(id, text) { Owner = this };
			c.SubCommands.AddRange(subCommands);
			list.Add(c);
			SetDirty();
			return c;
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}

		public bool IgnoreDirty
		{
			get { return ignoreDirty; }
			set
			{
				ignoreDirty = value;
				if (!value && dirty)
					SetDirty();
			}
		}

		internal void SetDirty()
		{
			dirty = true;
			if (ignoreDirty)
				return;
			dirty = false;
			CommandChanged?.Invoke(this, EventArgs.Empty);
		}

		internal void UncheckOthers(Command c)
		{
			foreach (Command selector in list)
				if (selector.Style == CommandStyle.Selector && selector.SubCommands.Contains(c.ID))
					foreach (int id in selector.SubCommands)
					{
						Command other = id != c.ID ? this[id] : null;
						if (other != null)
							other.Checked = false;
					}
		}

		public void Remove(int id)
		{
			int index = GetCommandIndexFromID(id);
			if (index < 0)
				return;
			list[index].Owner = null;
			list.RemoveAt(index);
			SetDirty();
		}

		// Reads commands 0..count-1 from the resource set: "Command<i>" the text, "Command<i>.SubCommands" the comma-separated
		// indices of its drop-down items (-1: a separator), "Command<i>.Selector" true for a choice list. Their ids are
		// base+i, with base the first id above the commands already here; returns base.
		public int Merge(ResourceSet resources, int count)
		{
			if (resources == null)
				throw new ArgumentNullException(nameof(resources));
			int baseId = 1;
			foreach (Command c in list)
				baseId = Math.Max(baseId, c.ID + 1);
			for (int i = 0; i < count; i++)
			{
				string key = "Command" + i.ToString(CultureInfo.InvariantCulture);
				Command c = Add(baseId + i, resources.GetString(key) ?? "");
				string subs = resources.GetString(key + ".SubCommands");
				if (!string.IsNullOrEmpty(subs))
					foreach (string s in subs.Split(','))
					{
						int j = int.Parse(s.Trim(), CultureInfo.InvariantCulture);
						c.SubCommands.Add(j < 0 ? -1 : baseId + j);
					}
				bool selector;
				if (bool.TryParse(resources.GetString(key + ".Selector"), out selector) && selector)
					c.Style = CommandStyle.Selector;
			}
			return baseId;
		}

		public void OnCommandChange(object sender, int id, int subId, int index, int flags)
		{
			SetDirty();
		}

		public int GetCommandIndexFromID(int id)
		{
			for (int i = 0; i < list.Count; i++)
				if (list[i].ID == id)
					return i;
			return -1;
		}

		// A context menu of the command's drop-down items at location (in owner's coordinates). The handler, when it is a
		// CommandsEventHandler, gets the choice first; unless it handles it the command runs (Chart.InternalCommand).
		public void ShowCommandMenu(ICommand command, int alignment, object owner, Point location, object reserved, CommandMenuFlags flags, object handler)
		{
			Command c = command as Command ?? this[command.ID];
			Control control = owner as Control;
			if (c == null || control == null)
				return;
			ContextMenuStrip menu = new ContextMenuStrip();
			menu.Items.AddRange(CreateMenuItems(c, handler as CommandsEventHandler).ToArray());
			menu.Closed += (s, e) => control.BeginInvoke((MethodInvoker)menu.Dispose);
			if (menu.Items.Count > 0)
				menu.Show(control, location);
		}

		// The drop-down items of a command, built from its current sub-commands and states.
		internal List<ToolStripItem> CreateMenuItems(Command c, CommandsEventHandler handler)
		{
			List<ToolStripItem> items = new List<ToolStripItem>();
			if (c.Style == CommandStyle.ColorList)
			{
				Color[] colors = PaletteColors != null ? PaletteColors() : new Color[0];
				for (int i = 0; i < colors.Length; i++)
				{
					int index = i;
					Bitmap swatch = new Bitmap(16, 16);
					using (Graphics g = Graphics.FromImage(swatch))
					using (Brush b = new SolidBrush(colors[i]))
					{
						g.FillRectangle(b, 1, 1, 14, 14);
						g.DrawRectangle(Pens.Gray, 1, 1, 13, 13);
					}
					items.Add(new ToolStripMenuItem(colors[i].IsNamedColor ? colors[i].Name : "#" + (colors[i].ToArgb() & 0xFFFFFF).ToString("X6"), swatch, (s, e) => Run(c.ID, index, handler)));
				}
				return items;
			}
			foreach (int id in c.SubCommands)
			{
				Command sub = id < 0 ? null : this[id];
				if (sub == null)
				{
					if (id < 0 && items.Count > 0 && !(items[items.Count - 1] is ToolStripSeparator))
						items.Add(new ToolStripSeparator());
					continue;
				}
				ToolStripMenuItem item = new ToolStripMenuItem(sub.Text) { Enabled = sub.Enabled, Checked = sub.Checked };
				if (sub.SubCommands.Count > 0 || sub.Style == CommandStyle.ColorList)
					item.DropDownItems.AddRange(CreateMenuItems(sub, handler).ToArray());
				else if (c.Style == CommandStyle.Selector)
					item.Click += (s, e) => Run(c.ID, sub.ID, handler);
				else
					item.Click += (s, e) => Run(sub.ID, 0, handler);
				items.Add(item);
			}
			if (items.Count > 0 && items[items.Count - 1] is ToolStripSeparator)
				items.RemoveAt(items.Count - 1);
			return items;
		}

		void Run(int id, int subId, CommandsEventHandler handler)
		{
			bool handled = false;
			if (handler != null)
				handler(this, new CommandsEventArgs(id, subId), ref handled);
			if (!handled && Execute != null)
				Execute(id, subId);
		}
	}

	public interface IToolBar
	{
		void Init(int[] commands);
		ICollection Items { get; }
	}

	public class ToolBarItem
	{
		public ToolBarItem(int commandId)
		{
			CommandId = commandId;
		}

		public int CommandId { get; }
	}

	// The chart's toolbar: a strip docked at the top with a button per command id (-1: a separator), a drop-down button
	// for a command with sub-commands; a click runs the command.
	public class ChartToolBar : ToolStrip, IToolBar
	{
		readonly CommandCollection commands;
		readonly List<ToolBarItem> items = new List<ToolBarItem>();

		public ChartToolBar(CommandCollection commands)
		{
			this.commands = commands;
			Dock = DockStyle.Top;
			GripStyle = ToolStripGripStyle.Hidden;
			LayoutStyle = ToolStripLayoutStyle.Flow;
			commands.CommandChanged += (s, e) => UpdateStates();
		}

		ICollection IToolBar.Items { get { return items; } }

		public void Init(int[] ids)
		{
			items.Clear();
			foreach (int id in ids ?? new int[0])
				items.Add(new ToolBarItem(id));
			Rebuild();
		}

		void Rebuild()
		{
			SuspendLayout();
			foreach (ToolStripItem old in new ArrayList(base.Items))
				old.Dispose();
			base.Items.Clear();
			foreach (ToolBarItem item in items)
			{
				Command c = item.CommandId < 0 ? null : commands[item.CommandId];
				if (c == null)
				{
					if (item.CommandId < 0 && base.Items.Count > 0 && !(base.Items[base.Items.Count - 1] is ToolStripSeparator))
						base.Items.Add(new ToolStripSeparator());
					continue;
				}
				ToolStripItem button;
				if (HasDropDown(c))
				{
					ToolStripDropDownButton drop = new ToolStripDropDownButton(c.Text);
					drop.DropDownItems.Add(new ToolStripSeparator());
					drop.DropDownOpening += (s, e) =>
					{
						drop.DropDownItems.Clear();
						drop.DropDownItems.AddRange(commands.CreateMenuItems(c, null).ToArray());
					};
					button = drop;
				}
				else
				{
					int id = c.ID;
					button = new ToolStripButton(c.Text, null, (s, e) => commands.Execute?.Invoke(id, 0));
				}
				button.DisplayStyle = ToolStripItemDisplayStyle.Text;
				button.Tag = c;
				base.Items.Add(button);
			}
			ResumeLayout();
			UpdateStates();
		}

		static bool HasDropDown(Command c)
		{
			return c.SubCommands.Count > 0 || c.Style == CommandStyle.ColorList;
		}

		// Shows the commands' states; a command that gained or lost its drop-down gets a new button.
		void UpdateStates()
		{
			foreach (ToolStripItem button in base.Items)
			{
				Command c = button.Tag as Command;
				if (c == null)
					continue;
				if (HasDropDown(c) != button is ToolStripDropDownButton || commands[c.ID] != c)
				{
					Rebuild();
					return;
				}
				button.Text = c.Text;
				button.Enabled = c.Enabled;
				ToolStripButton b = button as ToolStripButton;
				if (b != null)
					b.Checked = c.Checked;
			}
		}
	}
}
