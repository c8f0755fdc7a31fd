using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Janus.Windows.UI.CommandBars;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Velletec.Library.Grid.Tests
{
	/// <summary>A Grid on a shown form, with the mouse as a person uses it.</summary>
	public class TestGrid : Grid
	{
		// The stand-in grid's geometry: group-by box, column header, rows, column width.
		public const int GroupByBox = 26, RowHeight = 20, ColumnWidth = 120;

		public TestGrid()
		{
			Form = new Form();
			Form.Size = new Size(900, 600);
			Dock = DockStyle.Fill;
			Form.Controls.Add(this);
			Form.Show();
		}

		public Form Form { get; private set; }

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing) Form.Dispose();
		}

		public void CtrlA() { OnKeyPress(new KeyPressEventArgs((char)1)); }

		public void Mouse(MouseButtons button, int x, int y)
		{
			Drag(button, x, y, x, y);
		}

		public void Drag(MouseButtons button, int x, int y, int toX, int toY)
		{
			OnMouseDown(new MouseEventArgs(button, 1, x, y, 0));
			OnMouseUp(new MouseEventArgs(button, 1, toX, toY, 0));
		}

		/// <summary>Clicks the filter row's cell of the visible column and types the text there.</summary>
		public void TypeFilter(int column, string text)
		{
			Mouse(MouseButtons.Left, column * ColumnWidth + 10, GroupByBox + RowHeight + 10);
			Controls.OfType<TextBox>().Single().Text = text;
		}

		/// <summary>Clicks the cell of the row at a position and the visible column at an index.</summary>
		public void ClickCell(int row, int column, MouseButtons button = MouseButtons.Left)
		{
			Mouse(button, column * ColumnWidth + 10, GroupByBox + RowHeight * (FilterRow != null ? 2 : 1) + row * RowHeight + 10);
		}

		public UIContextMenu Menu
		{
			get { return (UIContextMenu)typeof(Grid).GetField("_menu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this); }
		}

		/// <summary>Right-clicks the cell and clicks the menu item with the text.</summary>
		public void MenuItem(int row, int column, string text)
		{
			ClickCell(row, column, MouseButtons.Right);
			foreach (ToolStripItem item in Menu.Items)
				if (item.Text == text) { item.PerformClick(); return; }
			throw new InvalidOperationException("No menu item " + text);
		}

		public List<string> Texts(int column)
		{
			List<string> texts = new List<string>();
			for (int i = 0; i < RowCount; i++) texts.Add(GetRow(i).Cells[column].Text);
			return texts;
		}
	}

	/// <summary>Answers the modal dialogs and message boxes that open, in turn, and keeps their captions.</summary>
	public class Dialogs
	{
		private readonly Queue<Action<Form>> _answers;
		private readonly Timer _timer = new Timer();
		private readonly HashSet<Form> _seen = new HashSet<Form>();
		public readonly List<string> Captions = new List<string>();

		public Dialogs(params Action<Form>[] answers)
		{
			_answers = new Queue<Action<Form>>(answers);
			_timer.Interval = 100;
			_timer.Tick += delegate
			{
				Form dialog = null;
				foreach (Form f in Application.OpenForms) if (f.Modal && !_seen.Contains(f)) dialog = f;
				if (dialog == null) return;
				_seen.Add(dialog);
				Captions.Add(dialog.Text);
				if (_answers.Count > 0) _answers.Dequeue()(dialog);
				if (_answers.Count == 0) _timer.Stop();
			};
			_timer.Start();
		}

		public static Action<Form> Press(string button)
		{
			return f => Find<Button>(f, b => b.Text.Replace("&", "") == button).PerformClick();
		}

		/// <summary>Types the file name into Mono's file dialog and presses its button.</summary>
		public static Action<Form> ChooseFile(string file, string button)
		{
			return f =>
			{
				Find<ComboBox>(f, c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
				Press(button)(f);
			};
		}

		public static T Find<T>(Control parent, Func<T, bool> match) where T : Control
		{
			foreach (Control c in parent.Controls)
			{
				T found = c as T;
				if (found != null && match(found)) return found;
				found = Find(c, match);
				if (found != null) return found;
			}
			return null;
		}
	}

	public static class Data
	{
		/// <summary>Osoby: Id (Guid key), Nazwisko, Wiek, Pensja, Urodzony, Aktywny.</summary>
		public static DataTable People()
		{
			DataTable table = new DataTable("Osoby");
			table.Columns.Add("Id", typeof(Guid));
			table.Columns.Add("Nazwisko", typeof(string));
			table.Columns.Add("Wiek", typeof(int));
			table.Columns.Add("Pensja", typeof(decimal));
			table.Columns.Add("Urodzony", typeof(DateTime));
			table.Columns.Add("Aktywny", typeof(bool));
			table.PrimaryKey = new[] { table.Columns["Id"] };
			table.Rows.Add(Guid.NewGuid(), "Kowalski", 34, 4200.5m, new DateTime(1990, 3, 12, 8, 30, 0), true);
			table.Rows.Add(Guid.NewGuid(), "Nowak", 28, 3900m, new DateTime(1996, 7, 1), false);
			table.Rows.Add(Guid.NewGuid(), "Kowalczyk", 45, 6100m, new DateTime(1979, 11, 23), true);
			table.Rows.Add(Guid.NewGuid(), "Zając", 34, 3500m, new DateTime(1990, 3, 12, 23, 0, 0), true);
			table.AcceptChanges();
			return table;
		}

		/// <summary>Osoby and Zamowienia (OsobaId, Towar) related; the orders are Nowak's.</summary>
		public static DataSet PeopleWithOrders(params string[] orders)
		{
			DataSet data = new DataSet();
			DataTable people = People();
			data.Tables.Add(people);
			DataTable table = data.Tables.Add("Zamowienia");
			table.Columns.Add("OsobaId", typeof(Guid));
			table.Columns.Add("Towar", typeof(string));
			data.Relations.Add(people.Columns["Id"], table.Columns["OsobaId"]);
			foreach (string order in orders) table.Rows.Add(people.Rows[1]["Id"], order);
			return data;
		}
	}
}
