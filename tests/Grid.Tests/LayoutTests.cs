/*
 * Saves grid layouts and reloads them through the grid's named-layout methods, a stream, the debug
 * menu's file items and the file-based DefaultLayoutProvider. Tests that set the static Grid flags
 * reset them in finally blocks, because the flags outlive each grid.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Velletec.Library.Grid.Tests
{
	public class LayoutTests
	{
		[Fact]
		public void SavedLayoutComesBackIsListedAndDeleted()
		{
			using (TestGrid grid = new TestGrid())
			{
				grid.SetDataSource("layoutTest", Data.People());
				grid.RootTable.Columns["Wiek"].Visible = false;
				// A position of -1 puts Pensja first, and after the reload it is still first.
				grid.RootTable.Columns["Pensja"].Position = -1;
				grid.RootTable.Groups.Add(new Janus.Windows.GridEX.GridEXGroup(grid.RootTable.Columns["Aktywny"]));
				grid.RootTable.FormatConditions.Add(new object());
				// A placeholder object is added to FormatConditions before saving, and afterwards
				// the collection still holds exactly one item.
				Assert.True(grid.SaveLayout("moj", "u1"));
				Assert.Single(grid.RootTable.FormatConditions);
				// Without a name and with no DefaultLayoutName set, the parameterless save throws.
				Assert.Throws<InvalidOperationException>(() => grid.SaveLayout());

				// These changes are undone by the load, which shows that the layout comes from
				// storage and not from the live grid.
				grid.RootTable.Columns["Wiek"].Visible = true;
				grid.RootTable.Columns["Pensja"].Position = 3;
				grid.RootTable.Groups.Clear();
				Assert.Equal(new[] { "moj" }, grid.GetSavedLayoutsNames("u1"));
				grid.LoadLayout("moj", "u1");

				Assert.False(grid.RootTable.Columns["Wiek"].Visible);
				Assert.Equal("Pensja", grid.GetRootTableColumns(true, true)[0].Key);
				Assert.True(grid.HasGroups());
				Assert.True(grid.DeleteLayout("moj", "u1"));
				Assert.Empty(grid.GetSavedLayoutsNames("u1"));
			}
		}

		[Fact]
		public void SavedFilterComesBackIntoTheFilterRowAndTableKeysFreezeOnRequest()
		{
			using (TestGrid grid = new TestGrid())
			{
				grid.SetDataSource("layoutTest", Data.People());
				grid.DefaultLayoutName = "filtr";
				grid.MenuItem(0, 1, "Szybkie filtrowanie");
				grid.TypeFilter(1, "kow");
				// With DefaultLayoutName set, the parameterless save works and stores the filter
				// bar's text as well.
				grid.SaveLayout();
				grid.ClearFilterBar();
				grid.RootTable.Key = "Inne";
				// FreezTablesKeys is static, so it is cleared in finally to keep it from leaking
				// into other tests.
				Grid.FreezTablesKeys = true;
				try
				{
					grid.LoadLayout();
				}
				finally
				{
					Grid.FreezTablesKeys = false;
				}

				// Frozen, the load keeps the renamed table key but still restores the filter row
				// and its rows.
				Assert.Equal("Inne", grid.RootTable.Key);
				Assert.Equal("kow", grid.FilterRow.Cells["Nazwisko"].Text);
				Assert.Equal(new[] { "Kowalski", "Kowalczyk" }, grid.Texts(1));
				grid.LoadLayout();
				// Without the freeze the saved key comes back as well.
				Assert.Equal("Osoby", grid.RootTable.Key);
				grid.DeleteLayout("filtr");
			}
		}

		[Fact]
		public void LayoutThroughAStreamAndTheDebugMenuFileItems()
		{
			// DebugMode adds the file save and load items to the menu.
			Grid.DebugMode = true;
			try
			{
				using (TestGrid grid = new TestGrid())
				{
					grid.SetDataSource("ds", Data.People());
					grid.RootTable.Columns["Nazwisko"].Visible = false;
					MemoryStream stream = new MemoryStream();
					grid.SaveLayout(stream);
					string file = Path.Combine(Path.GetTempPath(), "grid-layout.gxl");
					// The Dialogs instance is not kept, because its timer answers the file dialog
					// that the next menu click opens.
					new Dialogs(Dialogs.ChooseFile(file, "Save"));
					grid.MenuItem(0, 1, "Zapisz ustawienia do pliku");
					// The debug menu writes the same bytes as SaveLayout to a stream.
					Assert.Equal(stream.ToArray(), File.ReadAllBytes(file));

					grid.RootTable.Columns["Nazwisko"].Visible = true;
					new Dialogs(Dialogs.ChooseFile(file, "Open"));
					grid.MenuItem(0, 1, "Załaduj ustawienia z pliku");
					Assert.False(grid.RootTable.Columns["Nazwisko"].Visible);
					File.Delete(file);
				}
			}
			finally
			{
				Grid.DebugMode = false;
			}
		}

		[Fact]
		public void DefaultLayoutProviderKeepsFilesBesideTheProgram()
		{
			DefaultLayoutProvider provider = new DefaultLayoutProvider();
			Assert.True(provider.Save("ds", "u2", "uklad", "<layout a=\"1\" />"));
			// The file name joins user, data source and layout name, then the .sgcsettings
			// extension.
			Assert.True(File.Exists(Path.Combine(Application.StartupPath, "u2dsuklad.sgcsettings")));
			// Text that is not XML is rejected, and no layout is listed for it.
			Assert.False(provider.Save("ds", "u2", "zly", "to nie XML"));
			Assert.Equal(new[] { "uklad" }, provider.GetItemsList("ds", "u2"));
			Assert.Equal("<layout a=\"1\" />", provider.Load("ds", "u2", "uklad"));
			Assert.True(provider.Delete("ds", "u2", "uklad"));
			Assert.Empty(provider.GetItemsList("ds", "u2"));
		}
	}
}
