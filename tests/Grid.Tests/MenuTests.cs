/*
 * Right-clicks a grid cell and checks the context menu the grid builds: its built-in sections,
 * commands the program adds, and the add, edit and delete record items. Items turns the menu into
 * text, with "-" for separators.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Janus.Windows.UI.CommandBars;
using Xunit;

namespace Velletec.Library.Grid.Tests
{
	public class MenuTests
	{
		private static string[] Items(TestGrid grid)
		{
			return grid.Menu.Items.Cast<ToolStripItem>().Select(i => i is ToolStripSeparator ? "-" : i.Text).ToArray();
		}

		[Fact]
		public void RightClickShowsSectionsInOrderAndTheProgramsOwnCommands()
		{
			using (TestGrid grid = new TestGrid())
			{
				grid.SetDataSource("ds", Data.People());
				int shown = 0;
				// ContextMenuShow fires once per right-click.
				grid.ContextMenuShow += delegate { shown++; };
				List<string> clicked = new List<string>();
				// AddLastSection puts the program's command after the built-in ones, behind a
				// separator.
				int section = grid.GridMenu.AddLastSection();
				grid.GridMenu.AddUICommandToSection(section, "Mine", "Moje polecenie", (s, e) => clicked.Add(e.Command.Key));

				grid.MenuItem(0, 1, "Moje polecenie");

				Assert.Equal(1, shown);
				Assert.Equal(new[] { "Szukaj", "Pokaż kolumny", "-", "Podgląd wydruku", "-", "Eksport do Excela", "-", "Szybkie filtrowanie", "-", "Moje polecenie" }, Items(grid));
				Assert.Equal(new[] { "Mine" }, clicked);
				// The menu is closed after an item is clicked.
				Assert.False(grid.Menu.Visible);
			}
		}

		[Fact]
		public void AddAndEditRecordNeedTheFlagAHandlerAndForEditACell()
		{
			using (TestGrid grid = new TestGrid())
			{
				grid.SetDataSource("ds", Data.People());
				grid.AddRecordContextMenuEnable = true;
				grid.EditRecordContextMenuEnable = true;
				grid.ClickCell(0, 1, MouseButtons.Right);
				// The Enable flags alone are not enough; the items appear only once a click
				// handler is attached.
				Assert.DoesNotContain("Dodaj rekord", Items(grid));
				Assert.DoesNotContain("Edytuj rekord", Items(grid));

				List<string> clicked = new List<string>();
				grid.AddRecordContextMenuClick += delegate { clicked.Add("add"); };
				grid.EditRecordContextMenuClick += delegate { clicked.Add("edit"); };
				grid.MenuItem(0, 1, "Dodaj rekord");
				grid.MenuItem(0, 1, "Edytuj rekord");
				Assert.Equal(new[] { "add", "edit" }, clicked);

				// Row 10 lies below the four data rows, so no cell is hit and only the add item,
				// which needs no cell, is offered.
				grid.ClickCell(10, 1, MouseButtons.Right);
				Assert.Contains("Dodaj rekord", Items(grid));
				Assert.DoesNotContain("Edytuj rekord", Items(grid));
			}
		}

		[Fact]
		public void DeleteRecordRemovesTheSelectedRowsUnlessCancelled()
		{
			using (TestGrid grid = new TestGrid())
			{
				DataTable people = Data.People();
				grid.SetDataSource("ds", people);
				grid.DeleteRecordContextMenuEnable = true;
				grid.SelectionMode = Janus.Windows.GridEX.SelectionMode.MultipleSelection;
				grid.SelectedRowsPrimaryKeys = new[] { (Guid)people.Rows[0]["Id"], (Guid)people.Rows[2]["Id"] };
				bool cancel = true;
				// Setting e.Cancel in the handler stops the delete.
				grid.DeleteRecordContextMenuClick += (s, e) => e.Cancel = cancel;

				// The right-click on row 1 (Nowak) does not change the selection, so the selected
				// rows 0 and 2 are the ones deleted.
				grid.MenuItem(1, 1, "Usuń rekord");
				Assert.Equal(4, grid.RowCount);

				cancel = false;
				grid.MenuItem(1, 1, "Usuń rekord");
				Assert.Equal(new[] { "Nowak", "Zając" }, grid.Texts(1));
				// Data.People accepted its changes, so the deleted rows stay in the table with
				// state Deleted instead of being removed.
				Assert.Equal(2, people.Rows.Cast<DataRow>().Count(r => r.RowState == DataRowState.Deleted));
			}
		}
	}
}
