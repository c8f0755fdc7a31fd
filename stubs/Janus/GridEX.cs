// A stand-in for the Janus Windows Forms controls (no package serves them): the GridEX grid
// control on Windows Forms. It binds a DataTable, DataView, DataSet table or IList, shows child
// rows of a DataSet's relations under their parent rows, groups, filters with a filter row,
// selects, finds, and saves and loads its layout as XML.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Janus.Data;
using Janus.Windows.Common;
using Janus.Windows.GridEX.DataObjects;

namespace Janus.Windows.GridEX
{
	public class RowLoadEventArgs : EventArgs
	{
		public RowLoadEventArgs(GridEXRow row) { Row = row; }
		public GridEXRow Row { get; private set; }
	}

	public class GridEXSelectedItem
	{
		private readonly GridEXRow _row;
		internal GridEXSelectedItem(GridEXRow row) { _row = row; }

		public RowType RowType { get { return _row.RowType; } }
		public GridEXRow GetRow() { return _row; }
	}

	public class GridEXSelectedItemCollection
	{
		private readonly GridEX _grid;
		internal readonly List<GridEXRow> Rows = new List<GridEXRow>();

		internal GridEXSelectedItemCollection(GridEX grid) { _grid = grid; }

		public int Count { get { _grid.EnsureRows(); return Rows.Count; } }
		public GridEXSelectedItem this[int index] { get { _grid.EnsureRows(); return new GridEXSelectedItem(Rows[index]); } }

		public void Add(int position)
		{
			GridEXRow row = _grid.GetRow(position);
			if (row == null || Rows.Contains(row)) return;
			Rows.Add(row);
			_grid.SelectionChangedBy();
		}

		public void Clear()
		{
			if (Rows.Count == 0) return;
			Rows.Clear();
			_grid.SelectionChangedBy();
		}
	}

	public class GridEXLayout
	{
		private readonly string _xml;
		internal GridEXLayout(string xml) { _xml = xml; }

		public string GetXmlString() { return _xml; }
		public static GridEXLayout FromXMLString(string xml) { return new GridEXLayout(xml); }
	}

	public class GridEX : Control
	{
		internal const int GroupByBoxHeight = 26, RowHeight = 20, ColumnWidth = 120, Indent = 16;
		private const int FilterRowPosition = -2;

		private object _dataSource;
		private string _dataMember = "";
		private readonly List<GridEXRow> _rows = new List<GridEXRow>();
		private readonly List<IBindingList> _watched = new List<IBindingList>();
		private bool _dirty = true;
		private int _row = -1, _top;
		private GridEXColumn _currentColumn, _draggedColumn;
		private Point _mouse;
		private FilterMode _filterMode;
		private GridEXRow _filterRow;
		private TextBox _editor;

		public GridEX()
		{
			SetStyle(ControlStyles.Selectable | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
			Tables = new GridEXTableCollection();
			SelectedItems = new GridEXSelectedItemCollection(this);
			BuiltInTexts = new Dictionary<GridEXBuiltInText, string>();
			BuiltInTexts[GridEXBuiltInText.GroupByBoxInfo] = "Drag a column header here to group by that column.";
			DropDowns = new ArrayList();
			AllowEdit = InheritableBoolean.True;
		}

		public object DataSource { get { return _dataSource; } set { _dataSource = value; Changed(); } }
		public string DataMember { get { return _dataMember; } set { _dataMember = value ?? ""; Changed(); } }
		public GridEXTableCollection Tables { get; private set; }
		public GridEXTable RootTable { get { return Tables.Count > 0 ? Tables[0] : null; } }
		public GridEXSelectedItemCollection SelectedItems { get; private set; }
		public SelectionMode SelectionMode { get; set; }
		public Dictionary<GridEXBuiltInText, string> BuiltInTexts { get; private set; }
		public ArrayList DropDowns { get; private set; }
		public InheritableBoolean AllowEdit { get; set; }
		public InheritableBoolean AllowAddNew { get; set; }
		public InheritableBoolean AllowDelete { get; set; }
		public VisualStyle VisualStyle { get; set; }
		public HideSelection HideSelection { get; set; }
		public GridEXColumn CurrentColumn { get { return _currentColumn; } }

		public event CancelEventHandler ApplyingFilter;

		#region Structure and rows

		/// <summary>Builds the tables and their columns from the bound data.</summary>
		public void RetrieveStructure()
		{
			foreach (IBindingList list in _watched) list.ListChanged -= OnListChanged;
			_watched.Clear();
			Tables.Clear();
			_filterRow = null;
			_currentColumn = null;
			SelectedItems.Rows.Clear();
			IList source = DataRelationInfo.GetList(_dataSource, _dataMember);
			if (source != null)
			{
				DataView view = source as DataView;
				string key = view != null ? view.Table.TableName : ListBindingHelper.GetListItemType(source).Name;
				AddTable(key, ListBindingHelper.GetListItemProperties(source), null, source as IBindingList);
				if (view != null) AddChildTables(RootTable, view.Table);
			}
			Changed();
		}

		private GridEXTable AddTable(string key, PropertyDescriptorCollection properties, DataRelation relation, IBindingList watched)
		{
			GridEXTable table = new GridEXTable(this, key, properties);
			if (relation != null) table.Relation = new DataRelationInfo(relation);
			Tables.Add(table);
			if (watched != null)
			{
				watched.ListChanged += OnListChanged;
				_watched.Add(watched);
			}
			return table;
		}

		private void AddChildTables(GridEXTable parent, DataTable dataTable)
		{
			foreach (DataRelation relation in dataTable.ChildRelations)
			{
				DataView childView = relation.ChildTable.DefaultView;
				GridEXTable child = AddTable(relation.ChildTable.TableName, ((ITypedList)childView).GetItemProperties(null), relation, childView);
				parent.ChildTables.Add(child);
				AddChildTables(child, relation.ChildTable);
			}
		}

		private void OnListChanged(object sender, ListChangedEventArgs e) { Changed(); }

		internal void Changed()
		{
			_dirty = true;
			Invalidate();
		}

		internal void EnsureRows()
		{
			if (!_dirty) return;
			_dirty = false;
			HashSet<object> selected = new HashSet<object>();
			foreach (GridEXRow r in SelectedItems.Rows) selected.Add(Identity(r));
			_rows.Clear();
			SelectedItems.Rows.Clear();
			IList source = DataRelationInfo.GetList(_dataSource, _dataMember);
			if (RootTable == null || source == null) return;
			int groups = RootTable.Groups.Count;
			List<GridEXRow> records = new List<GridEXRow>();
			foreach (object item in source)
			{
				GridEXRow row = new GridEXRow(RowType.Record, RootTable, item, groups);
				if (RootTable.Accepts(row)) records.Add(row);
			}
			AddGroupRows(records, 0);
			foreach (GridEXRow r in _rows)
				if (r.RowType == RowType.Record && selected.Contains(Identity(r))) SelectedItems.Rows.Add(r);
			if (_row >= _rows.Count) _row = _rows.Count - 1;
		}

		private static object Identity(GridEXRow row)
		{
			DataRowView view = row.DataRow as DataRowView;
			return view != null ? view.Row : row.DataRow ?? row;
		}

		private void AddGroupRows(List<GridEXRow> records, int level)
		{
			if (level == RootTable.Groups.Count)
			{
				foreach (GridEXRow r in records) AddRow(r);
				return;
			}
			GridEXGroup group = RootTable.Groups[level];
			List<object> values = new List<object>();
			Dictionary<object, List<GridEXRow>> parts = new Dictionary<object, List<GridEXRow>>();
			foreach (GridEXRow r in records)
			{
				object value = r.Cells[group.Column].Value ?? DBNull.Value;
				if (!parts.ContainsKey(value)) { parts[value] = new List<GridEXRow>(); values.Add(value); }
				parts[value].Add(r);
			}
			values.Sort((a, b) => Values.Compare(a, b) ?? string.CompareOrdinal(Convert.ToString(a), Convert.ToString(b)));
			foreach (object value in values)
			{
				GridEXRow header = new GridEXRow(RowType.GroupHeader, RootTable, null, level);
				header.Group = group;
				header.GroupValue = value;
				AddRow(header);
				if (!group.Collapsed) AddGroupRows(parts[value], level + 1);
			}
		}

		private void AddRow(GridEXRow row)
		{
			row.Position = _rows.Count;
			_rows.Add(row);
			if (row.RowType != RowType.Record) return;
			OnLoadingRow(new RowLoadEventArgs(row));
			foreach (GridEXTable child in row.Table.ChildTables)
				foreach (object item in child.Relation.GetChildren(row.DataRow))
				{
					GridEXRow childRow = new GridEXRow(RowType.Record, child, item, row.Level + 1);
					if (child.Accepts(childRow)) AddRow(childRow);
				}
		}

		/// <summary>
		/// In this stub OnLoadingRow does nothing and there is no LoadingRow event, unlike GridEX,
		/// which raises LoadingRow for each row as it loads.
		/// </summary>
		protected virtual void OnLoadingRow(RowLoadEventArgs e) { }

		public int RowCount { get { EnsureRows(); return _rows.Count; } }

		public GridEXRow GetRow(int position)
		{
			EnsureRows();
			if (position == FilterRowPosition) return FilterRow;
			return position >= 0 && position < _rows.Count ? _rows[position] : null;
		}

		public GridEXRow[] GetRows()
		{
			EnsureRows();
			return _rows.ToArray();
		}

		/// <summary>The current row's position.</summary>
		public int Row
		{
			get { EnsureRows(); return _row; }
			set
			{
				EnsureRows();
				_row = value;
				if (_row >= 0 && _row < _top) _top = _row;
				else if (_row >= _top + VisibleRowCount()) _top = _row - VisibleRowCount() + 1;
				Invalidate();
			}
		}

		/// <summary>The current column's Position.</summary>
		public int Col
		{
			get { return _currentColumn == null ? -1 : _currentColumn.Position; }
			set
			{
				GridEXRow row = GetRow(_row);
				GridEXTable table = row != null ? row.Table : RootTable;
				foreach (GridEXColumn c in table.Columns) if (c.Position == value) _currentColumn = c;
				Invalidate();
			}
		}

		/// <summary>Makes the next row in the direction whose cell meets the condition the current row.</summary>
		public bool Find(GridEXColumn column, ConditionOperator conditionOperator, object value, int startRow, int direction)
		{
			GridEXFilterCondition condition = new GridEXFilterCondition(column, conditionOperator, value);
			for (int i = startRow + direction; i >= 0 && i < RowCount; i += direction)
			{
				if (_rows[i].RowType == RowType.Record && _rows[i].Table == column.Table && condition.Evaluate(_rows[i]))
				{
					Row = i;
					return true;
				}
			}
			return false;
		}

		/// <summary>Writes a value into the current row's cell: the filter row's text, or the bound data.</summary>
		public void SetValue(GridEXColumn column, object value)
		{
			GridEXRow row = GetRow(_row);
			if (row == null) return;
			if (row.RowType == RowType.FilterRow) row.Cells[column].Text = Convert.ToString(value);
			else column.Property.SetValue(row.DataRow, value);
			Invalidate();
		}

		#endregion

		#region Selection

		/// <summary>
		/// In this stub OnSelectionChanged does nothing and there is no SelectionChanged event,
		/// unlike GridEX, which raises SelectionChanged when the selection changes.
		/// </summary>
		protected virtual void OnSelectionChanged(EventArgs e) { }

		internal void SelectionChangedBy()
		{
			Invalidate();
			OnSelectionChanged(EventArgs.Empty);
		}

		#endregion

		#region Groups

		public void CollapseGroups() { SetCollapsed(true); }
		public void ExpandGroups() { SetCollapsed(false); }

		private void SetCollapsed(bool collapsed)
		{
			if (RootTable == null) return;
			foreach (GridEXGroup g in RootTable.Groups) g.Collapsed = collapsed;
			Changed();
		}

		public GridEXGroup GroupByBoxHeaderFromPoint(int x, int y)
		{
			if (RootTable == null || y >= GroupByBoxHeight) return null;
			int i = (x - 4) / (ColumnWidth + 4);
			return x >= 4 && i < RootTable.Groups.Count ? RootTable.Groups[i] : null;
		}

		#endregion

		#region Filter

		public FilterMode FilterMode
		{
			get { return _filterMode; }
			set
			{
				_filterMode = value;
				_filterRow = null;
				if (value == FilterMode.None)
				{
					foreach (GridEXTable t in Tables) t.FilterCondition = null;
					if (_editor != null) _editor.Visible = false;
				}
				Changed();
			}
		}

		/// <summary>The row above the records that a person types filter values in.</summary>
		public GridEXRow FilterRow
		{
			get
			{
				if (_filterMode == FilterMode.None || RootTable == null) return null;
				if (_filterRow == null) _filterRow = new GridEXRow(RowType.FilterRow, RootTable, null, 0) { Position = FilterRowPosition };
				return _filterRow;
			}
		}

		private void FilterTyped(GridEXColumn column, string text)
		{
			FilterRow.Cells[column].Text = text;
			_currentColumn = column;
			CancelEventArgs e = new CancelEventArgs();
			if (ApplyingFilter != null) ApplyingFilter(this, e);
			if (!e.Cancel) Changed();
		}

		private void EditFilter(GridEXColumn column, Rectangle bounds)
		{
			if (_editor == null)
			{
				_editor = new TextBox();
				_editor.TextChanged += delegate { if (_editor.Tag != null) FilterTyped((GridEXColumn)_editor.Tag, _editor.Text); };
				Controls.Add(_editor);
			}
			_editor.Tag = null;
			_editor.Text = FilterRow.Cells[column].Text;
			_editor.Tag = column;
			_editor.Bounds = bounds;
			_editor.Visible = true;
			_editor.Focus();
		}

		#endregion

		#region Layouts

		public GridEXLayout GetLayout()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = Element(doc, "GridEXLayout", "FilterMode", _filterMode.ToString());
			foreach (GridEXTable table in Tables)
			{
				XmlElement t = Element(root, "Table", "Key", table.Key, "Caption", table.Caption);
				foreach (GridEXColumn c in table.Columns)
					Element(t, "Column", "Key", c.Key, "Caption", c.Caption, "Visible", c.Visible.ToString(), "Position", c.Position.ToString());
				foreach (GridEXGroup g in table.Groups)
					Element(t, "Group", "Column", g.Column.Key);
				if (table.FilterCondition != null) WriteCondition(t, table.FilterCondition.FilterCondition);
			}
			return new GridEXLayout(doc.OuterXml);
		}

		private static XmlElement Element(XmlNode parent, string name, params string[] attributes)
		{
			XmlElement e = (parent.OwnerDocument ?? (XmlDocument)parent).CreateElement(name);
			for (int i = 0; i < attributes.Length; i += 2) e.SetAttribute(attributes[i], attributes[i + 1]);
			parent.AppendChild(e);
			return e;
		}

		private static void WriteCondition(XmlElement parent, GridEXFilterCondition c)
		{
			XmlElement e = Element(parent, "Condition",
				"Column", c.Column == null ? "" : c.Column.Key, "Operator", c.ConditionOperator.ToString(),
				"Value1", Values.ToInvariant(c.Value1), "Type1", c.Value1 == null ? "" : c.Value1.GetType().FullName,
				"Value2", Values.ToInvariant(c.Value2), "Type2", c.Value2 == null ? "" : c.Value2.GetType().FullName);
			foreach (GridEXFilterCondition child in c.Conditions) WriteCondition(e, child);
		}

		private static GridEXFilterCondition ReadCondition(GridEXTable table, XmlElement e)
		{
			GridEXFilterCondition c = new GridEXFilterCondition(table.Columns[e.GetAttribute("Column")],
				(ConditionOperator)Enum.Parse(typeof(ConditionOperator), e.GetAttribute("Operator")),
				Values.FromInvariant(e.GetAttribute("Value1"), e.GetAttribute("Type1")),
				Values.FromInvariant(e.GetAttribute("Value2"), e.GetAttribute("Type2")));
			foreach (XmlElement child in e.SelectNodes("Condition")) c.AddCondition(ReadCondition(table, child));
			return c;
		}

		/// <summary>
		/// Applies a layout: the grid's tables in order take the layout's table keys and captions,
		/// their columns (matched by key) its captions, visibility and positions, and its groups and filter.
		/// </summary>
		public void LoadLayout(GridEXLayout layout)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(layout.GetXmlString());
			FilterMode = (FilterMode)Enum.Parse(typeof(FilterMode), doc.DocumentElement.GetAttribute("FilterMode"));
			int i = 0;
			foreach (XmlElement t in doc.DocumentElement.SelectNodes("Table"))
			{
				if (i >= Tables.Count) break;
				GridEXTable table = Tables[i++];
				table.Key = t.GetAttribute("Key");
				table.Caption = t.GetAttribute("Caption");
				foreach (XmlElement e in t.SelectNodes("Column"))
				{
					GridEXColumn c = table.Columns[e.GetAttribute("Key")];
					if (c == null) continue;
					c.Caption = e.GetAttribute("Caption");
					c.Visible = bool.Parse(e.GetAttribute("Visible"));
					c.Position = int.Parse(e.GetAttribute("Position"));
				}
				table.Groups.Clear();
				foreach (XmlElement e in t.SelectNodes("Group"))
				{
					GridEXColumn c = table.Columns[e.GetAttribute("Column")];
					if (c != null) table.Groups.Add(new GridEXGroup(c));
				}
				XmlElement filter = t["Condition"];
				table.FilterCondition = filter == null ? null : ReadCondition(table, filter);
			}
			SelectedItems.Clear();
			Changed();
		}

		public void SaveLayoutFile(Stream stream)
		{
			StreamWriter writer = new StreamWriter(stream);
			writer.Write(GetLayout().GetXmlString());
			writer.Flush();
		}

		public void LoadLayoutFile(Stream stream)
		{
			LoadLayout(new GridEXLayout(new StreamReader(stream).ReadToEnd()));
		}

		#endregion

		#region Hit testing, mouse and painting

		private int HeaderTop { get { return GroupByBoxHeight; } }
		private int RowsTop { get { return HeaderTop + RowHeight + (FilterRow != null ? RowHeight : 0); } }
		private int BaseIndent { get { return RootTable == null ? 0 : RootTable.Groups.Count * Indent; } }

		/// <summary>Where a row's cells start: root records after the group indent, child records further in.</summary>
		private int CellsIndent(GridEXTable table, int level)
		{
			return table == RootTable ? BaseIndent : BaseIndent + level * Indent;
		}

		private int VisibleRowCount() { return Math.Max(1, (Height - RowsTop) / RowHeight); }

		/// <summary>The area under the mouse.</summary>
		public GridArea HitTest() { return HitTest(_mouse.X, _mouse.Y); }

		public GridArea HitTest(int x, int y)
		{
			if (y < HeaderTop) return GridArea.GroupByBox;
			if (y < HeaderTop + RowHeight) return GridArea.ColumnHeader;
			if (y < RowsTop) return GridArea.FilterRow;
			GridEXRow row = RowAt(y);
			return row != null && row.RowType == RowType.Record && ColumnAt(row.Table, x, row.Level) != null ? GridArea.Cell : GridArea.Nothing;
		}

		private GridEXRow RowAt(int y)
		{
			return y < RowsTop ? null : GetRow(_top + (y - RowsTop) / RowHeight);
		}

		private GridEXColumn ColumnAt(GridEXTable table, int x, int level)
		{
			int indent = CellsIndent(table, level);
			List<GridEXColumn> columns = table.VisibleColumns();
			int i = x < indent ? -1 : (x - indent) / ColumnWidth;
			return i >= 0 && i < columns.Count ? columns[i] : null;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			_mouse = e.Location;
			base.OnMouseMove(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			_mouse = e.Location;
			Focus();
			if (e.Button == MouseButtons.Left && RootTable != null)
			{
				GridArea area = HitTest(e.X, e.Y);
				GridEXColumn column = ColumnAt(RootTable, e.X, 0);
				if (area == GridArea.ColumnHeader) _draggedColumn = column;
				else if (area == GridArea.FilterRow && column != null)
				{
					int x = BaseIndent + RootTable.VisibleColumns().IndexOf(column) * ColumnWidth;
					EditFilter(column, new Rectangle(x, HeaderTop + RowHeight, ColumnWidth, RowHeight));
				}
				else if (area == GridArea.Cell)
				{
					GridEXRow row = RowAt(e.Y);
					Row = row.Position;
					_currentColumn = ColumnAt(row.Table, e.X, row.Level);
					bool toggle = SelectionMode == SelectionMode.MultipleSelection && (ModifierKeys & Keys.Control) != 0;
					if (toggle && SelectedItems.Rows.Remove(row)) SelectionChangedBy();
					else
					{
						if (!toggle) SelectedItems.Rows.Clear();
						SelectedItems.Add(row.Position);
					}
				}
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (_draggedColumn != null && HitTest(e.X, e.Y) == GridArea.GroupByBox && _draggedColumn.Group == null)
				RootTable.Groups.Add(new GridEXGroup(_draggedColumn));
			_draggedColumn = null;
			base.OnMouseUp(e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			_top = Math.Max(0, Math.Min(RowCount - 1, _top - e.Delta / 40));
			Invalidate();
			base.OnMouseWheel(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			EnsureRows();
			Graphics g = e.Graphics;
			g.Clear(SystemColors.Window);
			g.FillRectangle(SystemBrushes.ControlDark, 0, 0, Width, GroupByBoxHeight);
			if (RootTable == null || RootTable.Groups.Count == 0)
				TextRenderer.DrawText(g, BuiltInTexts[GridEXBuiltInText.GroupByBoxInfo], Font, new Point(6, 6), SystemColors.ControlLightLight);
			else
				for (int i = 0; i < RootTable.Groups.Count; i++)
					DrawCell(g, RootTable.Groups[i].Column.Caption, new Rectangle(4 + i * (ColumnWidth + 4), 3, ColumnWidth, RowHeight), SystemColors.Control, SystemColors.ControlText);
			if (RootTable == null) return;
			List<GridEXColumn> columns = RootTable.VisibleColumns();
			for (int i = 0; i < columns.Count; i++)
				DrawCell(g, columns[i].Caption, new Rectangle(BaseIndent + i * ColumnWidth, HeaderTop, ColumnWidth, RowHeight), SystemColors.Control, SystemColors.ControlText);
			if (FilterRow != null) DrawRow(g, FilterRow, HeaderTop + RowHeight);
			for (int i = _top, y = RowsTop; i < _rows.Count && y < Height; i++, y += RowHeight) DrawRow(g, _rows[i], y);
		}

		private void DrawRow(Graphics g, GridEXRow row, int y)
		{
			if (row.RowType == RowType.GroupHeader)
			{
				string text = (row.Group.Collapsed ? "+ " : "- ") + row.Group.GroupPrefix + " " + row.GroupValue;
				DrawCell(g, text, new Rectangle(row.Level * Indent, y, Width, RowHeight), SystemColors.ControlLight, SystemColors.ControlText);
				return;
			}
			bool selected = SelectedItems.Rows.Contains(row);
			int indent = CellsIndent(row.Table, row.Level);
			List<GridEXColumn> columns = row.Table.VisibleColumns();
			for (int i = 0; i < columns.Count; i++)
			{
				GridEXCell cell = row.Cells[columns[i]];
				Color back = row.RowType == RowType.FilterRow ? SystemColors.Info : row.Table != RootTable ? Color.AliceBlue : SystemColors.Window;
				if (selected) back = SystemColors.Highlight;
				if (cell.FormatStyle != null && !cell.FormatStyle.BackColor.IsEmpty) back = cell.FormatStyle.BackColor;
				Rectangle bounds = new Rectangle(indent + i * ColumnWidth, y, ColumnWidth, RowHeight);
				DrawCell(g, cell.Text, bounds, back, selected ? SystemColors.HighlightText : ForeColor);
				if (row.Position == _row && columns[i] == _currentColumn) ControlPaint.DrawFocusRectangle(g, Rectangle.Inflate(bounds, -2, -2));
			}
		}

		private void DrawCell(Graphics g, string text, Rectangle bounds, Color back, Color fore)
		{
			using (Brush brush = new SolidBrush(back)) g.FillRectangle(brush, bounds);
			g.DrawRectangle(SystemPens.ControlDark, bounds);
			TextRenderer.DrawText(g, text, Font, bounds, fore, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
		}

		#endregion
	}

	/// <summary>A print document whose pages show the grid's visible captions and rows.</summary>
	public class GridEXPrintDocument : System.Drawing.Printing.PrintDocument
	{
		private int _nextRow;

		public GridEX GridEX { get; set; }

		/// <summary>Throws InvalidPrinterException when the printer settings are not valid; the pages start at OnBeginPrint.</summary>
		public void PrepareDocument()
		{
			if (!PrinterSettings.IsValid) throw new System.Drawing.Printing.InvalidPrinterException(PrinterSettings);
		}

		protected override void OnBeginPrint(System.Drawing.Printing.PrintEventArgs e)
		{
			_nextRow = 0;
			base.OnBeginPrint(e);
		}

		protected override void OnPrintPage(System.Drawing.Printing.PrintPageEventArgs e)
		{
			base.OnPrintPage(e);
			// Mono's printer graphics place text in points whatever the page unit: the page is laid out in points.
			e.Graphics.PageUnit = GraphicsUnit.Point;
			RectangleF m = new RectangleF(e.MarginBounds.X * 0.72f, e.MarginBounds.Y * 0.72f, e.MarginBounds.Width * 0.72f, e.MarginBounds.Height * 0.72f);
			List<GridEXColumn> columns = GridEX.RootTable.VisibleColumns();
			float width = columns.Count == 0 ? 1 : m.Width / columns.Count, height = (GridEX.Font.Height + 6) * 0.72f, y = m.Top;
			using (Font bold = new Font(GridEX.Font, FontStyle.Bold))
				for (int i = 0; i < columns.Count; i++)
					e.Graphics.DrawString(Fit(e.Graphics, columns[i].Caption, bold, width), bold, Brushes.Black, m.Left + i * width, y);
			for (y += height; _nextRow < GridEX.RowCount && y + height <= m.Bottom; _nextRow++, y += height)
			{
				GridEXRow row = GridEX.GetRow(_nextRow);
				if (row.RowType == RowType.GroupHeader)
					e.Graphics.DrawString(row.Group.GroupPrefix + " " + row.GroupValue, GridEX.Font, Brushes.Black, m.Left, y);
				else if (row.Table == GridEX.RootTable)
					for (int i = 0; i < columns.Count; i++)
						e.Graphics.DrawString(Fit(e.Graphics, row.Cells[columns[i]].Text, GridEX.Font, width), GridEX.Font, Brushes.Black, m.Left + i * width, y);
				else
					y -= height;
			}
			e.HasMorePages = _nextRow < GridEX.RowCount;
		}

		// Mono's printer graphics draw no text laid out in a rectangle: each text is drawn at a point, shortened to fit its column with a small gap.
		private static string Fit(Graphics g, string text, Font font, float width)
		{
			while (text.Length > 0 && g.MeasureString(text, font).Width > width - 4) text = text.Substring(0, text.Length - 1);
			return text;
		}
	}
}
