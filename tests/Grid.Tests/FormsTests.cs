/*
 * Drives the find window and the show-columns window that the grid opens from its menu. It does so
 * by clicking their buttons, ticking tree nodes and invoking the tree's protected drop handler
 * directly.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Velletec.Library.Grid.Tests
{
	public class FormsTests
	{
		private static Form FindWindow()
		{
			// Single throws if no window titled "Szukaj" is open or if more than one is, so a
			// leftover window fails the test.
			return Application.OpenForms.Cast<Form>().Single(f => f.Text == "Szukaj");
		}

		private static void FindNext(Form find)
		{
			Dialogs.Find<Button>(find, b => b.Text == "Znajdź następny").PerformClick();
		}

		[Fact]
		public void FindNextMarksMatchesInTurnAndWarnsWithNoTickedColumn()
		{
			using (TestGrid grid = new TestGrid())
			{
				grid.SetDataSource("ds", Data.People());
				grid.MenuItem(0, 1, "Szukaj");
				Form find = FindWindow();
				// Lower-case "kowal" finds Kowalski (row 0) and Kowalczyk (row 2), both in column
				// 1.
				Dialogs.Find<TextBox>(find, t => true).Text = "kowal";

				FindNext(find);
				Assert.Equal(0, grid.Row);
				Assert.Equal(1, grid.Col);
				Assert.Equal(grid.FoundCellColor, grid.GetRow(0).Cells["Nazwisko"].FormatStyle.BackColor);

				FindNext(find);
				Assert.Equal(2, grid.Row);
				Assert.Equal(grid.FoundCellColor, grid.GetRow(2).Cells["Nazwisko"].FormatStyle.BackColor);
				// Moving to the next match clears the colour of the previous one.
				Assert.True(grid.GetRow(0).Cells["Nazwisko"].FormatStyle.BackColor.IsEmpty);

				Dialogs end = new Dialogs(Dialogs.Press("OK"));
				FindNext(find);
				// Past the last match, a message box captioned like the window reports the end.
				Assert.Equal(new[] { "Szukaj" }, end.Captions);

				Dialogs.Find<Button>(find, b => b.Text == "Odznacz wszystkie").PerformClick();
				Dialogs warning = new Dialogs(Dialogs.Press("OK"));
				FindNext(find);
				// With no column ticked, a different warning appears and the current row does not
				// move.
				Assert.Equal(new[] { "Szukanie" }, warning.Captions);
				Assert.Equal(2, grid.Row);

				Dialogs.Find<Button>(find, b => b.Text == "Zaznacz wszystkie").PerformClick();
				FindNext(find);
				find.Close();
				// Closing the window removes the match colour from the grid.
				Assert.True(grid.GetRow(0).Cells["Nazwisko"].FormatStyle.BackColor.IsEmpty);
			}
		}

		[Fact]
		public void FindWindowListsANodePerTableAndTickingATableTicksItsColumns()
		{
			using (TestGrid grid = new TestGrid())
			{
				DataSet data = Data.PeopleWithOrders("Kowalskiego zeszyt");
				grid.SetDataSource("ds", data, "Osoby");
				// Hidden columns are left out of the tree.
				grid.InvisibleColumnsSet = "Id";

				grid.MenuItem(0, 1, "Szukaj");
				Form find = FindWindow();
				TreeView tree = Dialogs.Find<TreeView>(find, t => true);
				Assert.Equal(new[] { "Osoby", "Zamowienia" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
				Assert.Equal(new[] { "Nazwisko", "Wiek", "Pensja", "Urodzony", "Aktywny" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
				// Unticking a table node unticks each of its column nodes.
				tree.Nodes[0].Checked = false;
				Assert.All(tree.Nodes[0].Nodes.Cast<TreeNode>(), n => Assert.False(n.Checked));

				Dialogs.Find<TextBox>(find, t => true).Text = "kowal";
				// With Osoby unticked, the only match is the order text in Zamowienia, so the
				// current row belongs to the child table.
				FindNext(find);
				Assert.Equal("Zamowienia", grid.GetRow(grid.Row).Table.Key);
				find.Close();
			}
		}

		private static void Drop(TreeView tree, TreeNode dragged, TreeNode target)
		{
			// The selected node stands for the drop target, and the dragged node travels in the
			// DataObject.
			tree.SelectedNode = target;
			DragEventArgs drop = new DragEventArgs(new DataObject(dragged), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move);
			// OnDragDrop is protected, so it is called through reflection to run the tree's drop
			// logic without a real drag.
			typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree, new object[] { drop });
		}

		[Fact]
		public void ShowColumnsOkHidesUntickedColumnsAndSetsTheDraggedOrder()
		{
			using (TestGrid grid = new TestGrid())
			{
				grid.SetDataSource("ds", Data.People());
				grid.InvisibleColumnsSet = "Id";
				string[] listed = null;
				Dialogs dialogs = new Dialogs(form =>
				{
					TreeView tree = Dialogs.Find<TreeView>(form, t => true);
					listed = tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
					// Node 1 is Wiek, so OK hides it.
					tree.Nodes[1].Checked = false;
					// Nazwisko dragged and dropped on Pensja; Urodzony dropped back on itself stays.
					Drop(tree, tree.Nodes[0], tree.Nodes[2]);
					Drop(tree, tree.Nodes[3], tree.Nodes[3]);
					((Button)form.AcceptButton).PerformClick();
				});

				grid.MenuItem(0, 1, "Pokaż kolumny");

				Assert.Equal(new[] { "Nazwisko", "Wiek", "Pensja", "Urodzony", "Aktywny" }, listed);
				Assert.False(grid.RootTable.Columns["Wiek"].Visible);
				// The dropped order without the hidden Wiek.
				Assert.Equal(new[] { "Pensja", "Nazwisko", "Urodzony", "Aktywny" }, grid.GetRootTableColumns(true, true).Select(c => c.Key));
			}
		}
	}
}
