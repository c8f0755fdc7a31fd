using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Data;
using System.Diagnostics;
using System.Resources;
using Janus.Windows.Common;
using Janus.Windows.GridEX;
using Janus.Windows.GridEX.DataObjects;
using Janus.Windows.UI;
using Janus.Windows.UI.CommandBars;
using Janus.Windows.UI.Dock;
using Janus.Data;

namespace Velletec.Library.Grid
{
	/// <summary>
	/// Rozszerzenie grida GridEx o dodatkowe funkcjonalnoœci. Wszyskie właœciwoœci, zdarzenia
	/// i metody znane z grida dostêpne s¹ i w komponencie Grid z przestrzeni nazw Velletec.Library.
	/// </summary>
	public class Grid : GridEX
	{
		#region Ikona
		private static Icon _icon;

		/// <summary>
		/// W³aœciwoœæ statyczna okreœlaj¹ca ikonê u¿ywan¹ w formach grida
		/// </summary>
		public static Icon Icon
		{
			get
			{
				return _icon;
			}
			set
			{
				_icon = value;
			}
		}
		#endregion

		#region Ustawienia debugowania

		/// <summary>
		/// Static and read only in the constructor, so it applies to grids created after it is set.
		/// </summary>
		private static bool _debugMode;

		/// <summary>
		/// W³aœciwoœæ statyczn¹ okreœlaj¹ca w³¹czenie/wyrzłaczenie trybu debugowania.
		/// Domyœlnie false.
		/// </summary>
		public static bool DebugMode
		{
			get
			{
				return _debugMode;
			}
			set
			{
				_debugMode=value;
			}
		}

		#endregion

		#region Ustawienia grida

		private bool _plusSignAlwaysInHierarchical;

		/// <summary>
		/// Określa czy w grupach hierarchicznych przy liniach zawsze wyœwietlane jest plus do rozwiniêcia
		/// grupy, praca w³¹czona kosztem wydajnoœci.
		/// </summary>
		public bool PLUSSignAlwaysInHierarchical
		{
			get
			{
				return _plusSignAlwaysInHierarchical;
			}
			set
			{
				_plusSignAlwaysInHierarchical = value;
			}
		}
		#endregion
		
		#region Konstruktor i sk³adowe komponentu

		// Fabrykant menu kontekstowego i jego sekcje
		private MenuFactory _factory = new MenuFactory();
		/// <summary>
		/// These ids are only keys for AddSection and AddMenuCommandRangeToSection and must stay
		/// distinct.
		/// </summary>
		private int _searchSection = 0;
		private int _editSection = 1;
		private int _printSection = 2;
		private int _exportSection = 3;
		private int _filterSection = 4;
		private int _groupSection = 5;

		// Menu kontekstowe i jego polecenia
		private UIContextMenu _menu = new UIContextMenu();
		private UICommand _find = new UICommand("Find", "Szukaj");
		private UICommand _showColumns = new UICommand("ShowColumns", "Pokaż kolumny");
		private UICommand _addRecord = new UICommand("AddRecord", "Dodaj rekord");
		private UICommand _editRecord = new UICommand("EditRecord", "Edytuj rekord");
		private UICommand _deleteRecord = new UICommand("DeleteRecord", "Usuń rekord");
		private UICommand _printPreview = new UICommand("PrintPreview", "Podgląd wydruku");
		private UICommand _exportToCSV = new UICommand("ExportToCSV", "Eksport do Excela");
		private UICommand _collapseAllGroups = new UICommand("CollapseAllGroups", "Zwiń wszystkie grupy");
		private UICommand _expandAllGroups = new UICommand("ExpandAllGroups", "Rozwiń wszystkie grupy");
		private UICommand _collapseGroup = new UICommand("CollapseGroup", "Zwiń grupę");
		private UICommand _expandGroup = new UICommand("ExpandGroup", "Rozwiń grupę");
		private UICommand _filterBar = new UICommand("FilterBar", "Szybkie filtrowanie");
		private UICommand _debugLoadLayoutFile = new UICommand("DebugLoadLayoutFile", "Załaduj ustawienia z pliku");
		private UICommand _debugSaveLayoutFile = new UICommand("DebugSaveLayoutFile", "Zapisz ustawienia do pliku");

		// Okreœla czy zg³aszane s¹ zdarzenia zwi¹zane ze zmian¹ zaznaczenia
		private bool _fireSelectionChangedEvent = true;

		/// <summary>
		/// Konstruktor
		/// </summary>
		public Grid() : base()
		{
			InitializeComponent();
		
			VisualStyle = Janus.Windows.GridEX.VisualStyle.Office2003;
			base.HideSelection = Janus.Windows.GridEX.HideSelection.Highlight;
			
			// Ustawienia fabrykanta menu
			_factory.AddSection(_searchSection);
			_factory.AddSection(_editSection);
			_factory.AddSection(_printSection);
			_factory.AddSection(_exportSection);
			_factory.AddSection(_filterSection);
			_factory.AddSection(_groupSection);
			
			_factory.AddMenuCommandRangeToSection(_searchSection,new UICommand[] {
																_find,
																_showColumns
															});
			_factory.AddMenuCommandRangeToSection(_editSection,new UICommand[] {
																_addRecord,
																_editRecord,
																_deleteRecord
															});
			_factory.AddMenuCommandRangeToSection(_printSection,new UICommand[] {
																_printPreview
															});
			_factory.AddMenuCommandRangeToSection(_exportSection,new UICommand[] {
																_exportToCSV
															});
			_factory.AddMenuCommandRangeToSection(_filterSection,new UICommand[] {
																_filterBar
															});
			_factory.AddMenuCommandRangeToSection(_groupSection,new UICommand[] {
																_collapseAllGroups,
																_expandAllGroups,
																_collapseGroup,
																_expandGroup
															});
			
			
			
			// Obs³uga zdarzeñ
			this.KeyPress+=new KeyPressEventHandler(Grid_KeyPress); // Obs³uga Ctrl+A
			// Any command click closes the menu, including commands added by callers through
			// GridMenu.
			_menu.CommandClick+=new CommandEventHandler(_menu_CommandClick);
			_find.Click+=new CommandEventHandler(_find_Click);
			_showColumns.Click+=new CommandEventHandler(_showColumns_Click);
			_addRecord.Click+=new CommandEventHandler(_addRecord_Click);
			_editRecord.Click+=new CommandEventHandler(_editRecord_Click);
			_deleteRecord.Click+=new CommandEventHandler(_deleteRecord_Click);
			_printPreview.Click+=new CommandEventHandler(_printPreview_Click);
			_exportToCSV.Click+=new CommandEventHandler(_exportToCSV_Click);
			_filterBar.Click+=new CommandEventHandler(_filterBar_Click);
			_collapseAllGroups.Click+=new CommandEventHandler(_collapseAllGroups_Click);
			_expandAllGroups.Click+=new CommandEventHandler(_expandAllGroups_Click);
			_collapseGroup.Click+=new CommandEventHandler(_collapseGroup_Click);
			_expandGroup.Click+=new CommandEventHandler(_expandGroup_Click);
			
			if(DebugMode)
			{
				// The debug section id only has to differ from the six section ids above.
				// DebugMode is read only here, so it must be set before the grid is constructed.
				int debugSection = 0x0400;
				_factory.AddSection(debugSection); 
				_factory.AddMenuCommandRangeToSection(debugSection,new UICommand[] {
																_debugLoadLayoutFile,
																_debugSaveLayoutFile
															});
				_debugLoadLayoutFile.Click+=new CommandEventHandler(_debugLoadLayoutFile_Click);
				_debugSaveLayoutFile.Click+=new CommandEventHandler(_debugSaveLayoutFile_Click);
			}
		}


		/// <summary>
		/// Ustawienie PlusSignAlwaysInHierarchical na true obni¿a znaczaco wydajnoœæ
		/// </summary>
		/// <param name="e"></param>
		protected override void OnLoadingRow(RowLoadEventArgs e)
		{
			base.OnLoadingRow (e);
			if (!PLUSSignAlwaysInHierarchical)
			{
				// Only the read of e.Row.Children matters; its result is discarded. It runs for
				// every loaded row, and only while PLUSSignAlwaysInHierarchical is false.
				object children = e.Row.Children;
			}
		}

		protected override void OnSelectionChanged(EventArgs e)
		{
			base.OnSelectionChanged (e);
			// Bulk operations (Ctrl+A, the SelectedRowsPrimaryKeys setter, LoadLayout with
			// FreezTablesKeys) clear _fireSelectionChangedEvent so the four derived events fire at
			// most once. The base call above still runs, so the base SelectionChanged event is not
			// suppressed.
			if(_fireSelectionChangedEvent == false)
				return;
			// The derived events are raised in this order: primary keys, data row, data rows,
			// table.
			this.OnSelectedRowsPrimaryKeysChanged(EventArgs.Empty);
			this.OnSelectedDataRowChanged(EventArgs.Empty);
			this.OnSelectedDataRowsChanged(EventArgs.Empty);
			OnSelectedRowDataTableChanged(EventArgs.Empty);
		}

		private void _menu_CommandClick(object sender, CommandEventArgs e)
		{
			_menu.Close();
		}

		// Obs³uga Ctrl+A
		private void Grid_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Ctrl+A arrives in KeyPress as character code 1. It is handled only in
			// MultipleSelection mode.
			if( ((char)e.KeyChar==(char)1) && (SelectionMode==Janus.Windows.GridEX.SelectionMode.MultipleSelection) )
			{
				// Ctrl+A
				SelectedItems.Clear();
				_fireSelectionChangedEvent = false;
				// RowCount covers every row kind. Only Record rows are selected, so group headers
				// and similar rows stay unselected.
				for(int i=0;i<RowCount;i++)
					if(GetRow(i).RowType==RowType.Record)
						SelectedItems.Add(i);
				_fireSelectionChangedEvent = true;
				// A single selection-changed notification replaces the one each Add would have
				// caused.
				OnSelectionChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Wymagane przez projektanta zmienna.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Wymagana metoda obs³ugi projektanta - nie nale¿y modyfikowaæ
		/// zawartoœci tej metody w edytorze kodu.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		
		}
		#endregion

		#region Zasoby wykorzystywane przez komponent
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Menu kontekstowe grida
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
			// ContextMenuShow is raised for every mouse button, before the right-button check.
			this.OnContextMenuShow(e);
			if(e.Button==MouseButtons.Right)
			{
				// Dostrajam menu przed jego wyœwietleniem
				PrepareMenu(e);
				// Czyœcimy, dodajemy elementy i pokazujemy
				_menu.Commands.Clear();
				// The menu is rebuilt from _factory on every right click, so changes made through
				// GridMenu show up on the next click.
				_menu.Commands.AddRange(_factory.ProduceMenu());
				_menu.Show(this);
			}
		}

		/// <summary>
		/// Zamyka menu kontekstowe grida.
		/// </summary>
		public void HideMenu()
		{
			_menu.Close();
		}

		/// <summary>
		/// Fabrykant menu kontekstowego grida.
		/// </summary>
		public MenuFactory GridMenu
		{
			get
			{
				return _factory;
			}
		}

		/// <summary>
		/// Wewnêtrzna metoda dostrojenia menu do grida.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void PrepareMenu( MouseEventArgs e )
		{
			// Przeszukiwanie grida
			if(FindContextMenuEnable)
				this._find.Enabled=Janus.Windows.UI.InheritableBoolean.True;
			else
				this._find.Enabled=Janus.Windows.UI.InheritableBoolean.False;

			// Pokazywanie kolumn
			if(ShowColumnsContextMenuEnable)
				this._showColumns.Enabled=Janus.Windows.UI.InheritableBoolean.True;
			else
				this._showColumns.Enabled=Janus.Windows.UI.InheritableBoolean.False;
			// Dodawanie rekordu
			if(AddRecordContextMenuEnable)
				this._addRecord.Enabled=Janus.Windows.UI.InheritableBoolean.True;
			else
				this._addRecord.Enabled=Janus.Windows.UI.InheritableBoolean.False;
			// Edycja rekordu
			if(EditRecordContextMenuEnable)
				this._editRecord.Enabled=Janus.Windows.UI.InheritableBoolean.True;
			else
				this._editRecord.Enabled=Janus.Windows.UI.InheritableBoolean.False;
			// Usuwanie rekordu
			if(DeleteRecordContextMenuEnable)
				this._deleteRecord.Enabled=Janus.Windows.UI.InheritableBoolean.True;
			else
				this._deleteRecord.Enabled=Janus.Windows.UI.InheritableBoolean.False;
			// Podgl¹d wydruku
			if(PrintPreviewContextMenuEnabled)
				_printPreview.Enabled=Janus.Windows.UI.InheritableBoolean.True;
			else
				_printPreview.Enabled=Janus.Windows.UI.InheritableBoolean.False;
			// Wyeksportuj do Excela
			if(ExportToExcelContextMenuEnabled)
				_exportToCSV.Enabled=Janus.Windows.UI.InheritableBoolean.True;
			else
				_exportToCSV.Enabled=Janus.Windows.UI.InheritableBoolean.False;
			// QuickFilterbar
			if(QuickFilterContextMenuEnabled)
				_filterBar.Enabled=Janus.Windows.UI.InheritableBoolean.True;
			else
				_filterBar.Enabled=Janus.Windows.UI.InheritableBoolean.False;

			// Outside a cell, edit and delete are always disabled. Add needs both
			// AddRecordContextMenuEnable and an attached handler. Inside a cell, add and edit also
			// need a handler; delete needs none because the grid deletes the rows itself.
			if(HitTest()!=GridArea.Cell)
			{
				// Nie jest zaznaczony ¿aden wiersz - nie mo¿na ani edytowaæ ani usuwaæ
				_editRecord.Enabled=Janus.Windows.UI.InheritableBoolean.False;
				_deleteRecord.Enabled=Janus.Windows.UI.InheritableBoolean.False;
				// Nie mo¿na nic w³¹czaæ, jeœli nie ma handlera
				if(AddRecordContextMenuClick==null)
					_addRecord.Enabled=Janus.Windows.UI.InheritableBoolean.False;
			}
			else
			{
				// Nie mo¿na nic w³¹czaæ, jeœli nie ma handlera
				if(AddRecordContextMenuClick==null)
					_addRecord.Enabled=Janus.Windows.UI.InheritableBoolean.False;
				if(EditRecordContextMenuClick==null)
					_editRecord.Enabled=Janus.Windows.UI.InheritableBoolean.False;
			}

			// Obs³uga grupowania
			if(HasGroups())
			{
				// Collapse-all and expand-all are shown only while some visible column in some
				// table is grouped (see HasGroups).
				_collapseAllGroups.Visible=Janus.Windows.UI.InheritableBoolean.True;
				_expandAllGroups.Visible=Janus.Windows.UI.InheritableBoolean.True;
			}
			else
			{
				_collapseAllGroups.Visible=Janus.Windows.UI.InheritableBoolean.False;
				_expandAllGroups.Visible=Janus.Windows.UI.InheritableBoolean.False;
			}

			if(HitTest(e.X, e.Y)==GridArea.GroupByBox)
			{
				// The header under the mouse is kept in _group so the group collapse and expand
				// commands act on it. Anywhere else _group is null, and those commands are hidden.
				_group=GroupByBoxHeaderFromPoint(e.X,e.Y);
				// ew Expand/Collapse
				_collapseGroup.Visible=Janus.Windows.UI.InheritableBoolean.True;
				_expandGroup.Visible=Janus.Windows.UI.InheritableBoolean.True;
			}
			else
			{
				_group = null;
				// ew Expand/Collapse
				_collapseGroup.Visible=Janus.Windows.UI.InheritableBoolean.False;
				_expandGroup.Visible=Janus.Windows.UI.InheritableBoolean.False;
			}
		}

		/// <summary>
		/// Zdarzenie powodowane przez naciœniêcie przycisku myszy na gridzie.
		/// </summary>
		public event MouseEventHandler ContextMenuShow;

		/// <summary>
		/// Wewnêtrzna metoda wywo³uj¹ca zdarzenie ContextMenuShow.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnContextMenuShow(MouseEventArgs e)
		{
			if(ContextMenuShow != null)
				ContextMenuShow(this,e);
		}
		#endregion

		#region Procedury ustawiaj¹ce logiczne odpowiedniki wewnêtrznej enumeracji InheritableBoolean
		/// <summary>
		/// Procedura okreœlaj¹ca czy grid umozliwia edycjê danych poprzez ingerencje u¿ytkownika.
		/// (Prosty wrapper dla w³aœciwooœci AllowEdit)
		/// </summary>
		public bool AllowEditBoolean
		{
			get
			{
				// Any AllowEdit value other than True reads as false.
				if(AllowEdit==Janus.Windows.GridEX.InheritableBoolean.True)
					return true;
				else
					return false;
			}
			set			
			{
				if(value==true)
					AllowEdit=Janus.Windows.GridEX.InheritableBoolean.True;
				else
					AllowEdit=Janus.Windows.GridEX.InheritableBoolean.False;
			}
		}
		/// <summary>
		/// Procedura okreœlaj¹ca czy grid umozliwia dodawanie nowych wierszy przez u¿ytkownika.
		/// (Prosty wrapper dla w³aœciwooœci AllowAddNew)
		/// </summary>
		public bool AllowAddNewBoolean
		{
			get
			{
				if(AllowAddNew==Janus.Windows.GridEX.InheritableBoolean.True)
					return true;
				else
					return false;
			}
			set			
			{
				if(value==true)
					AllowAddNew=Janus.Windows.GridEX.InheritableBoolean.True;
				else
					AllowAddNew=Janus.Windows.GridEX.InheritableBoolean.False;
			}
		}
		/// <summary>
		/// Procedura okreœlaj¹ca czy grid umozliwia usuwanie zaznaczonych wierszy przez u¿ytkownika.
		/// (Prosty wrapper dla w³aœciwooœci AllowDelete)
		/// </summary>
		public bool AllowDeleteBoolean
		{
			get
			{
				if(AllowDelete==Janus.Windows.GridEX.InheritableBoolean.True)
					return true;
				else
					return false;
			}
			set			
			{
				if(value==true)
					AllowDelete=Janus.Windows.GridEX.InheritableBoolean.True;
				else
					AllowDelete=Janus.Windows.GridEX.InheritableBoolean.False;
			}
		}
		#endregion

		#region Find i zmiana koloru komórki

		private bool _findContextMenuEnable=true;

		/// <summary>
		/// Właœciwoœæ okreœlaj¹ca czy menu kontetkstowe umo¿liwia wyszukiwanie w komponencie.
		/// </summary>
		public bool FindContextMenuEnable
		{
			get
			{
				return _findContextMenuEnable;
			}
			set
			{
				_findContextMenuEnable=value;
			}
		}


		private Color _foundCellColor=System.Drawing.Color.YellowGreen;

		/// <summary>
		/// Okreœla kolor zwracanych przez metodê Find komórek.
		/// </summary>
		public Color FoundCellColor
		{
			get
			{
				return _foundCellColor;
			}
			set
			{
				_foundCellColor = value;
			}
		}



		private void _find_Click(object sender, CommandEventArgs e)
		{
			Velletec.Library.Grid.FindForm.CreateInstance(this).Show();
		}
		#endregion

		#region DataSource

		/// <summary>
		/// Only a getter is declared, so code typed as Grid cannot assign DataSource. It has to go
		/// through SetDataSource, which also records DataSourceID.
		/// </summary>
		public new object DataSource
		{
			get
			{
				return base.DataSource;
			}
			
		}
				
		private string _dataSourceID;

		/// <summary>
		/// Okreœla unikalny identyfikator Ÿród³a danych grida.
		/// </summary>
		public string DataSourceID
		{
			get
			{
				return _dataSourceID;
			}
			set
			{
				_dataSourceID=value;
			}
		}

		/// <summary>
		/// Procedura ustawiaj¹ca Ÿród³o danych grida wraz z identyfikatorem tego Ÿród³a danych.
		/// </summary>
		/// <param name="dataSourceID">Identyfikator Ÿród³a danych</param>
		/// <param name="dataSource">Ÿród³o danych</param>
		/// <param name="dataMember">Pole danych</param>
		public void SetDataSource(string dataSourceID, object dataSource, string dataMember)
		{
			SetDataSource(  dataSourceID,dataSource,dataMember,true);
		}

		/// <summary>
		/// Procedura ustawiaj¹ca Ÿród³o danych grida wraz z identyfikatorem tego Ÿród³a danych.
		/// </summary>
		/// <param name="dataSourceID">Identyfikator Ÿród³a danych</param>
		/// <param name="dataSource">Ÿród³o danych</param>
		/// <param name="dataMember">Pole danych</param>
		/// <param name="retriveStructure">Okreœla czy struktura Ÿród³a danych ma zostaæ
		/// wczytana po ustawieniu.</param>
		public void SetDataSource(string dataSourceID, object dataSource, string dataMember, bool retriveStructure)
		{
			DataSourceID = dataSourceID;
			// DataSource and DataMember are set before RetrieveStructure so the columns are built
			// from the new source.
			base.DataSource = dataSource;
			base.DataMember = dataMember;
			if(retriveStructure)
				RetrieveStructure();
			// The group-by box prompt is set again on every SetDataSource call.
			base.BuiltInTexts[GridEXBuiltInText.GroupByBoxInfo] = "Upuść nagłówek kolumny aby pogrupować";
		}

		/// <summary>
		/// Procedura ustawiaj¹ca Ÿród³o danych grida wraz z identyfikatorem tego Ÿród³a danych.
		/// <p>Dodatkowa czynnoœæ wykonana przez procedurê PrimaryKeyColumn na podstawie klucza g³ównego.</p>
		/// </summary>
		/// <param name="dataSourceID">Identyfikator Ÿród³a danych</param>
		/// <param name="dataSet">Ÿród³o danych</param>
		/// <param name="dataMember">Pole danych</param>
		public void SetDataSource(string dataSourceID, DataSet dataSet, string dataMember)
		{
			SetDataSource(dataSourceID,dataSet,dataMember,true);
		}

		/// <summary>
		/// Procedura ustawiaj¹ca Ÿród³o danych grida wraz z identyfikatorem tego Ÿród³a danych.
		/// <p>Dodatkowa czynnoœæ wykonana przez procedurê PrimaryKeyColumn na podstawie klucza g³ównego.</p>
		/// </summary>
		/// <param name="dataSourceID">Identyfikator Ÿród³a danych</param>
		/// <param name="dataSet">Ÿród³o danych</param>
		/// <param name="dataMember">Pole danych</param>
		/// <param name="retriveStructure">Okreœla czy struktura Ÿród³a danych ma zostaæ
		/// wczytana po ustawieniu.</param>
		public void SetDataSource(string dataSourceID, DataSet dataSet, string dataMember, bool retriveStructure)
		{
			SetDataSource(dataSourceID, (object)dataSet,dataMember,retriveStructure);
			if(dataSet==null)
				return;
			// Only single-column primary keys are registered; composite keys or no key register
			// nothing. dataMember must name a table in dataSet, otherwise Tables[dataMember] is
			// null and the PrimaryKey access throws.
			if((dataSet.Tables[dataMember].PrimaryKey!=null)&&(dataSet.Tables[dataMember].PrimaryKey.Length==1))
				this.SetTablePrimaryKeyColumn(dataMember, dataSet.Tables[dataMember].PrimaryKey[0].ColumnName);
		}

		/// <summary>
		/// Procedura ustawiaj¹ca Ÿród³o danych grida wraz z identyfikatorem tego Ÿród³a danych.
		/// <p>Dodatkowa czynnoœæ wykonana przez procedurê PrimaryKeyColumn na podstawie klucza g³ównego.</p>
		/// </summary>
		/// <param name="dataSourceID">Identyfikator Ÿród³a danych</param>
		/// <param name="dataTable">Ÿród³o danych</param>
		public void SetDataSource(string dataSourceID, DataTable dataTable)
		{
			SetDataSource(dataSourceID,dataTable,true);
		}

		/// <summary>
		/// Procedura ustawiaj¹ca Ÿród³o danych grida wraz z identyfikatorem tego Ÿród³a danych.
		/// <p>Dodatkowa czynnoœæ wykonana przez procedurê PrimaryKeyColumn na podstawie klucza g³ównego.</p>
		/// </summary>
		/// <param name="dataSourceID">Identyfikator Ÿród³a danych</param>
		/// <param name="dataTable">Ÿród³o danych</param>
		/// <param name="retriveStructure">Okreœla czy struktura Ÿród³a danych ma zostaæ
		/// wczytana po ustawieniu.</param>
		public void SetDataSource(string dataSourceID, DataTable dataTable, bool retriveStructure)
		{
			// A DataTable is bound with an empty DataMember, and its key column is registered
			// under TableName.
			SetDataSource(dataSourceID,(object)dataTable,"",retriveStructure);
			if(dataTable==null)
				return;
			if((dataTable.PrimaryKey!=null)&&(dataTable.PrimaryKey.Length==1))
				this.SetTablePrimaryKeyColumn(dataTable.TableName, dataTable.PrimaryKey[0].ColumnName);
		}

		/// <summary>
		/// Procedura ustawiaj¹ca Ÿród³o danych grida wraz z identyfikatorem tego Ÿród³a danych.
		/// <p>Dodatkowa czynnoœæ wykonana przez procedurê PrimaryKeyColumn na podstawie klucza g³ównego.</p>
		/// </summary>
		/// <param name="dataSourceID">Identyfikator Ÿród³a danych</param>
		/// <param name="dataView">Ÿród³o danych</param>
		public void SetDataSource(string dataSourceID, DataView dataView)
		{
			SetDataSource(dataSourceID,dataView,true);
		}
		/// <summary>
		/// Procedura ustawiaj¹ca Ÿród³o danych grida wraz z identyfikatorem tego Ÿród³a danych.
		/// <p>Dodatkowa czynnoœæ wykonana przez procedurê PrimaryKeyColumn na podstawie klucza g³ównego.</p>
		/// </summary>
		/// <param name="dataSourceID">Identyfikator Ÿród³a danych</param>
		/// <param name="dataView">Ÿród³o danych</param>
		/// <param name="retriveStructure">Okreœla czy struktura Ÿród³a danych ma zostaæ
		/// wczytana po ustawieniu.</param>
		public void SetDataSource(string dataSourceID, DataView dataView, bool retriveStructure)
		{
			SetDataSource(dataSourceID,(object)dataView,"",retriveStructure);
			if(dataView==null)
				return;
			if(dataView.Table.PrimaryKey!=null && dataView.Table.PrimaryKey.Length==1)
				this.SetTablePrimaryKeyColumn(dataView.Table.TableName, dataView.Table.PrimaryKey[0].ColumnName);
			// A read-only DataView forces AllowEdit to False. An editable view leaves AllowEdit as
			// it was.
			if(dataView.AllowEdit==false)
				base.AllowEdit=Janus.Windows.GridEX.InheritableBoolean.False;
			
		}

		/// <summary>
		/// Procedura ustawiaj¹ca Ÿród³o danych grida wraz z identyfikatorem tego Ÿród³a danych.
		/// </summary>
		/// <param name="dataSourceID">Identyfikator Ÿród³a danych</param>
		/// <param name="list">Ÿród³o danych</param>
		public void SetDataSource(string dataSourceID,IList list)
		{
			SetDataSource(dataSourceID,list,true);
		}
		/// <summary>
		/// Procedura ustawiaj¹ca Ÿród³o danych grida wraz z identyfikatorem tego Ÿród³a danych.
		/// </summary>
		/// <param name="dataSourceID">Identyfikator Ÿród³a danych</param>
		/// <param name="list">Ÿród³o danych</param>
		public void SetDataSource(string dataSourceID,IList list, bool retriveStructure)
		{
			SetDataSource(dataSourceID,(object)list,"",retriveStructure);
		}
		#endregion

		#region Obs³uga SelectedRowsPrimaryKeys
		/// <summary>
		/// W³aœciwoœæ okreœlaj¹ca kolumnê ze klucz¹ g³ównym. Wykorzystywana
		/// przy wybieraniu danych i okreœlaniu klucza g³ównego zaznaczonych wierszy.
		/// </summary>
		public string PrimaryKeyColumn
		{
			get
			{
				if(RootTable == null)
					return "";
				// The column is stored per table key, so reading or writing it follows whichever
				// table is RootTable. Without a RootTable the getter returns "" and the setter
				// does nothing.
				if(_primaryKeyColumn.ContainsKey(RootTable.Key))
					return _primaryKeyColumn[RootTable.Key].ToString();
				else return "";
			}
			set
			{
				if(RootTable != null)
				{
					if(_primaryKeyColumn.ContainsKey(RootTable.Key))
						_primaryKeyColumn[RootTable.Key] = value;
					else
						_primaryKeyColumn.Add(RootTable.Key, value);
				}
			}
		}

		/// <summary>
		/// Procedura ustawiaj¹ca kolumnê kluczam g³ównym dla wybranej po kluczu tabeli.
		/// </summary>
		/// <param name="tableKey">Klucz tabeli</param>
		/// <param name="columnName">Nazwa kolumny z kluczem g³ównym</param>
		public void SetTablePrimaryKeyColumn(string tableKey, string columnName)
		{
			if(_primaryKeyColumn.ContainsKey(tableKey))
				_primaryKeyColumn[tableKey] = columnName;
			else
				_primaryKeyColumn.Add(tableKey, columnName);
		}

		/// <summary>
		/// Tablica par (Klucz tabeli,nazwa kolumny)
		/// </summary>
		private Hashtable _primaryKeyColumn = new Hashtable();

		/// <summary>
		/// Klucze g³ówne zaznaczonych wierszy. Wykorzystywane dla bindingu
		/// danych. Metoda get zwraca Guidy z zaznaczonych wierszy, jeœli problemy
		/// zwraca null. Metoda set zaznacza wiersze na podstawie przekazanej tablicy
		/// przekazanych Guid.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.Guid[] SelectedRowsPrimaryKeys
		{	
			get
			{
				// No selection returns null. A selection holding only non-record rows, such as
				// group headers, returns an empty array instead.
				if(SelectedItems.Count<1)
					return null;
				
				ArrayList list = new ArrayList();
				
				// Each record row must be bound through a DataRowView. Any other bound object
				// fails the cast below.
				for(int i=0; i<SelectedItems.Count; i++)
					if(SelectedItems[i].RowType==RowType.Record && SelectedItems[i].GetRow().DataRow!=null)
					{
						// Pobieram zaznaczony wiersz
						DataRowView rowView =((DataRowView)SelectedItems[i].GetRow().DataRow);
						DataRow row;
						row = rowView.Row;

						// Every table that has a selected row needs a key column registered
						// through SetTablePrimaryKeyColumn or SetDataSource. Otherwise the getter
						// throws.
						if(!_primaryKeyColumn.ContainsKey(SelectedItems[i].GetRow().Table.Key))
							throw new InvalidOperationException("Dla tabeli "+SelectedItems[i].GetRow().Table.Key+" nie określono klucza głównego.");

						// Pobieram wartoœæ kolumny klucza g³ównego typu Guid
						object value = row[(string)(_primaryKeyColumn[SelectedItems[i].GetRow().Table.Key])];

						// Dodajê klucz g³wny 
						list.Add(value);
					}
				// ToArray(typeof(Guid)) needs every collected key value to be a boxed Guid. A
				// DBNull or any other type throws InvalidCastException.
				return (Guid[])list.ToArray(typeof(Guid));
			}
			set
			{
				ArrayList list = new ArrayList();
				
				// Zaznaczenie nic nie powoduje czyszczenie zaznaczen
				if(value==null||value.Length==0)
				{
					if(SelectedItems!=null)
						SelectedItems.Clear();
					return;
				}
				
				_fireSelectionChangedEvent=false;
				try
				{
					for(int i=0;i<value.Length;i++)
						// Przegl¹danie tabel
						for(int j=0; j<Tables.Count; j++)
						{
							if(!_primaryKeyColumn.ContainsKey(Tables[j].Key))
								throw new InvalidOperationException("Dla tabeli "+Tables[j].Key+" nie określono klucza głównego.");
							// For each key, the tables are tried in collection order and the first
							// one whose key column matches wins. A table without a registered key
							// column throws only if it is reached before a match. Keys that match
							// nothing are skipped silently.
							if( Find(Tables[j].Columns[(string)(_primaryKeyColumn[Tables[j].Key])],ConditionOperator.Equal,value[i],-1,1) )
							{
								// Row is read right after a successful Find and is taken as the
								// matched row position.
								list.Add(Row);
								break;
							}
						}

					// Œwiadomie nie pozwalamy na zaznaczenie kilku wierszy spoza danej tabeli.
					// Ma to sens logiczny, w przypadku tego typu danych zazwyczaj mog¹ otoczyc
					// one kilka innych typów i ma to sens dla u¿ytkownika.
					SelectedItems.Clear();
					// The old selection is cleared only after every lookup has finished, so a
					// throw above leaves it untouched.
					for(int i=0; i<list.Count; i++)
						SelectedItems.Add((int)(list[i]));
				}
				finally
				{
					// The flag is restored but OnSelectionChanged is not called. Assigning this
					// property therefore raises none of the four Changed events, and the
					// EndCurrentEdit push back to a binding does not run for it.
					_fireSelectionChangedEvent=true;
				}
			}
		}

		#endregion

		#region Obs³uga SelectedDataRow
		/// <summary>
		/// W³aœciwoœc okreœlaj¹ca zaznaczony wiersz DataRow jeœli zaznaczony jest jeden wiersz.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SelectedDataRow
		{	
			get
			{
				// A row is returned only when exactly one item is selected and it is a record.
				// Multiple selections or a group header give null.
				if(SelectedItems.Count==1 && SelectedItems[0].RowType==RowType.Record)
					return ((DataRowView)SelectedItems[0].GetRow().DataRow).Row;
				else
					return null;
			}
		}
		#endregion

		#region Obs³uga SelectedDataRows
		/// <summary>
		/// W³aœciwoœæ okreœlaj¹ca zaznaczone wiersze DataRow.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual object SelectedDataRows
		{	
			get
			{
				DataRow row = null;
				ArrayList records = new ArrayList();

				// No selection gives null; a selection of only non-record rows gives an empty
				// array. The value is typed object but holds a DataRow[].
				if(SelectedItems.Count>=1)
				{
					for(int i=0; i<SelectedItems.Count; i++)
					{
						if(SelectedItems[i].RowType==RowType.Record)
						{
							row = ((DataRowView)SelectedItems[i].GetRow().DataRow).Row;
							records.Add(row);
						}
					}
					return records.ToArray(typeof(DataRow));
				}
				else
					return null;
			}
		}
		#endregion

		#region Obs³uga SelectedRowDataTable
		/// <summary>
		/// W³aœciwoœæ okreœlaj¹ca aktywn¹ tabelê wymagana dla rozszerzonego filtrowania podra¿nego
		/// w kombinacji z zaznaczonymi w³aœciwoœciami SelectedRowsPrimaryKeys oraz SelectedDataRow.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Object SelectedRowDataTable
		{
			get
			{
				// Follows SelectedDataRow, so it is null whenever more or fewer than one record
				// row is selected.
				if(SelectedDataRow!=null)
					return ((DataRow)SelectedDataRow).Table;
				else
					return null;
			}
		}
		#endregion

		#region Obs³uga zdarzeñ zwi¹zanych z SelectedDataRow oraz SelectedRowsPrimaryKeys
		/// <summary>
		/// Wywo³anie zdarzenia SelectedRowsPrimaryKeys
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnSelectedRowsPrimaryKeysChanged(EventArgs e)
		{
			if(SelectedRowsPrimaryKeysChanged!=null)
			{
				// Windows Forms binding listens for the <Property>Changed event, so a bound grid
				// has a subscriber here. EndCurrentEdit writes the new value to the source
				// immediately instead of waiting for validation.
				SelectedRowsPrimaryKeysChanged(this,e);
				// Wymuszam natychmiastow¹ aktualizacjê danych
				for(int i=0; i<this.DataBindings.Count; i++)
					if(DataBindings[i].PropertyName=="SelectedRowsPrimaryKeys")
						DataBindings[i].BindingManagerBase.EndCurrentEdit();
			}
		}

		/// <summary>
		/// Wywo³anie zdarzenia SelectedDataRow
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnSelectedDataRowChanged(EventArgs e)
		{
			if(SelectedDataRowChanged!=null)
			{
				SelectedDataRowChanged(this,e);
				// Wymuszam natychmiastow¹ aktualizacjê danych
				for(int i=0; i<this.DataBindings.Count; i++)
					if(DataBindings[i].PropertyName=="SelectedDataRow")
						DataBindings[i].BindingManagerBase.EndCurrentEdit();
			}
		}

		/// <summary>
		/// Wywo³anie zdarzenia SelectedDataRows
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnSelectedDataRowsChanged(EventArgs e)
		{
			if(SelectedDataRowsChanged!=null)
			{
				SelectedDataRowsChanged(this,e);
				// Wymuszam natychmiastow¹ aktualizacjê danych
				for(int i=0; i<this.DataBindings.Count; i++)
					if(DataBindings[i].PropertyName=="SelectedDataRows")
						DataBindings[i].BindingManagerBase.EndCurrentEdit();
			}
		}

		/// <summary>
		/// Wywo³anie zdarzenia SelectedRowDataTable
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnSelectedRowDataTableChanged(EventArgs e)
		{
			if(SelectedRowDataTableChanged!=null)
			{
				SelectedRowDataTableChanged(this,e);
				// Wymuszam natychmiastow¹ aktualizacjê danych
				for(int i=0; i<this.DataBindings.Count; i++)
					if(DataBindings[i].PropertyName=="SelectedRowDataTable")
						DataBindings[i].BindingManagerBase.EndCurrentEdit();
			}
		}

		/// <summary>
		/// Zdarzenie zg³aszane po zmianie SelectedRowsPrimaryKeys
		/// </summary>
		public event EventHandler SelectedRowsPrimaryKeysChanged;

		/// <summary>
		/// Zdarzenie zg³aszane po zmianie SelectedDataRow
		/// </summary>
		public event EventHandler SelectedDataRowChanged;

		/// <summary>
		/// Zdarzenie zg³aszane po zmianie SelectedDataRows
		/// </summary>
		public event EventHandler SelectedDataRowsChanged;

		/// <summary>
		/// Zdarzenie zg³aszane po zmianie SelectedRowDataTable
		/// </summary>
		public event EventHandler SelectedRowDataTableChanged;
		#endregion

		#region Show columns 
		
		private bool _showColumnsContextMenuEnable=true;
		
		/// <summary>
		/// W³aœciwoœæ okreœlaj¹ca czy menu kontetkstowe umo¿liwia wyœwietlanie
		/// okna umo¿liwiajacego ukrywanie kolumn.
		/// </summary>
		public bool ShowColumnsContextMenuEnable
		{
			get
			{
				return _showColumnsContextMenuEnable;
			}
			set
			{
				_showColumnsContextMenuEnable=value;
			}
		}


		private void _showColumns_Click(object sender, CommandEventArgs e)
		{
			// The form is created before the menu closes and shown modally, owned by this grid.
			ShowColumnsForm showColumnsForm = new ShowColumnsForm(this);
			this._menu.Close();
			showColumnsForm.ShowDialog(this);
		}
		#endregion

		#region Operacje pomocnicze na kolumnach
		/// <summary>
		/// Pobiera kolumny tabeli g³ównej.
		/// </summary>
		/// <param name="onlyVisible">Jeœli true zwraca tylko widoczne kolumny.</param>
		/// <param name="sortedByPosition">Jeœli true sortuje kolumny wed³ug ich pozycji.</param>
		/// <returns>Kolumny tabeli g³ównej.</returns>
		public GridEXColumn[] GetRootTableColumns(bool onlyVisible, bool sortedByPosition)
		{
			// RootTable must be set before this is called.
			return GetTableColumns(RootTable.Key, onlyVisible, sortedByPosition);
		}

		/// <summary>
		/// Pobiera kolumny tabeli.
		/// </summary>
		/// <param name="tableName">Nazwa tabeli.</param>
		/// <param name="onlyVisible">Jeœli true zwraca tylko widoczne kolumny.</param>
		/// <param name="sortedByPosition">Jeœli true sortuje kolumny wed³ug ich pozycji.</param>
		/// <returns>Kolumny tabeli.</returns>
		public GridEXColumn[] GetTableColumns(string tableName, bool onlyVisible, bool sortedByPosition)
		{

			GridEXTable table = Tables[tableName];

			ArrayList visibleColumnsList = new ArrayList(table.Columns.Count);
			GridEXColumn[] columnsToSort = null;
			for(int i=0; i<table.Columns.Count; i++)
				if(!onlyVisible || table.Columns[i].Visible)
					visibleColumnsList.Add(table.Columns[i]);
			// Without sorting, columns come in collection order. GridColumnsPositionComperer
			// orders them by position.
			columnsToSort = (GridEXColumn[])visibleColumnsList.ToArray(typeof(GridEXColumn));
			if(sortedByPosition)
				Array.Sort(columnsToSort,new GridColumnsPositionComperer());

			return columnsToSort;
		}
		#endregion

		#region Dodawanie, edycja i usuwanie wierszy
		private bool _addRecordContextMenuEnable=false;
		/// <summary>
		/// W³aœciwoœæ okreœlaj¹ca czy menu umo¿liwia dodanie rekordu.
		/// <p>W przypadku u¿ycia dodawania rekordów, oprócz ustawienia tego pola na <b>true</b>, nale¿y
		/// przypisaæ metodê, wywo³ywan¹ po naciœniêciu opcji "Dodaj rekord",  
		/// do zdarzenia <b>AddRecordContextMenuClick</b>.</p>
		/// </summary>
		public bool AddRecordContextMenuEnable
		{
			get
			{
				return _addRecordContextMenuEnable;
			}
			set
			{
				_addRecordContextMenuEnable=value;
			}
		}

		private bool _editRecordContextMenuEnable=false;
		/// <summary>
		/// W³aœciwoœæ okreœlaj¹ca czy menu umo¿liwia zmianê rekordu.
		/// <p>W przypadku u¿ycia zmiany rekordów, oprócz ustawienia tego pola na <b>true</b>, nale¿y
		/// przypisaæ metodê, wywo³ywan¹ po naciœniêciu opcji "Edytuj rekord",  
		/// do zdarzenia <b>EditRecordContextMenuClick</b>.</p>
		/// </summary>
		public bool EditRecordContextMenuEnable
		{
			get
			{
				return _editRecordContextMenuEnable;
			}
			set
			{
				_editRecordContextMenuEnable=value;
			}
		}

		private bool _deleteRecordContextMenuEnable=false;
		/// <summary>
		/// W³aœciwoœæ okreœlaj¹ca czy menu umo¿liwia usuniêcie rekordu.
		/// </summary>
		public bool DeleteRecordContextMenuEnable
		{
			get
			{
				return _deleteRecordContextMenuEnable;
			}
			set
			{
				_deleteRecordContextMenuEnable=value;
			}
		}

		/// <summary>
		/// The menu enables this command only when a handler is attached (see PrepareMenu).
		/// </summary>
		private void _addRecord_Click(object sender, CommandEventArgs e)
		{
			this._menu.Close();
			// Wykonanie procedury obs³ugi dla dodawania rekordu
			OnAddRecordContextMenuClick(e);
		}

		private void _editRecord_Click(object sender, CommandEventArgs e)
		{
			this._menu.Close();
			// Wykonanie procedury obs³ugi dla zmiany rekordu
			OnEditRecordContextMenuClick(e);
		}

		private void _deleteRecord_Click(object sender, CommandEventArgs e)
		{
			// Cancel starts false, so with no DeleteRecordContextMenuClick handler attached the
			// selected record rows are deleted at once.
			System.ComponentModel.CancelEventArgs args = new CancelEventArgs(false);
			
			this._menu.Close();
			// Wykonanie procedury obs³ugi dla usuwania rekordu
			OnDeleteRecordContextMenuClick(args);

			if(args.Cancel==false)
			{
				// Walks from the end, so the remaining indices stay valid if a Delete shrinks
				// SelectedItems. Row.Delete marks rows Deleted and leaves the change pending in
				// the DataTable.
				for(int i=SelectedItems.Count-1; i>=0; i--)
				{
					if(SelectedItems[i].RowType==RowType.Record)
					{
						((DataRowView)SelectedItems[i].GetRow().DataRow).Row.Delete();
					}
				}
			}
		}

		/// <summary>
		/// Zdarzenie wywo³ywane po klikniêciu Dodaj rekord w menu kontekstowym grida.
		/// <p>W przypadku u¿ycia dodawania rekordów, oprócz zdarzenia <b>AddRecordContextMenuClick</b>,
		/// nale¿y ustawiæ w³aœciwoœæ <b>AddRecordContextMenuEnable</b> na true.</p>
		/// </summary>
		public event EventHandler AddRecordContextMenuClick;

		/// <summary>
		/// Zdarzenie wywo³ywane po klikniêciu Edytuj rekord w menu kontekstowym grida.
		/// <p>W przypadku u¿ycia zmiany rekordów, oprócz zdarzenia <b>EditRecordContextMenuClick</b>,
		/// nale¿y ustawiæ w³aœciwoœæ <b>EditRecordContextMenuEnable</b> na true.</p>
		/// </summary>
		public event EventHandler EditRecordContextMenuClick;

		/// <summary>
		/// Zdarzenie wywo³ywane po klikniêciu Usuñ rekord w menu kontekstowym grida.
		/// </summary>
		public event CancelEventHandler DeleteRecordContextMenuClick;

		/// <summary>
		/// Wewnêtrzna metoda wywo³uj¹ca zdarzenie OnAddRecordContextMenuClick.
		/// </summary>
		/// <param name="e"></param>
		protected void OnAddRecordContextMenuClick(EventArgs e)
		{
			if(AddRecordContextMenuClick != null)
				AddRecordContextMenuClick(this,e);
		}

		/// <summary>
		/// Wewnêtrzna metoda wywo³uj¹ca zdarzenie OnEditRecordContextMenuClick.
		/// </summary>
		/// <param name="e"></param>
		protected void OnEditRecordContextMenuClick(EventArgs e)
		{
			if(EditRecordContextMenuClick != null)
				EditRecordContextMenuClick(this,e);
		}

		/// <summary>
		/// Wewnêtrzna metoda wywo³uj¹ca zdarzenie OnDeleteRecordContextMenuClick.
		/// </summary>
		/// <param name="e"></param>
		protected void OnDeleteRecordContextMenuClick(System.ComponentModel.CancelEventArgs e)
		{
			if(DeleteRecordContextMenuClick != null)
				DeleteRecordContextMenuClick(this,e);
		}
		#endregion

		#region Invisible columns
		private InvisibleColumnsCollection _invisibleColumn = new InvisibleColumnsCollection();

		/// <summary>
		/// Ustawiona przez u¿ytkownika kolekcja niewidocznych kolumn.
		/// </summary>
		public InvisibleColumnsCollection InvisibleColumns
		{
			get
			{
				return _invisibleColumn;
			}
		}

		/// <summary>
		/// W³aœciwoœæ dostêpowa dla kolekcji InvisibleColumn. Zwraca wiersz zawieraj¹cy
		/// klucze niewidocznych kolumn odzielone przecinkami zgodnie ze standardem CSV.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string InvisibleColumnsSet
		{
			get
			{
				string retString="";

				for(int i=0; i<InvisibleColumns.Count; i++)
				{
					if(i!=0)
						retString+=",";
					retString+=InvisibleColumns[i].Key;
				}
				return retString;
			}
			set
			{
				InvisibleColumns.Clear();
				if(value.Length==0)
					return;
				// Keys are split on every comma with no quoting, so a column key must not contain
				// a comma. A null value throws.
				string[] split = value.Split(',');
				for(int i=0; i<split.Length; i++)
					InvisibleColumns.Add(RootTable.Columns[split[i]]);
			}
		}

		/// <summary>
		/// W³aœciwoœæ dostêpowa dla kolekcji InvisibleColumn. Zwraca wiersz zawieraj¹cy
		/// klucze widocznych kolumn odzielone przecinkami zgodnie ze standardem CSV.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string VisibleColumnsSet
		{
			get
			{
				string retString="";

				if(RootTable == null)
					return "";
				// Wype³nienie zbioru kluczami
				for(int i=0; i<RootTable.Columns.Count; i++)
				{
					// The result lists root columns not in InvisibleColumns, in collection order,
					// joined by commas.
					if(!InvisibleColumns.Contains(RootTable.Columns[i]))
					{
						if(retString.Length!=0)
							retString+=",";
						retString+=RootTable.Columns[i].Key;
					}
				}

				return retString;
			}
			set
			{
				string[] split = value.Split(',');

				ArrayList alist = new ArrayList(split.Length);
				alist.AddRange(split);

				InvisibleColumns.Clear();
				for(int i=0; i<RootTable.Columns.Count; i++)
				{
					// Listed keys have Visible set to true. Every other column is only added to
					// InvisibleColumns; its Visible flag is not changed here. For example, "A,C"
					// with columns A, B, C makes A and C visible and puts B into InvisibleColumns.
					if(alist.Contains(RootTable.Columns[i].Key))
					{
						// W takim razie musimy czêœæ znaleŸæ w aktualnym zbiorze kolumn
						// i w³¹czyæ ich widocznoœæ
						RootTable.Columns[i].Visible = true;
					}
					else
					{
						InvisibleColumns.Add(RootTable.Columns[i]);
					}
				}
			}

		}
		#endregion

		#region Provider ustawieñ grida, ObjectName wymagane dla zapisu ustawieñ
		private ILayoutProvider _layoutProvider=new DefaultLayoutProvider();

		/// <summary>
		/// W³aœciwooœæ przechowuj¹ca provider ustawieñ grida.
		/// </summary>
		public ILayoutProvider LayoutProvider
		{
			get
			{
				return _layoutProvider;
			}
			set
			{
				_layoutProvider=value;
			}
		}
		#endregion


		#region W³aœciwoœci okreœlaj¹ce czy zapisywane s¹ ikony i formatowanie grida
		private bool _saveResourcesInLayout=true;

		/// <summary>
		/// W³aœciwoœæ okreœlaj¹ca czy przy zapisywaniu ustawieñ wraz z nimi zostan¹ zapisane
		/// dane kolumn typu ikona i dane formatowania grida.
		/// </summary>
		public bool SaveResourcesInLayout 
		{
			get
			{
				return _saveResourcesInLayout;
			}
			set
			{
				_saveResourcesInLayout=value;
			}
		}
		#endregion

		#region Obs³uga zapisu i wczytywania ustawieñ grida

		/// <summary>
		/// Stays empty until set, and while empty the parameterless SaveLayout and LoadLayout
		/// throw.
		/// </summary>
		private string _defaultLayoutName=String.Empty;

		/// <summary>
		/// Nazawa u¿ywana domyœlnie przy zapisywaniu i wczytywaniu ustawieñ grida.
		/// </summary>
		public string DefaultLayoutName
		{
			get
			{
				return _defaultLayoutName;
			}
			set
			{
				_defaultLayoutName=value;
			}
		}

		/// <summary>
		/// Static, so it affects LoadLayout on every grid.
		/// </summary>
		private static bool _freezTableKeys;
		/// <summary>
		/// Okreœla czy wczytanie ustawieñ zmienia kolekcje Tabel. Nale¿y tê w³aœciwoœæ zmieniæ
		/// na false, jeœli grid ma wykryæ zmianê zaznaczeñ i obs³u¿yæ takie zdarzenia jak
		/// SelectedRowsPrimaryKeys, SelectedDataRow itd.
		/// </summary>
		public static bool FreezTablesKeys
		{
			get
			{
				return _freezTableKeys;
			}
			set
			{
				_freezTableKeys=value;
			}
		}

		/// <summary>
		/// Metoda zapisuj¹ca ustawienia grida. U¿ywa jako po³¹czenia z
		/// baz¹ danych u¿ywa obiektu LayoutProvider, obiektu komunikuj¹cego siêz
		/// baza danych - przechowywalni.
		/// </summary>
		/// <param name="settingsName">Nazwa przechowywanego ustawienia</param>
		/// <param name="userID">Uniklany identyfikator u¿ytkownika</param>
		/// <returns>True jeœli ustawienia na³y zostane zapisane</returns>
		public bool SaveLayout(string settingsName, string userID)
		{
			// This strips value lists, images and drop-downs from the live grid, and also format
			// conditions, not from a copy. They stay cleared after the save.
			if(!SaveResourcesInLayout)
			{
				ClearGridResources();
				for(int i=0; i<base.Tables.Count; i++)
					base.Tables[i].FormatConditions.Clear();
			}

			string settings= this.GetLayout().GetXmlString();

			// Saved layouts are scoped by DataSourceID. The overloads without a user pass an empty
			// userID.
			return LayoutProvider.Save(DataSourceID,userID,settingsName,settings);
		}

		/// <summary>
		/// Metoda zapisuj¹ca ustawienia grida. U¿ywa jako po³¹czenia z
		/// baz¹ danych u¿ywa obiektu LayoutProvider, obiektu komunikuj¹cego siêz
		/// baza danych - przechowywalni.
		/// </summary>
		/// <returns>True jeœli ustawienia na³y zostane zapisane</returns>
		public bool SaveLayout()
		{
			// - jesli brak ustawionej nazwy domyslnej wyrzucamy wyjatek
			if(DefaultLayoutName.Equals(String.Empty))
				throw new InvalidOperationException("Właściwość DefaultLayoutName nie została ustawiona");
			return SaveLayout(DefaultLayoutName);
		}

		/// <summary>
		/// Metoda zapisuj¹ca ustawienia grida. U¿ywa jako po³¹czenia z
		/// baz¹ danych u¿ywa obiektu LayoutProvider, obiektu komunikuj¹cego siêz
		/// baza danych - przechowywalni.
		/// </summary>
		/// <param name="settingsName">Nazwa przechowywanego ustawienia</param>
		/// <returns>True jeœli ustawienia na³y zostane zapisane</returns>
		public bool SaveLayout(string settingsName)
		{
			return SaveLayout(settingsName,"");
		}

		/// <summary>
		/// Procedura zapisuj¹ca ustawienia do strumienia, nie b¹dŸ do pliku lub do
		/// innego typu przechowania danych.
		/// </summary>
		/// <param name="stream">Strumieñ u¿ywany do zapisania ustawieñ</param>
		public void SaveLayout(Stream stream)
		{
			// Unlike SaveLayout(settingsName, userID), format conditions are kept here.
			if(!SaveResourcesInLayout)
				ClearGridResources();

			SaveLayoutFile(stream);
		}

		/// <summary>
		/// Metoda pobiera nazwy zapisanych ustawieñ identyfikowanych za pomoc¹ Guidu DataSourceID.
		/// </summary>
		/// <param name="userID">Unikalny identyfikator u¿ytkownika</param>
		/// <returns></returns>
		public string[] GetSavedLayoutsNames(string userID)
		{
			return LayoutProvider.GetItemsList(DataSourceID,userID);
		}

		/// <summary>
		/// Metoda pobiera nazwy zapisanych ustawieñ identyfikowanych za pomoc¹ Guidu DataSourceID.
		/// </summary>
		/// <returns>Nazwy zapisanych ustawieñ identyfikowanych za pomoc¹ Guidu DataSourceID.</returns>
		public string[] GetSavedLayoutsNames()
		{
			return GetSavedLayoutsNames("");
		}

		/// <summary>
		/// Metoda usuwa ustawienia grida. U¿ywa jako po³¹czenia z
		/// baz¹ danych u¿ywa obiektu LayoutProvider, obiektu komunikuj¹cego siêz
		/// baza danych - przechowywalni.
		/// </summary>
		/// <param name="settingsName">Nazwa przechowywanego ustawienia</param>
		/// <param name="userID">Uniklany identyfikator u¿ytkownika</param>
		/// <returns>True jeœli ustawienia na³y zostane usuniête</returns>
		public bool DeleteLayout(string settingsName, string userID)
		{
			return LayoutProvider.Delete(DataSourceID,userID,settingsName);
		}

		/// <summary>
		/// Metoda usuwa ustawienia grida. U¿ywa jako po³¹czenia z
		/// baz¹ danych u¿ywa obiektu LayoutProvider, obiektu komunikuj¹cego siêz
		/// baza danych - przechowywalni.
		/// </summary>
		/// <param name="settingsName">Nazwa przechowywanego ustawienia</param>
		/// <returns>True jeœli ustawienia na³y zostane usuniête</returns>
		public bool DeleteLayout(string settingsName)
		{
			return DeleteLayout(settingsName,"");
		}

		/// <summary>
		/// Metoda wczytuj¹ca ustawienia grida. U¿ywa jako po³¹czenia z
		/// baz¹ danych u¿ywa obiektu LayoutProvider, obiektu komunikuj¹cego siêz
		/// baza danych - przechowywalni.
		/// </summary>
		/// <param name="settingsName">Nazwa przechowywanego ustawienia</param>
		/// <param name="userName">Nazwa u¿ytkownika</param>
		public void LoadLayout(string settingsName, string userName)
		{
			// Okreœlam klucze tabel jeœli FreezTablesKeys ustawione na true
			string[] keys = new string[base.Tables.Count];
			// keys is sized from Tables.Count before base.LoadLayout can change the table
			// collection. The saved layout is looked up under DataSourceID, userName and
			// settingsName.
			GridEXLayout layout = GridEXLayout.FromXMLString(LayoutProvider.Load(DataSourceID,userName,settingsName));
			if(FreezTablesKeys)
			{
				for(int i=0; i<Tables.Count; i++)
					keys[i]=base.Tables[i].Key;
				// Blokujemy zdarzenie zaznaczenia
				_fireSelectionChangedEvent=false;
			}

			// Wczytujemy layout i ustawiamy stare wartoci kluczy
			base.LoadLayout(layout);
			if(FreezTablesKeys)
			{
				// Restores the table keys captured before the load, so _primaryKeyColumn entries
				// keyed by table key still match. It assumes the loaded layout has at least as
				// many tables, in the same order, as the grid had before; keys.Length is the count
				// from before the load.
				for(int i=0; i<keys.Length; i++)
					Tables[i].Key=keys[i];
				// Odblokowujemy zdarzenia zaznaczenia
				_fireSelectionChangedEvent=true;
				// Raises one selection-changed notification after the load, because the flag
				// suppressed the derived events during it.
				OnSelectionChanged(EventArgs.Empty);
			}
			// The quick-filter check mark follows whether the loaded layout has a filter row.
			if(FilterRow!=null)
			{
				// Obs³uga wczytania listy bezpoœrednio z pliku ustawieñ
				_filterBar.Checked=Janus.Windows.UI.InheritableBoolean.True;
				// Removing before adding keeps exactly one subscription. Removing a handler that
				// is not attached has no effect.
				ApplyingFilter -= new CancelEventHandler(Grid_ApplyingFilter);
				ApplyingFilter += new CancelEventHandler(Grid_ApplyingFilter);
				if(RootTable.FilterCondition!=null)
				{
					foreach(IFilterCondition condition in RootTable.FilterCondition.FilterCondition.Conditions)
					{
						// Moves the current row to the filter row so that SetValue writes each
						// stored condition's first value into the filter bar cells.
						Row = FilterRow.Position;
						SetValue(condition.FilterCondition.Column,condition.FilterCondition.Value1);
					}
				}
			}
			else
				_filterBar.Checked=Janus.Windows.UI.InheritableBoolean.False;
		}

		/// <summary>
		/// Metoda wczytuj¹ca ustawienia grida. U¿ywa jako po³¹czenia z
		/// baz¹ danych u¿ywa obiektu LayoutProvider, obiektu komunikuj¹cego siêz
		/// baza danych - przechowywalni.
		/// </summary>
		/// <param name="settingsName">Nazwa przechowywanego ustawienia</param>
		public void LoadLayout(string settingsName)
		{
			LoadLayout(settingsName,"");
		}

		/// <summary>
		/// Metoda wczytuj¹ca ustawienia grida. U¿ywa jako po³¹czenia z
		/// baz¹ danych u¿ywa obiektu LayoutProvider, obiektu komunikuj¹cego siêz
		/// baza danych - przechowywalni.
		/// </summary>
		public void LoadLayout()
		{
			// - jesli brak ustawionej nazwy domyslnej wyrzucamy wyjatek
			if(DefaultLayoutName.Equals(String.Empty))
				throw new InvalidOperationException("Właściwość DefaultLayoutName nie została ustawiona");
			LoadLayout(DefaultLayoutName);
		}

		/// <summary>
		/// Czyœcizie wszystkich zasobw grida tj. ikon, formatowania, klas u¿ywanych
		/// do formatowania danych.
		/// </summary>
		private void ClearGridResources()
		{
			// Clears value lists and images in every table, then all drop-downs.
			foreach(GridEXTable table in base.Tables)
				foreach(GridEXColumn column in table.Columns)
				{
					if(column.HasValueList)
						column.ValueList.Clear();
					column.Image=null;
				}
			DropDowns.Clear();
		}
		#endregion

		#region Obs³uga grupowania
		// Grupa wskazana w obszarze GroupByBox
		private GridEXGroup _group;

		/// <summary>
		/// Metoda okreœlaj¹ca czy grid lub którakolwiek z tabel jest pogrupowana.
		/// </summary>
		/// <returns></returns>
		public bool HasGroups()
		{
			for(int i=0; i<Tables.Count; i++)
			{
			
				// Only visible columns count; a grouped but hidden column does not make this
				// return true.
				GridEXColumn[] colToSort = GetTableColumns(Tables[i].Key,true,false);
				foreach(GridEXColumn column in colToSort)
					if(column.Group!=null)
						return true;
			}
			return false;
		}
		private void _collapseAllGroups_Click(object sender, CommandEventArgs e)
		{
			CollapseGroups();
		}

		private void _expandAllGroups_Click(object sender, CommandEventArgs e)
		{
			ExpandGroups();
		}

		private void _collapseGroup_Click(object sender, CommandEventArgs e)
		{
			if(_group!=null)
				_group.Collapse();
		}

		private void _expandGroup_Click(object sender, CommandEventArgs e)
		{
			if(_group!=null)
				_group.Expand();
		}
		#endregion

		#region Obs³uga podgl¹du wydruku 
		private bool _printPreviewContextMenuEnabled=true;

		/// <summary>
		/// W³aœciwoœæ okreœlaj¹ca czy menu kontetkstowe umo¿liwia wykonanie podgl¹du wydruku.
		/// </summary>
		public bool PrintPreviewContextMenuEnabled
		{
			get
			{
				return _printPreviewContextMenuEnabled;
			}
			set
			{
				_printPreviewContextMenuEnabled=value;
			}
		}

		/// <summary>
		/// Wykonuje podgl¹d wydruku grida.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public virtual void _printPreview_Click(object sender, CommandEventArgs e)
		{
			this._menu.Close();
			GridEXPrintDocument printDoc = new GridEXPrintDocument();
			PrintDialog dlg =new PrintDialog();
			PrintPreviewDialog dlgPrev =new PrintPreviewDialog();
			dlgPrev.Text="Podgląd wydruku";
			// Uses the static Grid.Icon shared by all grids.
			dlgPrev.Icon=Icon;
			dlgPrev.ShowInTaskbar=true;
			printDoc.GridEX=this;
			try
			{
				// The document is prepared before any dialog opens, so a printer problem is
				// reported first. Only InvalidPrinterException is caught.
				printDoc.PrepareDocument();
			}
			catch(System.Drawing.Printing.InvalidPrinterException)
			{
				MessageBox.Show("Wystąpił problem z drukarką. Sprawdź czy drukarka jest poprawnie zainstalowana.","Drukowanie"
					, MessageBoxButtons.OK,MessageBoxIcon.Error);
				return;
			}

			dlg.Document=printDoc;
			dlgPrev.Document=printDoc;
			// The print dialog and the preview share printDoc. Cancel ends without a preview; OK
			// opens the preview.
			if(dlg.ShowDialog()==DialogResult.Cancel)return;
			dlgPrev.ShowDialog();
		}
		#endregion

		#region Obs³uga szybkiego filtrowania

		/// <summary>
		/// Czyœci aktualnie ustawiony filtr grida.
		/// </summary>
		public void ClearFilterBar()
		{
			this.FilterMode = Janus.Windows.GridEX.FilterMode.None;
			_filterBar.Checked = Janus.Windows.UI.InheritableBoolean.False;
			ApplyingFilter -= new CancelEventHandler(Grid_ApplyingFilter);
		}

		private void _filterBar_Click(object sender, CommandEventArgs e)
		{
			// Skoro juzs jest ustawione filtrowanie to kasujemy filtr i wychodzimy
			if(FilterMode==FilterMode.Automatic)
			{
				// The command toggles: a second click while Automatic is on turns quick filtering
				// off.
				ClearFilterBar();
				return;
			}

			FilterMode=FilterMode.Automatic;
			_filterBar.Checked=Janus.Windows.UI.InheritableBoolean.True;
			ApplyingFilter += new CancelEventHandler(Grid_ApplyingFilter);

			
			// Ustawienie filtrów
			for(int i=0;i<RootTable.Columns.Count;i++)
			{
				// Each root column gets a combo filter editor, except columns that cannot be
				// edited, which get none.
				RootTable.Columns[i].FilterEditType = Janus.Windows.GridEX.FilterEditType.Combo;
				if(RootTable.Columns[i].EditType == Janus.Windows.GridEX.EditType.NoEdit)
					RootTable.Columns[i].FilterEditType = Janus.Windows.GridEX.FilterEditType.NoEdit;
			}
		}
		
		private void Grid_ApplyingFilter(object sender, CancelEventArgs e)
		{
			// filter is edited while RootTable.FilterCondition is detached. Every exit path below
			// assigns filter back to RootTable.FilterCondition; a new return that skips this
			// leaves the grid with no filter at all.
			IFilterCondition filter = RootTable.FilterCondition;
			ConditionOperator comparisionOperator = ConditionOperator.Contains;
			object value = null;
			if(filter == null)
				filter = new GridEXFilterCondition();
			
			// Czyœcimy filtr dla bie¿¹cej kolumny
			// JEST TO MO¯LIWE NA SKUTEK ZMIANY JanusCollectionBase DOSTÊPNEGO W v3.1.006
			RootTable.FilterCondition = null;

			// Counts down so RemoveConditionAt does not shift conditions that are still to be
			// checked. Any earlier condition on CurrentColumn is dropped before a new one is
			// built; empty filter-cell text therefore just clears that column's filter.
			for(int j=filter.FilterCondition.Conditions.Count; j>0; j--)
			{
				if(filter.FilterCondition.Conditions[j-1].Column==CurrentColumn)
					filter.FilterCondition.RemoveConditionAt(j-1);
			}
			
			// Chcemy ustawiæ jakiœ filtr a nie kasowaæ je
			if(CurrentColumn!=null && FilterRow.Cells[CurrentColumn].Text.Length>0)
			{
				// Dzia³a dla kolumn ró¿nych typów danych
				if(CurrentColumn.Type == System.Type.GetType("System.Int32"))
				{
					comparisionOperator = ConditionOperator.Equal;
					
					try
					{
						// By this point the column's old condition is already removed. Text that
						// fails to parse therefore clears the column's filter instead of keeping
						// the previous one.
						value = Int32.Parse(FilterRow.Cells[CurrentColumn].Text);
					}
					catch(Exception)
					{
						RootTable.FilterCondition = filter;
						return;
					}
					
				}
				
				if(CurrentColumn.Type == System.Type.GetType("System.Int16"))
				{
					comparisionOperator = ConditionOperator.Equal;
					
					try
					{
						value = Int16.Parse(FilterRow.Cells[CurrentColumn].Text);
					}
					catch(Exception)
					{
						RootTable.FilterCondition = filter;
						return;
					}
					
				}
				
				if(CurrentColumn.Type == System.Type.GetType("System.Int64"))
				{
					comparisionOperator = ConditionOperator.Equal;
					
					try
					{
						value = Int64.Parse(FilterRow.Cells[CurrentColumn].Text);
					}
					catch(Exception)
					{
						RootTable.FilterCondition = filter;
						return;
					}
					
				}
				
				if(CurrentColumn.Type == System.Type.GetType("System.Decimal")||
					CurrentColumn.Type == System.Type.GetType("System.Nullable`1[System.Decimal]"))
				{
					comparisionOperator = ConditionOperator.Equal;
					
					try
					{
						value = FilterRow.Cells[CurrentColumn].Value;
					}
					catch(Exception)
					{
						RootTable.FilterCondition = filter;
						return;
					}
					
				}

				if(CurrentColumn.Type == System.Type.GetType("System.String"))
				{
					comparisionOperator = ConditionOperator.Contains;
					value = FilterRow.Cells[CurrentColumn].Text;
				}
				
				// Nadrz¹dne guidy, guidy z tabeli, system guidy, null guidy, <b>Wa¿ne</b>
				if(CurrentColumn.Type == System.Type.GetType("System.Guid") ||
					CurrentColumn.Type == System.Type.GetType("System.Nullable`1[System.Guid]"))
				{
					try
					{
						// Poziom tekstowego porównania
						if(CurrentColumn.CompareTarget == ColumnCompareTarget.Text)
						{
							comparisionOperator = ConditionOperator.Contains;
							value = FilterRow.Cells[CurrentColumn].Text;
						}
						// Poziom guidów
						else
						{
							comparisionOperator = ConditionOperator.Equal;
							value = FilterRow.Cells[CurrentColumn].Value;
						}
					}
					catch(Exception)
					{
						RootTable.FilterCondition = filter;
						return;
					}
				}

				if(CurrentColumn.Type == System.Type.GetType("System.Boolean"))
				{
					comparisionOperator = ConditionOperator.Equal;
					try
					{
						value = FilterRow.Cells[CurrentColumn].Value;
					}
					catch(Exception)
					{
						RootTable.FilterCondition = filter;
						return;
					}
				}

				if(CurrentColumn.Type == System.Type.GetType("System.DateTime"))
				{
					DateTime currentDate,nextDate;
					try
					{
						// DateTime.Parse uses the current culture, and the time part is dropped.
						// Any moment typed for a day becomes a Between condition from that day's
						// midnight to the following midnight. This branch adds its own condition
						// and returns, skipping the generic add below.
						currentDate = DateTime.Parse(FilterRow.Cells[CurrentColumn].Text);
						currentDate = currentDate.Date;
						nextDate = currentDate.AddDays(1);
					}
					catch(Exception)
					{
						RootTable.FilterCondition = filter;
						return;
					}
					filter.FilterCondition.AddCondition(new GridEXFilterCondition(CurrentColumn
						,ConditionOperator.Between,currentDate,nextDate));
					
					RootTable.FilterCondition = filter;
					return;
				}
				
				// Okreœlamy zachowanie dla wartoœci przechowywanych w object
				if(CurrentColumn.Type == System.Type.GetType("System.Object"))
				{
					// Zazwyczaj bêdzie to ikonka, jako wartoœæ bêdzie to dowolnie przerobiony
					// zestaw znaków
					comparisionOperator = ConditionOperator.Contains;
					value = FilterRow.Cells[CurrentColumn].Text;
				}
				
				// value stays null for column types none of the branches above handle. The user
				// then gets a message, and the column is left without a condition.
				if(value!=null)
				{
					// Dodajemy filtr
					filter.FilterCondition.AddCondition(new GridEXFilterCondition(CurrentColumn
						,comparisionOperator,value));
				}
				else 
				{
					MessageBox.Show("Filtrowanie dla tego typu danych nie zostało jeszcze zaimplementowane - "
						+CurrentColumn.Type.ToString());
				}
			}
			// Ustawiamy filtry dla wierzchniej tabeli
			RootTable.FilterCondition = filter;
			return;
		}

		private bool _quickFilterContextMenuEnabled=true;
		
		/// <summary>
		/// W³aœciwoœæ okreœlaj¹ca czy menu kontetkstowe umo¿liwia u¿ycie szybkiego
		/// filtrowania.
		/// </summary>
		public bool QuickFilterContextMenuEnabled
		{
			get
			{
				return _quickFilterContextMenuEnabled;
			}
			set
			{
				_quickFilterContextMenuEnabled=value;
			}
		}
		#endregion

		#region Obs³uga eksportu do excela
		

		private bool _exportToExcelContextMenuEnabled=true;

		/// <summary>
		/// Właściwość określająca czy menu kontekstowe umożliwia eksport danych do Excela.
		/// </summary>
		public bool ExportToExcelContextMenuEnabled
		{
			get
			{
				return _exportToExcelContextMenuEnabled;
			}
			set
			{
				_exportToExcelContextMenuEnabled=value;
			}
		}

		/// <summary>
		/// Procedura wykonuj¹ca eksport danych grida do pliku .csv, pliku który
		/// m¹zna uruchomiæ w excelu podwójnym klikiem.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public virtual void _exportToCSV_Click(object sender, CommandEventArgs e)
		{
			SaveFileDialog dlg =new SaveFileDialog();
			System.IO.StreamWriter exFile=null;
			System.Collections.ArrayList columnsKeys =new System.Collections.ArrayList();
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			GridEXRow row=null;
			string filename = "";
			bool warned=false;

			dlg.DefaultExt=".csv";
			dlg.Filter="Plik exportu (*.csv)|*.csv|Wszystkie pliki (*.*)|*.*" ;
			dlg.InitialDirectory=Application.StartupPath ;
			dlg.Title="Export do excela";

			this._menu.Close();
			// Wyœwietlanie dialogu zapisywania pliku i wybieranie pliku
			if(dlg.ShowDialog()==DialogResult.OK)
			{
				// Lets pending paint messages run before the export blocks the UI thread.
				Application.DoEvents();
				Cursor=Cursors.WaitCursor;
				filename=dlg.FileName;
				try
				{
					// The file is written in the Windows-1250 code page, not UTF-8, and any
					// existing file is overwritten (append is false).
					exFile = new StreamWriter(filename,false,System.Text.Encoding.GetEncoding("Windows-1250"));
				}
				catch(Exception)
				{
					MessageBox.Show("Zapisanie danych do pliku niepowiodło się.","Export do Excela",MessageBoxButtons.OK,MessageBoxIcon.Error);
					Cursor=Cursors.Default;
					return;
				}

				// Eksport nag³ówków
				for(int i=0;i<(RootTable.Columns.Count);i++)
				{
					// Eksport tylko widocznych kolumn i nie boolen i nie obrazów
					if(RootTable.Columns[i].ColumnType!=ColumnType.CheckBox
						&&RootTable.Columns[i].ColumnType!=ColumnType.Image
						&&RootTable.Columns[i].ColumnType!=ColumnType.ImageAndText
						&&RootTable.Columns[i].Visible)
					{
						// Dodanie w³aœciwoœci dostêpu kolumny do wyeksportowania
						columnsKeys.Add(RootTable.Columns[i].Key);
					}
				}

				// The header row uses column captions, each in quotes, joined by semicolons.
				// Columns follow the collection order of RootTable.Columns, not their display
				// position.
				for(int i=0;i<columnsKeys.Count;i++)
				{
					sb.Append("\""+RootTable.Columns[(string)(columnsKeys[i])].Caption+"\"");
					if(i<columnsKeys.Count-1)
						sb.Append(";");
		
				}
				exFile.WriteLine(sb.ToString());

				for(int i=0;i<RowCount;i++)
				{
					sb.Remove(0,sb.Length);
					row = GetRow(i);
					// Only rows of the root table are exported; child-table rows are skipped.
					// Group headers are written as one unquoted line holding the prefix and the
					// group value.
					if(row.Table.Key.Equals(RootTable.Key))
					{
						if(row.RowType == RowType.GroupHeader)
						{
							// Wypisanie wiersza nazwy grupy
							sb.Append(row.Group.GroupPrefix+" "+row.GroupValue);
							exFile.WriteLine(sb.ToString());
						}
						else
						{
							for(int j=0;j<columnsKeys.Count;j++)
							{
								// Numeric cells (decimal, double, short, int, long) write their
								// raw Value as formatted by the current culture, not the cell
								// text. They skip the semicolon and quote handling.
								sb.Append("\"");
								// Eksportujemy wartoœæ caption dla kolumn zawieraj¹cych liczby (nie wszystkie)
								// przegrywa³o przecinkami (ceny danych)
								
								
								if(row.Cells[(string)(columnsKeys[j])].Column.Type==typeof(decimal)||
									row.Cells[(string)(columnsKeys[j])].Column.Type==typeof(double)||
									row.Cells[(string)(columnsKeys[j])].Column.Type==typeof(short)||
									row.Cells[(string)(columnsKeys[j])].Column.Type==typeof(int)||
									row.Cells[(string)(columnsKeys[j])].Column.Type==typeof(long))
									sb.Append(row.Cells[(string)(columnsKeys[j])].Value);
								else
								{
									// Obs³uga zak³adanych problemów z eksportem
									if(!warned)
									{
										// Wiersz w tabeli zawiera œrednik
										if(row.Cells[(string)(columnsKeys[j])].Text.IndexOf(";")!=-1)
										{
											// The question is asked at most once per export, at
											// the first text cell containing a semicolon.
											// Replacement below happens for every cell whether or
											// not the question was asked.
											if(MessageBox.Show(
												"Eksportowane dane zawierają średniki. Aby poprawnie przeprowadzić eksport średniki zostaną zamienione na przecinki. Czy chcesz kontynuować?",
												"Eksport do Excela",
												MessageBoxButtons.YesNo,
												MessageBoxIcon.Question)==DialogResult.No)
											{
												// Answering No closes the file and deletes it, so no
												// partial export remains on disk.
												exFile.Close();
												System.IO.File.Delete(filename);
												Cursor=Cursors.Default;
												return;
											}
											warned=true;
										}
									}
									// Semicolons are the field separator, so they become commas.
									// Embedded quotes are doubled, as CSV quoting requires.
									string cell = row.Cells[(string)(columnsKeys[j])].Text.Replace(";",",");

									// Wprowadzamy procedurê escape'uj¹c¹ podwójn¹ cudzys³ów, aby daæ mo¿liwoœæ wywietlania cudzys³owów
									// i wywietlaæ œrednik
									cell=cell.Replace("\"","\"\"");
									// Text that DateTime.Parse accepts in a column not typed
									// DateTime gets "=" inserted before the opening quote just
									// appended. For example, 1-2 becomes ="1-2", which spreadsheet
									// import keeps as text instead of turning it into a date.
									// isNumber is true exactly when that parse succeeds.
									if(row.Cells[(string)(columnsKeys[j])].Column.Type != typeof(System.DateTime))
									{
										bool isNumber = true;
										try
										{
											System.DateTime.Parse(cell);
										}
										catch(System.FormatException)
										{
											isNumber = false;
										}
										// sb.Length-1 is the opening quote of this cell, because
										// that quote is the last character appended. Cells written
										// earlier in the row are not affected.
										if( isNumber)
											sb.Insert(sb.Length-1,"=");
									}
									sb.Append(cell);
								}
								sb.Append("\"");
								if(j<columnsKeys.Count-1)
									sb.Append(";");
							}
							exFile.WriteLine(sb.ToString());
						}
					}
				}
				exFile.Flush();
				exFile.Close();
				Cursor=Cursors.Default;
				if(OpenInExcelImmidiatly)
				{
					// Uruchamianie pliku w Excelu?
					Process newProcess = new Process();
					// Je¿eli excela nie znaleziono to próbujemy uruchomiæ oczywiste miejsce instalacji programu
					if(ExcelPath==null)
					{
						// With no ExcelPath, the .csv itself is started and opens in whatever
						// program the shell associates with the extension.
						newProcess.StartInfo.FileName = filename;
						newProcess.StartInfo.Arguments = "";
					}
					else
					{
						// The path is wrapped in quotes so a file name with spaces reaches
						// ExcelPath as one argument.
						newProcess.StartInfo.FileName = ExcelPath;
						newProcess.StartInfo.Arguments = "\""+filename+"\"";
					}
					try
					{
						// With ErrorDialog set, a start failure shows the system error dialog; the
						// catch below then shows a message as well.
						newProcess.StartInfo.ErrorDialog = true;
						newProcess.Start();
					}
					catch
					{
						MessageBox.Show("Wystąpił błąd podczas próby otwracia pliku \""+filename+"\".","",MessageBoxButtons.OK);
					}
				}
				else
					MessageBox.Show("Eksport zakończył się pomyślnie","Eksport do Excela",MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
		}

		private bool _openInExcelImmidiatly=false;
		/// <summary>
		/// Okreœla czy po wykonaniu eksportu plik ma zostaæ natychmiast uruchomiony.
		/// </summary>
		public bool OpenInExcelImmidiatly
		{
			get
			{
				return _openInExcelImmidiatly;
			}
			set
			{
				_openInExcelImmidiatly = value;
			}
		}

		/// <summary>
		/// When null, the exported file is opened through its file association instead.
		/// </summary>
		private string _excelPath=null;
		/// <summary>
		/// Wewnêtrzna w³aœciwoœæ przechowuj¹ca informacje o œcie¿ce excela.
		/// </summary>
		public string ExcelPath
		{
			get
			{
				return _excelPath;
			}
			set
			{
				_excelPath = value;
			}
		}


		#endregion

		#region Obs³uga kontekstowych szybkich layoutów grida (Debug mode)
		private void _debugLoadLayoutFile_Click(object sender, CommandEventArgs e)
		{
			// Za³ada layout z pliku
			this._menu.Close();
			OpenFileDialog dlg =new OpenFileDialog();
			dlg.DefaultExt=".glx" ; 
			dlg.Filter="Ustawienia grida (*.gxl)|*.gxl" ; 
			dlg.Title="Załaduj ustawienia";
			dlg.Multiselect=false;

			if(dlg.ShowDialog()==DialogResult.OK)
			{
				// FileMode.Open needs an existing file; the stream is closed once loading is done.
				using(FileStream stream = new FileStream(dlg.FileName, FileMode.Open))
					this.LoadLayoutFile(stream);
			}
		}

		private void _debugSaveLayoutFile_Click(object sender, CommandEventArgs e)
		{
			// Zapisuje layout do pliku
			this._menu.Close();
			SaveFileDialog dlg =new SaveFileDialog();
			dlg.DefaultExt=".glx" ; 
			dlg.Filter="Ustawienia grida (*.gxl)|*.gxl" ; 
			dlg.Title="Załaduj ustawienia";

			// Resources are cleared before the dialog opens, so they stay cleared even if the
			// dialog is cancelled.
			if(!SaveResourcesInLayout)
				ClearGridResources();

			if(dlg.ShowDialog()==DialogResult.OK)
			{
				// FileMode.Create overwrites any existing file.
				using(FileStream stream = new FileStream(dlg.FileName, FileMode.Create))
					this.SaveLayoutFile(stream);
			}
		}
		#endregion
	}
}
