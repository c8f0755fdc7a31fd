/*
 * Provides a find dialog for a Grid. It lists the grid's visible columns that are not in
 * InvisibleColumns as checkable tree nodes: a flat list for one table, or columns grouped under
 * one node per table when there are several. On Find Next, the checked columns and the typed text
 * are passed to a SearchGridControlHelper. One form is kept in a static field, so CreateInstance
 * reuses it and rebuilds the tree for the given grid; closing the form clears that field. Any
 * check change marks the cached column list stale, and the list is rebuilt only on the next Find
 * Next.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using Janus.Windows.GridEX;
using Velletec.Library.Grid;

namespace Velletec.Library.Grid {
    /// <summary>
    /// Summary description for FindForm.
    /// </summary>
    internal class FindForm : System.Windows.Forms.Form {

        private Janus.Windows.EditControls.UIGroupBox uiGroupBox1;

        private Janus.Windows.EditControls.UIGroupBox uiGroupBox2;

        private Janus.Windows.EditControls.UIGroupBox uiGroupBox3;

        private Janus.Windows.EditControls.UIButton _uiFindNextButton;

        private Janus.Windows.EditControls.UIButton _uiSelectAllColumnsButton;

        private Janus.Windows.EditControls.UIButton _uiUnselectAllColumnsButton;

        private System.Windows.Forms.TreeView _uiColumnsTreeView;

        private Janus.Windows.GridEX.EditControls.EditBox _uiSearchStringEditBox;

        private Janus.Windows.EditControls.UIButton _uiCancel;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// Shared form instance. CreateInstance sets it and FindForm_Closed resets it to null, so
        /// the next CreateInstance after closing builds a new form.
        /// </summary>
        private static FindForm _singielton;

        private Grid _grid;

        /// <summary>
        /// Returns the shared form. If one already exists, PrepareForm rebinds it to the given grid
        /// and rebuilds the tree, which discards the earlier check choices.
        /// </summary>
        public static FindForm CreateInstance(Grid grid) {
            if (_singielton == null) {
                _singielton = new FindForm(grid);
            }
            else {
                _singielton.PrepareForm(grid);
            }

            return _singielton;
        }

        /// <summary>
        /// Holds one group per table caption, each holding a ColumnToSearchInfo for every checked
        /// column. It is refilled by PrepareColumnsToSearchInfo and read by the search helper.
        /// </summary>
        private GroupedHashtable _columnsToSearchIn = new GroupedHashtable();
        private SearchGridControlHelper _searchHelper = new SearchGridControlHelper();
        /// <summary>
        /// Starts true so the first Find Next builds the column list. The AfterCheck handler sets
        /// it and PrepareColumnsToSearchInfo clears it.
        /// </summary>
        private bool _treeViewChackedStateChanged = true;

        protected FindForm(Grid grid) {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            this.Icon = Grid.Icon;

            PrepareForm(grid);
        }

        protected void PrepareForm(Grid grid) {
            _grid = grid;

            this._uiColumnsTreeView.Nodes.Clear();
            // The handler is detached while nodes are added and checked, so setting Checked on new
            // nodes does not run the cascade to child nodes.
            _uiColumnsTreeView.AfterCheck -= new TreeViewEventHandler(_uiColumnsTreeView_AfterCheck);
            if (_grid.Tables.Count > 0) {
                if (_grid.Tables.Count == 1) {
                    for (int i = 0; i < _grid.Tables[0].Columns.Count; i++) {
                        if (_grid.Tables[0].Columns[i].Visible && !_grid.InvisibleColumns.Contains(_grid.Tables[0].Columns[i])) {
                            // The column Key is kept in Tag. PrepareColumnsToSearchInfo looks the
                            // column up again by this key.
                            this._uiColumnsTreeView.Nodes.Add(_grid.Tables[0].Columns[i].Caption);
                            this._uiColumnsTreeView.Nodes[this._uiColumnsTreeView.Nodes.Count - 1].Checked = true;
                            _uiColumnsTreeView.Nodes[this._uiColumnsTreeView.Nodes.Count - 1].Tag = _grid.Tables[0].Columns[i].Key;
                        }
                    }

                }
                else {
                    // Root nodes are added in Tables order with no Tag. PrepareColumnsToSearchInfo
                    // relies on root node i matching table i.
                    foreach (GridEXTable table in _grid.Tables) {
                        TreeNode tableNode = this._uiColumnsTreeView.Nodes.Add(table.Caption);
                        for (int j = 0; j < table.Columns.Count; j++) {
                            if (table.Columns[j].Visible && !_grid.InvisibleColumns.Contains(table.Columns[j])) {
                                TreeNode columnNode = tableNode.Nodes.Add(table.Columns[j].Caption);
                                columnNode.Checked = true;                                
                                columnNode.Tag = table.Columns[j].Key;
                            }
                        }
                        // The table node is checked after its children and while the handler is
                        // detached, so no cascade runs.
                        tableNode.Checked = true;
                        tableNode.Collapse();
                    }
                }
                this._uiSelectAllColumnsButton.Enabled = true;
                this._uiUnselectAllColumnsButton.Enabled = true;
            }
            else {
                // With no tables the tree stays empty and both select buttons are disabled.
                this._uiSelectAllColumnsButton.Enabled = false;
                this._uiUnselectAllColumnsButton.Enabled = false;
            }   
            _uiColumnsTreeView.AfterCheck += new TreeViewEventHandler(_uiColumnsTreeView_AfterCheck);         
            // Calling the handler with null arguments skips the cascade branch and only marks the
            // column list stale for the rebuilt tree.
            _uiColumnsTreeView_AfterCheck(null, null);

            
        }

    
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.uiGroupBox1 = new Janus.Windows.EditControls.UIGroupBox();
            this.uiGroupBox3 = new Janus.Windows.EditControls.UIGroupBox();
            this._uiColumnsTreeView = new System.Windows.Forms.TreeView();
            this._uiSelectAllColumnsButton = new Janus.Windows.EditControls.UIButton();
            this._uiUnselectAllColumnsButton = new Janus.Windows.EditControls.UIButton();
            this.uiGroupBox2 = new Janus.Windows.EditControls.UIGroupBox();
            this._uiCancel = new Janus.Windows.EditControls.UIButton();
            this._uiFindNextButton = new Janus.Windows.EditControls.UIButton();
            this._uiSearchStringEditBox = new Janus.Windows.GridEX.EditControls.EditBox();
            ((System.ComponentModel.ISupportInitialize)(this.uiGroupBox1)).BeginInit();
            this.uiGroupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uiGroupBox3)).BeginInit();
            this.uiGroupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uiGroupBox2)).BeginInit();
            this.uiGroupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // uiGroupBox1
            // 
            this.uiGroupBox1.BackgroundStyle = Janus.Windows.EditControls.BackgroundStyle.Panel;
            this.uiGroupBox1.Controls.Add(this.uiGroupBox3);
            this.uiGroupBox1.Controls.Add(this.uiGroupBox2);
            this.uiGroupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uiGroupBox1.FrameStyle = Janus.Windows.EditControls.FrameStyle.None;
            this.uiGroupBox1.Location = new System.Drawing.Point(0, 0);
            this.uiGroupBox1.Name = "uiGroupBox1";
            this.uiGroupBox1.Size = new System.Drawing.Size(426, 298);
            this.uiGroupBox1.TabIndex = 0;
            this.uiGroupBox1.VisualStyle = Janus.Windows.UI.Dock.PanelVisualStyle.OfficeXP;
            // 
            // uiGroupBox3
            // 
            this.uiGroupBox3.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.uiGroupBox3.BackgroundStyle = Janus.Windows.EditControls.BackgroundStyle.Panel;
            this.uiGroupBox3.Controls.Add(this._uiColumnsTreeView);
            this.uiGroupBox3.Controls.Add(this._uiSelectAllColumnsButton);
            this.uiGroupBox3.Controls.Add(this._uiUnselectAllColumnsButton);
            this.uiGroupBox3.Location = new System.Drawing.Point(8, 8);
            this.uiGroupBox3.Name = "uiGroupBox3";
            this.uiGroupBox3.Size = new System.Drawing.Size(408, 192);
            this.uiGroupBox3.TabIndex = 6;
            this.uiGroupBox3.Text = "Szukaj w następujących kolumnach";
            this.uiGroupBox3.VisualStyle = Janus.Windows.UI.Dock.PanelVisualStyle.OfficeXP;
            // 
            // _uiColumnsTreeView
            // 
            this._uiColumnsTreeView.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this._uiColumnsTreeView.CheckBoxes = true;
            this._uiColumnsTreeView.ImageIndex = -1;
            this._uiColumnsTreeView.Location = new System.Drawing.Point(12, 24);
            this._uiColumnsTreeView.Name = "_uiColumnsTreeView";
            this._uiColumnsTreeView.SelectedImageIndex = -1;
            this._uiColumnsTreeView.Size = new System.Drawing.Size(388, 128);
            this._uiColumnsTreeView.TabIndex = 5;
            // 
            // _uiSelectAllColumnsButton
            // 
            this._uiSelectAllColumnsButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this._uiSelectAllColumnsButton.Location = new System.Drawing.Point(144, 160);
            this._uiSelectAllColumnsButton.Name = "_uiSelectAllColumnsButton";
            this._uiSelectAllColumnsButton.Size = new System.Drawing.Size(120, 23);
            this._uiSelectAllColumnsButton.TabIndex = 3;
            this._uiSelectAllColumnsButton.Text = "Zaznacz wszystkie";
            this._uiSelectAllColumnsButton.VisualStyle = Janus.Windows.UI.VisualStyle.Office2003;
            this._uiSelectAllColumnsButton.Click += new System.EventHandler(this._uiSelectAllColumnsButton_Click);
            // 
            // _uiUnselectAllColumnsButton
            // 
            this._uiUnselectAllColumnsButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this._uiUnselectAllColumnsButton.Location = new System.Drawing.Point(272, 160);
            this._uiUnselectAllColumnsButton.Name = "_uiUnselectAllColumnsButton";
            this._uiUnselectAllColumnsButton.Size = new System.Drawing.Size(120, 23);
            this._uiUnselectAllColumnsButton.TabIndex = 4;
            this._uiUnselectAllColumnsButton.Text = "Odznacz wszystkie";
            this._uiUnselectAllColumnsButton.VisualStyle = Janus.Windows.UI.VisualStyle.Office2003;
            this._uiUnselectAllColumnsButton.Click += new System.EventHandler(this._uiUnselectAllColumnsButton_Click);
            // 
            // uiGroupBox2
            // 
            this.uiGroupBox2.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.uiGroupBox2.BackgroundStyle = Janus.Windows.EditControls.BackgroundStyle.Panel;
            this.uiGroupBox2.Controls.Add(this._uiCancel);
            this.uiGroupBox2.Controls.Add(this._uiFindNextButton);
            this.uiGroupBox2.Controls.Add(this._uiSearchStringEditBox);
            this.uiGroupBox2.Location = new System.Drawing.Point(8, 208);
            this.uiGroupBox2.Name = "uiGroupBox2";
            this.uiGroupBox2.Size = new System.Drawing.Size(408, 80);
            this.uiGroupBox2.TabIndex = 2;
            this.uiGroupBox2.Text = "Szukany tekst";
            this.uiGroupBox2.VisualStyle = Janus.Windows.UI.Dock.PanelVisualStyle.OfficeXP;
            // 
            // _uiCancel
            // 
            this._uiCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this._uiCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._uiCancel.Location = new System.Drawing.Point(136, 48);
            this._uiCancel.Name = "_uiCancel";
            this._uiCancel.Size = new System.Drawing.Size(120, 23);
            this._uiCancel.TabIndex = 4;
            this._uiCancel.TabStop = false;
            this._uiCancel.Text = "uiButton1";
            this._uiCancel.Visible = false;
            this._uiCancel.VisualStyle = Janus.Windows.UI.VisualStyle.Office2003;
            this._uiCancel.Click += new System.EventHandler(this._uiCancel_Click);
            // 
            // _uiFindNextButton
            // 
            this._uiFindNextButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this._uiFindNextButton.Location = new System.Drawing.Point(272, 48);
            this._uiFindNextButton.Name = "_uiFindNextButton";
            this._uiFindNextButton.Size = new System.Drawing.Size(120, 23);
            this._uiFindNextButton.TabIndex = 3;
            this._uiFindNextButton.Text = "Znajdź następny";
            this._uiFindNextButton.VisualStyle = Janus.Windows.UI.VisualStyle.Office2003;
            this._uiFindNextButton.Click += new System.EventHandler(this._uiFindNextButton_Click);
            // 
            // _uiSearchStringEditBox
            // 
            this._uiSearchStringEditBox.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this._uiSearchStringEditBox.AutoScrollMargin = new System.Drawing.Size(0, 0);
            this._uiSearchStringEditBox.AutoScrollMinSize = new System.Drawing.Size(0, 0);
            this._uiSearchStringEditBox.Location = new System.Drawing.Point(12, 24);
            this._uiSearchStringEditBox.Name = "_uiSearchStringEditBox";
            this._uiSearchStringEditBox.Size = new System.Drawing.Size(388, 20);
            this._uiSearchStringEditBox.TabIndex = 1;
            this._uiSearchStringEditBox.TextAlignment = Janus.Windows.GridEX.TextAlignment.Near;
            // 
            // FindForm
            // 
            this.AcceptButton = this._uiFindNextButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this._uiCancel;
            this.ClientSize = new System.Drawing.Size(426, 298);
            this.Controls.Add(this.uiGroupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(434, 322);
            this.Name = "FindForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Szukaj";
            this.TopMost = true;
            this.Closed += new System.EventHandler(this.FindForm_Closed);
            ((System.ComponentModel.ISupportInitialize)(this.uiGroupBox1)).EndInit();
            this.uiGroupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uiGroupBox3)).EndInit();
            this.uiGroupBox3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uiGroupBox2)).EndInit();
            this.uiGroupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Sets every root node and its children to the same state. The handler is detached
        /// meanwhile so no per-node cascade runs, and the final null call marks the list stale
        /// once.
        /// </summary>
        protected void SetTreeViewNodesCheckedState(bool check) {
            _uiColumnsTreeView.AfterCheck -= new TreeViewEventHandler(this._uiColumnsTreeView_AfterCheck); 
            for (int i = 0; i < _uiColumnsTreeView.Nodes.Count; i++) {

                _uiColumnsTreeView.Nodes[i].Checked = check;
                if (_uiColumnsTreeView.Nodes[i].Nodes != null) {
                    SetChildNodesChackedState(_uiColumnsTreeView.Nodes[i], check);
                }
            }         
            _uiColumnsTreeView.AfterCheck += new TreeViewEventHandler(this._uiColumnsTreeView_AfterCheck);
            _uiColumnsTreeView_AfterCheck(null, null);
        }

        /// <summary>
        /// Changes only direct children. That reaches every column node, because the tree is at
        /// most two levels deep.
        /// </summary>
        protected void SetChildNodesChackedState(TreeNode node, bool chacked) {
            for (int i = 0; i < node.Nodes.Count; i++) {
                node.Nodes[i].Checked = chacked;
            }
        }

        /// <summary>
        /// Rebuilds the column list only if checks changed since the last build; otherwise the
        /// cached list is reused.
        /// </summary>
        private void _uiFindNextButton_Click(object sender, System.EventArgs e) {
            if (_treeViewChackedStateChanged) {
                PrepareColumnsToSearchInfo();
            }           
     
            _searchHelper.FindNext(_grid, _columnsToSearchIn, _uiSearchStringEditBox.Text);
        }

        private void _uiSelectAllColumnsButton_Click(object sender, System.EventArgs e) {
            SetTreeViewNodesCheckedState(true);
        }

        private void _uiUnselectAllColumnsButton_Click(object sender, System.EventArgs e) {
            SetTreeViewNodesCheckedState(false);
        }

        /// <summary>
        /// Adds a group for every table caption first, so a table with no checked columns still has
        /// an empty group. In single-table mode the root nodes are the columns; otherwise the
        /// columns are the children of root node i, matched to Tables[i].
        /// </summary>
        private void PrepareColumnsToSearchInfo() {
            this._columnsToSearchIn.Clear();

            for (int j = 0; j < _grid.Tables.Count; j++) {
                this._columnsToSearchIn.AddGroup(_grid.Tables[j].Caption);
            }

            if (_grid.Tables.Count == 1) {
                for (int i = 0; i < this._uiColumnsTreeView.Nodes.Count; i++) {
                    if (_uiColumnsTreeView.Nodes[i].Checked) {
                        ColumnToSearchInfo newCol = new ColumnToSearchInfo();
                        newCol.Key = _uiColumnsTreeView.Nodes[i].Tag.ToString();
                        // Index and Position are copied from the grid column, then each group is
                        // sorted with ColumnToSearchInfoComparer.
                        newCol.Index = _grid.Tables[0].Columns[newCol.Key].Index;
                        newCol.Position = _grid.Tables[0].Columns[newCol.Key].Position;
                        _columnsToSearchIn.AddItem(_grid.Tables[0].Caption, newCol);
                    }
                }
                _columnsToSearchIn[_grid.Tables[0].Caption].Sort(new ColumnToSearchInfoComparer());
            }
            else {
                for (int i = 0; i < this._uiColumnsTreeView.Nodes.Count; i++) {
                    for (int j = 0; j < _uiColumnsTreeView.Nodes[i].Nodes.Count; j++) {
                        if (_uiColumnsTreeView.Nodes[i].Nodes[j].Checked) {
                            ColumnToSearchInfo newCol = new ColumnToSearchInfo();
                            newCol.Key = _uiColumnsTreeView.Nodes[i].Nodes[j].Tag.ToString();
                            newCol.Index = _grid.Tables[i].Columns[newCol.Key].Index;
                            newCol.Position = _grid.Tables[i].Columns[newCol.Key].Position;
                            // The node text was set from the table caption, so items land in the
                            // same group that is sorted below by Tables[i].Caption.
                            _columnsToSearchIn.AddItem(_uiColumnsTreeView.Nodes[i].Text, newCol);
                        }
                    }

                    _columnsToSearchIn[_grid.Tables[i].Caption].Sort(new ColumnToSearchInfoComparer());
                }
            }   
           
            // Later Find Next clicks reuse this list until a check changes.
            _treeViewChackedStateChanged = false;

           
        }

        /// <summary>
        /// When a root node is checked or unchecked, its state is copied to its children with the
        /// handler detached, so the child changes do not re-enter. In single-table mode the root
        /// nodes have no children and nothing is copied. Every call, including those with null
        /// arguments, marks the list stale.
        /// </summary>
        private void _uiColumnsTreeView_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e) {
            if (e != null && e.Node.Parent == null) {
                this._uiColumnsTreeView.AfterCheck -= new TreeViewEventHandler(this._uiColumnsTreeView_AfterCheck);
                SetChildNodesChackedState(e.Node, e.Node.Checked);
                this._uiColumnsTreeView.AfterCheck += new TreeViewEventHandler(this._uiColumnsTreeView_AfterCheck);
            }
            _treeViewChackedStateChanged = true;
        }

        /// <summary>
        /// This button is hidden but is the form's CancelButton, so pressing Escape closes the form
        /// through it.
        /// </summary>
        private void _uiCancel_Click(object sender, System.EventArgs e) {
            this.Close();

        }

        /// <summary>
        /// Tells the helper the search is finished for the current grid, then clears the shared
        /// instance so the next CreateInstance creates a new form.
        /// </summary>
        private void FindForm_Closed(object sender, System.EventArgs e) {
            _searchHelper.SearchFinished(_grid);

            _singielton = null;
        }
    }
}
