// A stand-in for the Janus Windows Forms controls (no package serves them): the context menu,
// its commands and the edit controls that the grid's forms are built from, on Windows Forms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Janus.Windows.UI
{
	public enum InheritableBoolean { Default, True, False }
	public enum VisualStyle { Standard, Office2003 }
	public enum Appearance { Normal, FlatBorderless }
	public enum BorderStyle { Default, Sunken }
}

namespace Janus.Windows.UI.Dock
{
	public enum PanelVisualStyle { Standard, OfficeXP, VS2005 }
}

namespace Janus.Windows.UI.CommandBars
{
	using Janus.Windows.UI;

	public enum CommandType { Command, Separator }

	public class CommandEventArgs : EventArgs
	{
		public CommandEventArgs(UICommand command) { Command = command; }
		public UICommand Command { get; private set; }
	}

	public delegate void CommandEventHandler(object sender, CommandEventArgs e);

	/// <summary>A menu command; new commands are enabled and visible.</summary>
	public class UICommand
	{
		public UICommand(string key, string text) : this(key, text, CommandType.Command) { }

		public UICommand(string key, string text, CommandType commandType)
		{
			Key = key;
			Text = text;
			CommandType = commandType;
		}

		public string Key { get; set; }
		public string Text { get; set; }
		public CommandType CommandType { get; set; }
		public InheritableBoolean Enabled { get; set; } = InheritableBoolean.True;
		public InheritableBoolean Visible { get; set; } = InheritableBoolean.True;
		public InheritableBoolean Checked { get; set; } = InheritableBoolean.False;

		public event CommandEventHandler Click;

		internal void OnClick(CommandEventArgs e)
		{
			if (Click != null) Click(this, e);
		}
	}

	/// <summary>A popup menu at the mouse with an item per command.</summary>
	public class UIContextMenu : ContextMenuStrip
	{
		public List<UICommand> Commands { get; } = new List<UICommand>();

		public event CommandEventHandler CommandClick;

		/// <summary>
		/// Enabled and Visible are not read here, so a disabled or hidden command still shows as a
		/// live item, unlike Janus, which greys out or hides it.
		/// </summary>
		public void Show(Control control)
		{
			Items.Clear();
			foreach (UICommand command in Commands)
			{
				if (command.CommandType == CommandType.Separator)
				{
					Items.Add(new ToolStripSeparator());
					continue;
				}
				UICommand clicked = command;
				ToolStripMenuItem item = new ToolStripMenuItem(command.Text);
				item.Checked = command.Checked == InheritableBoolean.True;
				item.Click += delegate
				{
					CommandEventArgs e = new CommandEventArgs(clicked);
					clicked.OnClick(e);
					if (CommandClick != null) CommandClick(this, e);
				};
				Items.Add(item);
			}
			Show(control, control.PointToClient(Control.MousePosition));
		}
	}
}

namespace Janus.Windows.EditControls
{
	public enum BackgroundStyle { Default, Panel, ControlGroupPanel }
	public enum FrameStyle { Default, None }
	public enum ComboStyle { Combo, DropDownList }

	public class UIGroupBox : GroupBox, ISupportInitialize
	{
		public BackgroundStyle BackgroundStyle { get; set; }
		public FrameStyle FrameStyle { get; set; }
		public Janus.Windows.UI.Dock.PanelVisualStyle VisualStyle { get; set; }

		public void BeginInit() { }
		public void EndInit() { }

		protected override void OnPaint(PaintEventArgs e)
		{
			if (FrameStyle != FrameStyle.None) base.OnPaint(e);
		}
	}

	public class UIButton : Button
	{
		/// <summary>
		/// VisualStyle and Appearance are only stored and change nothing that is drawn, unlike
		/// Janus, where they set the button's look.
		/// </summary>
		public Janus.Windows.UI.VisualStyle VisualStyle { get; set; }
		public Janus.Windows.UI.Appearance Appearance { get; set; }
	}

	public class UIComboBoxItem
	{
		public UIComboBoxItem(object value) { Value = value; }
		public object Value { get; set; }
		public override string ToString() { return Convert.ToString(Value); }
	}

	public class UIComboBoxItemCollection
	{
		private readonly ComboBox.ObjectCollection _items;
		internal UIComboBoxItemCollection(ComboBox.ObjectCollection items) { _items = items; }

		public UIComboBoxItem Add(object value)
		{
			UIComboBoxItem item = new UIComboBoxItem(value);
			_items.Add(item);
			return item;
		}
	}

	public class UIComboBox : ComboBox
	{
		public UIComboBox() { Items = new UIComboBoxItemCollection(base.Items); }

		public Janus.Windows.UI.BorderStyle BorderStyle { get; set; }
		public new UIComboBoxItemCollection Items { get; private set; }
		public new UIComboBoxItem SelectedItem { get { return (UIComboBoxItem)base.SelectedItem; } }

		public ComboStyle ComboStyle
		{
			get { return DropDownStyle == ComboBoxStyle.DropDownList ? ComboStyle.DropDownList : ComboStyle.Combo; }
			set { DropDownStyle = value == ComboStyle.DropDownList ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown; }
		}
	}
}

namespace Janus.Windows.GridEX.EditControls
{
	public class EditBox : TextBox
	{
		public Size AutoScrollMargin { get; set; }
		public Size AutoScrollMinSize { get; set; }

		public Janus.Windows.GridEX.TextAlignment TextAlignment
		{
			get { return (Janus.Windows.GridEX.TextAlignment)TextAlign; }
			set { TextAlign = (HorizontalAlignment)value; }
		}
	}
}
