/*
 * Checks the filter bar's parsing for each column type and grouping by dragging a header to the
 * group-by box. TypeFilter indexes visible columns, so with Data.People index 1 is Nazwisko, 2
 * Wiek, 3 Pensja, 4 Urodzony and 5 Aktywny.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Janus.Windows.GridEX;
using Xunit;

namespace Velletec.Library.Grid.Tests
{
	public class FilterAndGroupTests
	{
		[Fact]
		public void FilterBarFiltersTextIntAndDecimalKeepsTheFilterOnBadNumbersAndGoesAway()
		{
			using (TestGrid grid = new TestGrid())
			{
				grid.SetDataSource("ds", Data.People());
				grid.MenuItem(0, 1, "Szybkie filtrowanie");
				Assert.NotNull(grid.FilterRow);

				// "KOW" matches Kowalski and Kowalczyk, so the text match ignores case.
				grid.TypeFilter(1, "KOW");
				Assert.Equal(new[] { "Kowalski", "Kowalczyk" }, grid.Texts(1));
				// Both 34-year-olds match Wiek, but Zając fails the Nazwisko condition still in
				// force.
				grid.TypeFilter(2, "34");
				Assert.Equal(new[] { "Kowalski" }, grid.Texts(1));
				// "3x" is not a number, so only the Wiek condition is dropped and the Nazwisko one
				// stays, bringing back both Kow- rows.
				grid.TypeFilter(2, "3x");
				Assert.Equal(new[] { "Kowalski", "Kowalczyk" }, grid.Texts(1));
				grid.TypeFilter(3, "6100");
				Assert.Equal(new[] { "Kowalczyk" }, grid.Texts(1));

				// The same menu item toggles the bar off, and every filter goes with it.
				grid.MenuItem(0, 1, "Szybkie filtrowanie");
				Assert.Null(grid.FilterRow);
				Assert.Equal(4, grid.RowCount);
			}
		}

		[Fact]
		public void FilterBarDateIsTheWholeDayBoolAndGuidAndAnUnknownTypeShowsItsMessage()
		{
			using (TestGrid grid = new TestGrid())
			{
				DataTable people = Data.People();
				// A double column appended as visible index 6 has no filter handling.
				people.Columns.Add("Wzrost", typeof(double));
				grid.SetDataSource("ds", people);
				grid.MenuItem(0, 1, "Szybkie filtrowanie");

				// The date matches Kowalski at 08:30 and Zając at 23:00, so a date filter covers
				// the whole day.
				grid.TypeFilter(4, new DateTime(1990, 3, 12).ToShortDateString());
				Assert.Equal(new[] { "Kowalski", "Zając" }, grid.Texts(1));
				// Both rows left by the date filter are active, so "False" leaves none.
				grid.TypeFilter(5, "False");
				Assert.Empty(grid.Texts(1));
				grid.TypeFilter(5, "");
				grid.TypeFilter(4, "");

				string id = people.Rows[1]["Id"].ToString();
				grid.TypeFilter(0, id);
				Assert.Equal(new[] { "Nowak" }, grid.Texts(1));
				// With a text comparison the Guid column matches a fragment of the key, not just
				// the whole value.
				grid.RootTable.Columns["Id"].CompareTarget = ColumnCompareTarget.Text;
				grid.TypeFilter(0, id.Substring(0, 8));
				Assert.Equal(new[] { "Nowak" }, grid.Texts(1));
				grid.TypeFilter(0, "");

				Dialogs dialogs = new Dialogs(Dialogs.Press("OK"));
				// The unsupported type shows one message box, and the row count stays at four.
				grid.TypeFilter(6, "1.8");
				Assert.Single(dialogs.Captions);
				Assert.Equal(4, grid.RowCount);

				grid.ClearFilterBar();
				Assert.Null(grid.FilterRow);
			}
		}

		[Fact]
		public void GroupingGivesHeaderRowsThatFoldAndUnfoldFromTheMenu()
		{
			using (TestGrid grid = new TestGrid())
			{
				grid.SetDataSource("ds", Data.People());
				Assert.False(grid.HasGroups());
				// The Wiek header dropped on the group-by box.
				grid.Drag(MouseButtons.Left, 2 * TestGrid.ColumnWidth + 10, TestGrid.GroupByBox + 5, 10, 10);

				Assert.True(grid.HasGroups());
				Assert.NotNull(grid.RootTable.Columns["Wiek"].Group);
				// Header rows come in ascending order of the grouped value.
				Assert.Equal(new object[] { 28, 34, 45 }, grid.GetRows().Where(r => r.RowType == RowType.GroupHeader).Select(r => r.GroupValue));
				// Group header rows have empty cell text, so each shows as "" among the names.
				Assert.Equal(new[] { "", "Nowak", "", "Kowalski", "Zając", "", "Kowalczyk" }, grid.Texts(1));

				// Folded, only the three header rows are counted; unfolded, there are 3 headers
				// plus 4 data rows.
				grid.MenuItem(0, 1, "Zwiń wszystkie grupy");
				Assert.Equal(3, grid.RowCount);
				grid.MenuItem(0, 1, "Rozwiń wszystkie grupy");
				Assert.Equal(7, grid.RowCount);

				// A right-click at (10, 10) lands in the group-by box, and its fold items also go
				// between 3 and 7 rows.
				grid.Mouse(MouseButtons.Right, 10, 10);
				grid.Menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Zwiń grupę").PerformClick();
				Assert.Equal(3, grid.RowCount);
				grid.Mouse(MouseButtons.Right, 10, 10);
				grid.Menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Rozwiń grupę").PerformClick();
				Assert.Equal(7, grid.RowCount);
			}
		}
	}
}
