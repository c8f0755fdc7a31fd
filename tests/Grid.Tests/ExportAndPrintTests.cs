/*
 * Drives the grid's print preview and export to Excel through its right-click menu, with a Dialogs
 * queue answering each modal window in the order it opens. The export tests read the written file
 * back in code page 1250 and compare it line by line.
 */
using System;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace Velletec.Library.Grid.Tests
{
	public class ExportAndPrintTests
	{
		[Fact]
		public void PrintPreviewShowsThePagesTheRowsNeed()
		{
			using (TestGrid grid = new TestGrid())
			{
				DataTable people = Data.People();
				// The 120 rows come on top of the four from Data.People, so the preview has more
				// than a page of rows to lay out.
				for (int i = 0; i < 120; i++) people.Rows.Add(Guid.NewGuid(), "Osoba " + i, i, 1m, DateTime.Today, true);
				grid.SetDataSource("ds", people);
				int pages = 0;
				// The first queued answer presses OK on the window that opens before the preview.
				// The second runs the preview's document through a PreviewPrintController, which
				// renders pages into memory instead of to a printer, and counts them. It then
				// closes the preview so the modal call returns.
				Dialogs dialogs = new Dialogs(Dialogs.Press("OK"), preview =>
				{
					PrintDocument document = ((PrintPreviewDialog)preview).Document;
					PreviewPrintController controller = new PreviewPrintController();
					document.PrintController = controller;
					document.Print();
					pages = controller.GetPreviewPageInfo().Length;
					preview.Close();
				});

				grid.MenuItem(0, 1, "Podgląd wydruku");

				// Captions[1] is the caption of the second window to open, which is the preview.
				Assert.Equal("Podgląd wydruku", dialogs.Captions[1]);
				Assert.InRange(pages, 2, 10);
			}
		}

		private static string Export(TestGrid grid, string file, params Action<Form>[] answers)
		{
			// Deleting first means File.Exists afterwards shows only what this export did.
			File.Delete(file);
			Dialogs dialogs = new Dialogs(new[] { Dialogs.ChooseFile(file, "Save") }.Concat(answers).ToArray());
			grid.MenuItem(0, 1, "Eksport do Excela");
			// Skip(1) drops the file dialog's caption, leaving only the message boxes that follow
			// it, joined with '|'.
			return string.Join("|", dialogs.Captions.Skip(1));
		}

		[Fact]
		public void ExportWritesCaptionsAndRowsInWindows1250WithTheQuotingRules()
		{
			using (TestGrid grid = new TestGrid())
			{
				DataTable table = new DataTable("Dane");
				table.Columns.Add("Nazwa", typeof(string));
				table.Columns.Add("Ilosc", typeof(int));
				table.Columns.Add("Kod", typeof(string));
				table.Columns.Add("Aktywny", typeof(bool));
				// This value holds the separator ';' and quotes, and the code is a date-like
				// string, so the row exercises the quoting rules.
				table.Rows.Add("Zając; \"Kot\"", 12, "2024-01-05", true);
				table.Rows.Add("Łoś", 3, "A1", false);
				grid.SetDataSource("ds", table);
				string file = Path.Combine(Path.GetTempPath(), "grid-export.csv");

				Assert.Equal("Eksport do Excela|Eksport do Excela", Export(grid, file, Dialogs.Press("Yes"), Dialogs.Press("OK")));
				byte[] bytes = File.ReadAllBytes(file);
				Assert.Contains((byte)0xB9, bytes);
				// The bool column is absent from every line. Each ';' inside a value becomes ',',
				// inner quotes are doubled, and the date-like text is written as ="2024-01-05" so
				// that it stays text.
				Assert.Equal(new[] { "\"Nazwa\";\"Ilosc\";\"Kod\"", "\"Zając, \"\"Kot\"\"\";\"12\";=\"2024-01-05\"", "\"Łoś\";\"3\";\"A1\"" },
					Encoding.GetEncoding(1250).GetString(bytes).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));

				// Answering No to the question leaves no file behind.
				Assert.Equal("Eksport do Excela", Export(grid, file, Dialogs.Press("No")));
				Assert.False(File.Exists(file));

				grid.OpenInExcelImmidiatly = true;
				grid.ExcelPath = "/nonexistent/excel";
				// With an executable path that does not exist, the second message box has an empty
				// caption, hence the trailing '|'.
				Assert.Equal("Eksport do Excela|", Export(grid, file, Dialogs.Press("Yes"), Dialogs.Press("OK")));
				File.Delete(file);
			}
		}

		[Fact]
		public void ExportWritesGroupHeaderLines()
		{
			using (TestGrid grid = new TestGrid())
			{
				grid.SetDataSource("ds", Data.People());
				grid.InvisibleColumnsSet = "Id,Pensja,Urodzony";
				grid.RootTable.Groups.Add(new Janus.Windows.GridEX.GridEXGroup(grid.RootTable.Columns["Wiek"]));
				string file = Path.Combine(Path.GetTempPath(), "grid-groups.csv");
				Export(grid, file, Dialogs.Press("OK"));
				// Group headers are written as unquoted "Column: value" lines, each above its own
				// rows.
				Assert.Equal(new[] { "\"Nazwisko\";\"Wiek\"", "Wiek: 28", "\"Nowak\";\"28\"", "Wiek: 34", "\"Kowalski\";\"34\"", "\"Zając\";\"34\"", "Wiek: 45", "\"Kowalczyk\";\"45\"" },
					File.ReadAllLines(file, Encoding.GetEncoding(1250)));
				File.Delete(file);
			}
		}
	}
}
