/*
 * Checks how the grid binds data and tracks selection, using TestGrid and the Data sample tables.
 * It covers the columns, rows, key column and edit permission taken from a DataTable, a DataView
 * or a list; the child rows that a DataSet relation puts under their parent; selection set by
 * keys, clicks and Ctrl+A, with the events it raises; the error for a table without a primary key;
 * and the comma-separated strings that hide and show columns. Each test builds its own grid in a
 * using block and works on fresh data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Janus.Windows.GridEX;
using Xunit;

namespace Velletec.Library.Grid.Tests
{
	public class DataAndSelectionTests
	{
		public class Item
		{
			public string Name { get; set; }
			public int Count { get; set; }
		}

		[Fact]
		public void SetDataSourceGivesColumnsRowsPrimaryKeyAndReadOnlyView()
		{
			using (TestGrid grid = new TestGrid())
			{
				DataTable people = Data.People();
				grid.SetDataSource("ds", people);
				// The keys are expected in the table's column order, and Wiek keeps its int type,
				// so the columns and their types come from the bound data.
				Assert.Equal(new[] { "Id", "Nazwisko", "Wiek", "Pensja", "Urodzony", "Aktywny" }, grid.RootTable.Columns.Select(c => c.Key));
				Assert.Equal(typeof(int), grid.RootTable.Columns["Wiek"].Type);
				// Index 1 picks the second column, Nazwisko, so the four names are expected in the
				// table's row order.
				Assert.Equal(new[] { "Kowalski", "Nowak", "Kowalczyk", "Zając" }, grid.Texts(1));
				Assert.Equal("Id", grid.PrimaryKeyColumn);
				Assert.True(grid.AllowEditBoolean);

				// Binding a DataView over the same table with AllowEdit off must turn
				// AllowEditBoolean off, so edit permission is taken from the view rather than the
				// table.
				grid.SetDataSource("ds", new DataView(people) { AllowEdit = false });
				Assert.False(grid.AllowEditBoolean);

				// For a plain list, the root table is expected to take the element type's name,
				// and column 1 is Count, the second property, so the ints 1 and 2 come back as the
				// texts "1" and "2".
				grid.SetDataSource("list", new List<Item> { new Item { Name = "a", Count = 1 }, new Item { Name = "b", Count = 2 } });
				Assert.Equal("Item", grid.RootTable.Key);
				Assert.Equal(new[] { "1", "2" }, grid.Texts(1));
			}
		}

		[Fact]
		public void DataSetRelationShowsChildRowsUnderTheirParent()
		{
			using (TestGrid grid = new TestGrid())
			{
				DataSet data = Data.PeopleWithOrders("Zeszyt", "Pióro");

				grid.SetDataSource("ds", data, "Osoby");

				// The root table comes from the named member Osoby, and the related Zamowienia
				// table is expected to be added as its child table.
				Assert.Equal(new[] { "Osoby", "Zamowienia" }, grid.Tables.Select(t => t.Key));
				Assert.Equal("Id", grid.PrimaryKeyColumn);
				// Six rows: the four people plus the two orders, which sit right under their
				// parent at row 1. That pushes Kowalczyk from index 2 to index 4.
				Assert.Equal(6, grid.RowCount);
				Assert.Equal(2, grid.GetRow(1).Children);
				Assert.Equal("Zamowienia", grid.GetRow(2).Table.Key);
				Assert.Equal(new[] { "Zeszyt", "Pióro" }, new[] { grid.GetRow(2), grid.GetRow(3) }.Select(r => r.Cells["Towar"].Text));
				Assert.Equal("Kowalczyk", grid.GetRow(4).Cells["Nazwisko"].Text);
			}
		}

		[Fact]
		public void SelectionThroughPrimaryKeysRowsClicksAndCtrlA()
		{
			using (TestGrid grid = new TestGrid())
			{
				DataTable people = Data.People();
				// Multiple selection is switched on before binding, because the tests below select
				// several rows at once.
				grid.SelectionMode = SelectionMode.MultipleSelection;
				grid.SetDataSource("ds", people);
				List<string> raised = new List<string>();
				grid.SelectedRowsPrimaryKeysChanged += delegate { raised.Add("keys"); };
				grid.SelectedDataRowChanged += delegate { raised.Add("row"); };
				grid.SelectedDataRowsChanged += delegate { raised.Add("rows"); };
				grid.SelectedRowDataTableChanged += delegate { raised.Add("table"); };

				// The keys are given out of row order (row 2 before row 0). Both the keys and
				// SelectedDataRows are expected back in that same order, and SelectedDataRow stays
				// null after a set by keys.
				Guid[] keys = { (Guid)people.Rows[2]["Id"], (Guid)people.Rows[0]["Id"] };
				grid.SelectedRowsPrimaryKeys = keys;
				Assert.Equal(keys, grid.SelectedRowsPrimaryKeys);
				Assert.Equal(new[] { people.Rows[2], people.Rows[0] }, (DataRow[])grid.SelectedDataRows);
				Assert.Null(grid.SelectedDataRow);

				// The first argument is the row: both the data row and the grid's Row are expected
				// to be 1.
				grid.ClickCell(1, 1);
				Assert.Same(people.Rows[1], grid.SelectedDataRow);
				Assert.Same(people, grid.SelectedRowDataTable);
				Assert.Equal(1, grid.Row);
				// Distinct keeps the first firing of each name, so each of the four events must
				// fire at least once, and their first firings must come in this order.
				Assert.Equal(new[] { "keys", "row", "rows", "table" }, raised.Distinct());

				raised.Clear();
				grid.CtrlA();
				// Ctrl+A is expected to select all four rows, with the table event coming last.
				Assert.Equal(4, grid.SelectedItems.Count);
				Assert.Equal(4, grid.SelectedRowsPrimaryKeys.Length);
				Assert.Equal("table", raised.Last());

				// Setting null clears the selection, and the getter then gives null rather than an
				// empty array.
				grid.SelectedRowsPrimaryKeys = null;
				Assert.Null(grid.SelectedRowsPrimaryKeys);
			}
		}

		[Fact]
		public void TableWithoutPrimaryKeyColumnThrows()
		{
			using (TestGrid grid = new TestGrid())
			{
				DataTable people = Data.People();
				// Without a primary key, both reading and setting the selected keys must throw
				// InvalidOperationException.
				people.PrimaryKey = null;
				grid.SetDataSource("ds", people);
				grid.ClickCell(0, 1);
				Assert.Throws<InvalidOperationException>(() => grid.SelectedRowsPrimaryKeys);
				Assert.Throws<InvalidOperationException>(() => grid.SelectedRowsPrimaryKeys = new[] { Guid.NewGuid() });

				// The failed set leaves the selection events on.
				bool raised = false;
				grid.SelectedDataRowChanged += delegate { raised = true; };
				// Row 1 differs from the row 0 clicked before, so the handler has a change to
				// report.
				grid.ClickCell(1, 1);
				Assert.True(raised);
			}
		}

		[Fact]
		public void InvisibleAndVisibleColumnsSets()
		{
			using (TestGrid grid = new TestGrid())
			{
				grid.SetDataSource("ds", Data.People());
				grid.RootTable.Caption = "Ludzie";
				// Naming columns as invisible is also expected to hide them from the field
				// chooser. VisibleColumnsSet then lists the remaining keys in column order.
				grid.InvisibleColumnsSet = "Id,Pensja";
				Assert.False(grid.RootTable.Columns["Id"].Visible);
				Assert.False(grid.RootTable.Columns["Pensja"].ShowInFieldChooser);
				Assert.Equal("Id,Pensja", grid.InvisibleColumnsSet);
				Assert.Equal("Nazwisko,Wiek,Urodzony,Aktywny", grid.VisibleColumnsSet);
				Assert.Equal(new[] { "Nazwisko", "Wiek", "Urodzony", "Aktywny" }, grid.GetRootTableColumns(true, true).Select(c => c.Key));

				// Naming columns as visible brings Id back, field chooser included. Aktywny, the
				// one column left out, becomes the only invisible column.
				grid.VisibleColumnsSet = "Id,Nazwisko,Wiek,Pensja,Urodzony";
				Assert.True(grid.RootTable.Columns["Id"].Visible);
				Assert.True(grid.RootTable.Columns["Id"].ShowInFieldChooser);
				Assert.False(grid.RootTable.Columns["Aktywny"].Visible);
				Assert.Equal("Aktywny", grid.InvisibleColumnsSet);
			}
		}
	}
}
