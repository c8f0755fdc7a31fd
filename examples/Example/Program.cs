/*
 * Main sets Grid.DebugMode from the command-line arguments, then runs the form built by
 * CreateForm. CreateData builds a people table and an orders table, linked by a relation from each
 * person's Id to the orders' OsobaId, and fills them. CreateForm binds a Grid to the people table
 * and wires handlers to its three record context-menu events. The delete handler gives its answer
 * back through CancelEventArgs rather than by deleting anything itself.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Velletec.Library.Grid;

namespace Example
{
	/// <summary>
	/// A form with a Grid bound to a small DataSet of people and their orders.
	/// Started with --debug it turns Grid.DebugMode on.
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			// Array.IndexOf returns -1 when the flag is absent, so the flag turns DebugMode on at
			// any position among the arguments, the first included.
			Grid.DebugMode = Array.IndexOf(args, "--debug") >= 0;
			// This runs before CreateForm creates any control, which it must do for the visual
			// styles to apply to those controls.
			Application.EnableVisualStyles();
			Application.Run(CreateForm());
		}

		public static DataSet CreateData()
		{
			DataSet data = new DataSet("Dane");
			DataTable people = data.Tables.Add("Osoby");
			people.Columns.Add("Id", typeof(Guid));
			people.Columns.Add("Nazwisko", typeof(string));
			people.Columns.Add("Wiek", typeof(int));
			people.Columns.Add("Pensja", typeof(decimal));
			people.Columns.Add("Urodzony", typeof(DateTime));
			people.Columns.Add("Aktywny", typeof(bool));
			// With Id as the primary key, adding a second row with the same Guid throws a
			// ConstraintException.
			people.PrimaryKey = new DataColumn[] { people.Columns["Id"] };
			DataTable orders = data.Tables.Add("Zamowienia");
			orders.Columns.Add("Id", typeof(Guid));
			orders.Columns.Add("OsobaId", typeof(Guid));
			orders.Columns.Add("Towar", typeof(string));
			orders.Columns.Add("Ilosc", typeof(int));
			orders.PrimaryKey = new DataColumn[] { orders.Columns["Id"] };
			// By default this relation also adds a foreign-key constraint, so an order whose
			// OsobaId matches no person throws when it is added.
			data.Relations.Add("OsobaZamowienia", people.Columns["Id"], orders.Columns["OsobaId"]);

			object[][] rows = {
				new object[] { "Kowalski", 34, 4200.50m, new DateTime(1990, 3, 12), true },
				new object[] { "Nowak", 28, 3900m, new DateTime(1996, 7, 1), false },
				new object[] { "Wiśniewska", 45, 6100.25m, new DateTime(1979, 11, 23), true },
				new object[] { "Zając", 34, 3500m, new DateTime(1990, 1, 5), true } };
			// Each person gets two orders, so the four people give eight orders. The person row is
			// added first so that the foreign key finds its parent.
			foreach (object[] r in rows)
			{
				Guid id = Guid.NewGuid();
				people.Rows.Add(id, r[0], r[1], r[2], r[3], r[4]);
				orders.Rows.Add(Guid.NewGuid(), id, "Zeszyt", 3);
				orders.Rows.Add(Guid.NewGuid(), id, "Długopis", 10);
			}
			// This marks every added row Unchanged, so the data starts with no pending changes.
			data.AcceptChanges();
			return data;
		}

		public static Form CreateForm()
		{
			Form form = new Form();
			form.Text = "Grid - przykład";
			form.Size = new System.Drawing.Size(900, 500);
			Grid grid = new Grid();
			grid.Dock = DockStyle.Fill;
			grid.SetDataSource("Osoby", CreateData(), "Osoby");
			grid.SelectionMode = Janus.Windows.GridEX.SelectionMode.MultipleSelection;
			grid.AddRecordContextMenuEnable = true;
			grid.EditRecordContextMenuEnable = true;
			grid.DeleteRecordContextMenuEnable = true;
			grid.AddRecordContextMenuClick += delegate { MessageBox.Show("Kliknięto: Dodaj rekord", "Przykład"); };
			grid.EditRecordContextMenuClick += delegate
			{
				// The as cast gives null when the selected item is not a DataRow, and the message
				// then shows no name.
				DataRow row = grid.SelectedDataRow as DataRow;
				MessageBox.Show("Kliknięto: Edytuj rekord " + (row == null ? "" : row["Nazwisko"]), "Przykład");
			};
			grid.DeleteRecordContextMenuClick += delegate(object sender, System.ComponentModel.CancelEventArgs e)
			{
				// Cancel stays false only when the user answers Yes; answering No or closing the
				// box sets it to true.
				e.Cancel = MessageBox.Show("Usunąć zaznaczone rekordy?", "Przykład", MessageBoxButtons.YesNo) != DialogResult.Yes;
			};
			form.Controls.Add(grid);
			return form;
		}
	}
}
