// A stand-in for the Janus Windows Forms controls (no package serves them): the tables, columns,
// rows, cells, groups and filter conditions of the GridEX stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using Janus.Data;
using Janus.Windows.Common;
using Janus.Windows.GridEX.DataObjects;

namespace Janus.Data
{
	/// <summary>
	/// This stub's ConditionOperator has only these three members, while Janus's has many more,
	/// such as NotEqual, GreaterThan and BeginsWith.
	/// </summary>
	public enum ConditionOperator { Equal, Contains, Between }
}

namespace Janus.Windows.GridEX
{
	public enum InheritableBoolean { Default, True, False }
	public enum VisualStyle { Standard, Office2003 }
	public enum HideSelection { Hide, Highlight }
	public enum SelectionMode { SingleSelection, MultipleSelection }
	public enum RowType { Record, GroupHeader, FilterRow }
	public enum GridArea { Nothing, GroupByBox, ColumnHeader, FilterRow, Cell }
	public enum FilterMode { None, Automatic }
	public enum ColumnType { Text, CheckBox, Image, ImageAndText }
	public enum EditType { TextBox, CheckBox, NoEdit }
	public enum FilterEditType { TextBox, Combo, NoEdit }
	public enum ColumnCompareTarget { Value, Text }
	public enum GridEXBuiltInText { GroupByBoxInfo }
	public enum TextAlignment { Near, Far, Center }

	public class GridEXTableCollection : Collection<GridEXTable>
	{
		public GridEXTable this[string key]
		{
			get { foreach (GridEXTable t in this) if (t.Key == key) return t; return null; }
		}
	}

	public class GridEXColumnCollection : Collection<GridEXColumn>
	{
		public GridEXColumn this[string key]
		{
			get { foreach (GridEXColumn c in this) if (c.Key == key) return c; return null; }
		}
	}

	public class GridEXGroupCollection : Collection<GridEXGroup>
	{
		private readonly GridEXTable _table;
		internal GridEXGroupCollection(GridEXTable table) { _table = table; }

		protected override void InsertItem(int index, GridEXGroup item) { base.InsertItem(index, item); _table.Changed(); }
		protected override void RemoveItem(int index) { base.RemoveItem(index); _table.Changed(); }
		protected override void ClearItems() { base.ClearItems(); _table.Changed(); }
	}

	public class GridEXTable
	{
		private IFilterCondition _filterCondition;

		internal GridEXTable(GridEX grid, string key, PropertyDescriptorCollection properties)
		{
			Grid = grid;
			Key = Caption = key;
			Columns = new GridEXColumnCollection();
			Groups = new GridEXGroupCollection(this);
			foreach (PropertyDescriptor p in properties)
				if (!typeof(IBindingList).IsAssignableFrom(p.PropertyType))
					Columns.Add(new GridEXColumn(this, p, Columns.Count));
		}

		internal GridEX Grid { get; private set; }
		internal DataRelationInfo Relation { get; set; }
		internal List<GridEXTable> ChildTables { get; } = new List<GridEXTable>();

		public string Key { get; set; }
		public string Caption { get; set; }
		public GridEXColumnCollection Columns { get; private set; }
		public GridEXGroupCollection Groups { get; private set; }
		public ArrayList FormatConditions { get; } = new ArrayList();

		public IFilterCondition FilterCondition
		{
			get { return _filterCondition; }
			set { _filterCondition = value; Changed(); }
		}

		internal void Changed() { Grid.Changed(); }

		internal bool Accepts(GridEXRow row)
		{
			return _filterCondition == null || _filterCondition.FilterCondition.Evaluate(row);
		}

		/// <summary>The visible columns in Position order.</summary>
		internal List<GridEXColumn> VisibleColumns()
		{
			List<GridEXColumn> list = new List<GridEXColumn>();
			foreach (GridEXColumn c in Columns) if (c.Visible) list.Add(c);
			list.Sort((a, b) => a.Position != b.Position ? a.Position.CompareTo(b.Position) : a.Index.CompareTo(b.Index));
			return list;
		}
	}

	public class GridEXColumn
	{
		private bool _visible = true;
		private int _position;

		internal GridEXColumn(GridEXTable table, PropertyDescriptor property, int index)
		{
			Table = table;
			Property = property;
			Key = Caption = property.Name;
			Type = property.PropertyType;
			Index = _position = index;
			ColumnType = Type == typeof(bool) ? ColumnType.CheckBox : typeof(Image).IsAssignableFrom(Type) ? ColumnType.Image : ColumnType.Text;
			EditType = property.IsReadOnly ? EditType.NoEdit : Type == typeof(bool) ? EditType.CheckBox : EditType.TextBox;
		}

		internal PropertyDescriptor Property { get; private set; }
		internal GridEXTable Table { get; private set; }

		public string Key { get; set; }
		public string Caption { get; set; }
		public Type Type { get; private set; }
		public int Index { get; private set; }
		public bool ShowInFieldChooser { get; set; } = true;
		public ColumnType ColumnType { get; set; }
		public EditType EditType { get; set; }
		public FilterEditType FilterEditType { get; set; }
		public ColumnCompareTarget CompareTarget { get; set; }
		public Image Image { get; set; }
		/// <summary>Texts shown in place of the values that it holds.</summary>
		public Hashtable ValueList { get; } = new Hashtable();
		public bool HasValueList { get { return ValueList.Count > 0; } }

		public bool Visible
		{
			get { return _visible; }
			set { _visible = value; Table.Changed(); }
		}

		public int Position
		{
			get { return _position; }
			set { _position = value; Table.Changed(); }
		}

		public GridEXGroup Group
		{
			get { foreach (GridEXGroup g in Table.Groups) if (g.Column == this) return g; return null; }
		}
	}

	public class GridEXGroup
	{
		public GridEXGroup(GridEXColumn column)
		{
			Column = column;
			GroupPrefix = column.Caption + ":";
		}

		public GridEXColumn Column { get; private set; }
		public string GroupPrefix { get; set; }
		internal bool Collapsed { get; set; }

		public void Collapse() { Collapsed = true; Column.Table.Changed(); }
		public void Expand() { Collapsed = false; Column.Table.Changed(); }
	}

	public class GridEXRow
	{
		internal GridEXRow(RowType rowType, GridEXTable table, object dataRow, int level)
		{
			RowType = rowType;
			Table = table;
			DataRow = dataRow;
			Level = level;
			Cells = new GridEXCellCollection(this);
		}

		internal int Level { get; private set; }

		public RowType RowType { get; private set; }
		public GridEXTable Table { get; private set; }
		/// <summary>The bound item: a DataRowView, or the list's object.</summary>
		public object DataRow { get; private set; }
		public int Position { get; internal set; }
		public GridEXCellCollection Cells { get; private set; }
		public GridEXGroup Group { get; internal set; }
		public object GroupValue { get; internal set; }

		/// <summary>The number of child records under this row.</summary>
		public int Children
		{
			get
			{
				int count = 0;
				foreach (GridEXTable child in Table.ChildTables) count += child.Relation.GetChildren(DataRow).Count;
				return count;
			}
		}
	}

	public class GridEXCellCollection
	{
		private readonly GridEXRow _row;
		private readonly Dictionary<GridEXColumn, GridEXCell> _cells = new Dictionary<GridEXColumn, GridEXCell>();

		internal GridEXCellCollection(GridEXRow row) { _row = row; }

		public GridEXCell this[GridEXColumn column]
		{
			get
			{
				GridEXCell cell;
				if (!_cells.TryGetValue(column, out cell)) _cells[column] = cell = new GridEXCell(_row, column);
				return cell;
			}
		}

		public GridEXCell this[string key] { get { return this[_row.Table.Columns[key]]; } }
		public GridEXCell this[int index] { get { return this[_row.Table.Columns[index]]; } }
	}

	public class GridEXCell
	{
		private readonly GridEXRow _row;
		private string _text = "";
		private GridEXFormatStyle _formatStyle;

		internal GridEXCell(GridEXRow row, GridEXColumn column)
		{
			_row = row;
			Column = column;
		}

		public GridEXColumn Column { get; private set; }

		/// <summary>The bound value; in the filter row, the typed text converted to the column's type.</summary>
		public object Value
		{
			get
			{
				if (_row.RowType == RowType.FilterRow) return _text.Length == 0 ? null : Values.ConvertTo(_text, Column.Type);
				return _row.DataRow == null ? null : Column.Property.GetValue(_row.DataRow);
			}
		}

		public string Text
		{
			get
			{
				if (_row.RowType == RowType.FilterRow) return _text;
				object value = Value;
				if (value != null && Column.ValueList.ContainsKey(value)) return Convert.ToString(Column.ValueList[value]);
				return value == null || value is DBNull ? "" : Convert.ToString(value);
			}
			set { _text = value ?? ""; }
		}

		public GridEXFormatStyle FormatStyle
		{
			get { return _formatStyle; }
			set { _formatStyle = value; if (value != null) value.Owner = _row.Table.Grid; _row.Table.Grid.Invalidate(); }
		}
	}

	public class GridEXFormatStyle
	{
		private Color _backColor = Color.Empty;
		internal GridEX Owner { get; set; }

		public Color BackColor
		{
			get { return _backColor; }
			set { _backColor = value; if (Owner != null) Owner.Invalidate(); }
		}

		public void ResetBackColor() { BackColor = Color.Empty; }
	}

	public interface IFilterCondition
	{
		GridEXFilterCondition FilterCondition { get; }
	}

	/// <summary>
	/// A condition on a column, or (with no column) a composite whose conditions must all hold.
	/// </summary>
	public class GridEXFilterCondition : IFilterCondition
	{
		public GridEXFilterCondition() { }

		public GridEXFilterCondition(GridEXColumn column, ConditionOperator conditionOperator, object value1)
			: this(column, conditionOperator, value1, null) { }

		public GridEXFilterCondition(GridEXColumn column, ConditionOperator conditionOperator, object value1, object value2)
		{
			Column = column;
			ConditionOperator = conditionOperator;
			Value1 = value1;
			Value2 = value2;
		}

		public GridEXColumn Column { get; set; }
		public ConditionOperator ConditionOperator { get; set; }
		public object Value1 { get; set; }
		public object Value2 { get; set; }
		public List<GridEXFilterCondition> Conditions { get; } = new List<GridEXFilterCondition>();

		GridEXFilterCondition IFilterCondition.FilterCondition { get { return this; } }

		public void AddCondition(GridEXFilterCondition condition) { Conditions.Add(condition); }
		public void RemoveConditionAt(int index) { Conditions.RemoveAt(index); }

		internal bool Evaluate(GridEXRow row)
		{
			foreach (GridEXFilterCondition c in Conditions) if (!c.Evaluate(row)) return false;
			if (Column == null || Column.Table != row.Table) return true;
			GridEXCell cell = row.Cells[Column];
			switch (ConditionOperator)
			{
				case ConditionOperator.Contains:
					return cell.Text.IndexOf(Convert.ToString(Value1), StringComparison.CurrentCultureIgnoreCase) >= 0;
				case ConditionOperator.Between:
					return Values.Compare(cell.Value, Value1) >= 0 && Values.Compare(cell.Value, Value2) <= 0;
				default:
					return Values.Compare(cell.Value, Value1) == 0;
			}
		}
	}
}
