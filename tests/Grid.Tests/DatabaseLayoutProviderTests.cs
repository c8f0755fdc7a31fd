using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Velletec.Library.Grid.Tests
{
	public class DatabaseLayoutProviderTests
	{
		/// <summary>
		/// Port 0 makes the system pick an unused port. The listener is stopped at once, so the
		/// port is left free, either for the server process to take or, with nothing listening, for
		/// a connection that must fail.
		/// </summary>
		private static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		private static string ConnectionString(int port)
		{
			// Pooling=false makes every open a fresh connection and login. Connect Timeout=5 keeps
			// the failing connection check to a few seconds.
			return "Data Source=127.0.0.1," + port + ";User ID=sa;Password=haslo;Pooling=false;Connect Timeout=5";
		}

		[Fact]
		public void SavesLoadsListsAndDeletesLayoutsInTheSqlServerStandIn()
		{
			// GetTempFileName creates an empty file, which SQLite opens as a new, empty database.
			string directory = AppDomain.CurrentDomain.BaseDirectory, database = Path.GetTempFileName();
			int port = FreePort();
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(directory, "SqlServer.exe") + "\" " + port + " \"" + database + "\"");
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			using (Process server = Process.Start(start))
			{
				try
				{
					// The server prints its one line only after its listener has started, so
					// reading it holds off connecting until the port accepts.
					server.StandardOutput.ReadLine();
					using (SqlConnection connection = new SqlConnection(ConnectionString(port)))
					{
						connection.Open();
						new SqlCommand(File.ReadAllText(Path.Combine(directory, "GridLayouts.sql")), connection).ExecuteNonQuery();
					}
					DatabaseLayoutProvider provider = new DatabaseLayoutProvider(ConnectionString(port), "GridLayouts");

					Assert.True(provider.TestConnection());
					// A fresh free port has nothing listening on it, so the connection check must
					// fail.
					Assert.False(new DatabaseLayoutProvider(ConnectionString(FreePort()), "GridLayouts").TestConnection());
					Assert.True(provider.TestTable());
					Assert.False(new DatabaseLayoutProvider(ConnectionString(port), "Brak").TestTable());

					Assert.Null(provider.Load("ds", "u1", "a"));
					Assert.True(provider.Save("ds", "u1", "a", "<a />"));
					// A second save under the same data source, user and name replaces the first,
					// so the load gives the newer layout.
					Assert.True(provider.Save("ds", "u1", "a", "<b />"));
					Assert.Equal("<b />", provider.Load("ds", "u1", "a"));
					// 9000 characters make 18000 bytes in UTF-16, more than one 4096-byte packet.
					// The save and load therefore span several packets, and the name długi checks
					// that non-ASCII text round-trips.
					string longLayout = "<l>" + new string('x', 9000) + "</l>";
					Assert.True(provider.Save("ds", "u1", "długi", longLayout));
					Assert.Equal(longLayout, provider.Load("ds", "u1", "długi"));
					Assert.True(provider.Save("ds", "u2", "c", "<c />"));
					// The u2 layout must not show up in u1's list. The list is sorted before
					// comparing, so its order from the database does not matter.
					Assert.Equal(new[] { "a", "długi" }, provider.GetItemsList("ds", "u1").OrderBy(n => n));

					Assert.True(provider.Delete("ds", "u1", "a"));
					// The layout is already gone, so a second delete reports false.
					Assert.False(provider.Delete("ds", "u1", "a"));
					Assert.Null(provider.Load("ds", "u1", "a"));

					using (TestGrid grid = new TestGrid())
					{
						grid.LayoutProvider = provider;
						grid.SetDataSource("ds", Data.People());
						grid.RootTable.Columns["Wiek"].Visible = false;
						Assert.True(grid.SaveLayout("siatka"));
						grid.RootTable.Columns["Wiek"].Visible = true;
						grid.LoadLayout("siatka");
						// Loading the saved layout must hide Wiek again, undoing the change made
						// after the save.
						Assert.False(grid.RootTable.Columns["Wiek"].Visible);
					}
				}
				finally
				{
					// The server accepts connections in an endless loop, so it has to be killed.
					server.Kill();
					File.Delete(database);
				}
			}
		}
	}
}
