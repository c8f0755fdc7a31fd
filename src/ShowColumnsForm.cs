/*
 * Dialog that lets the user show, hide and reorder the columns of one grid table. The combo box
 * lists table keys, and choosing one rebuilds a checkbox list of that table's columns, with each
 * column key kept in its node's Tag. Dragging nodes changes their order, and the two bulk buttons
 * check or uncheck every node. OK writes each node's check state and list index back to the
 * column's Visible and Position.
 */
namespace Velletec.Library.Grid
{
	using System;
	using System.Windows.Forms;
	using Janus.Windows.GridEX;
	using Janus.Windows.EditControls;

	internal class ShowColumnsForm : Form
	{
		private System.ComponentModel.Container components = null;
		private UIGroupBox uiGroupBox1;
		private Label label1;
		private UIGroupBox uiGroupBox2;
		private UIComboBox _uiTablesComboBox;
		private TreeView _uiColumnsTreeView;
		private UIButton _uiOKButton;
		private UIButton _uiCancelButton;
		private UIButton _uiSellectAllButton;
		private UIButton _uiDissellectAllButton;
		private Grid _grid;
		/// <summary>
		/// Key of the table whose columns fill the list; OK writes back to this table, so it must
		/// match the list contents.
		/// </summary>
		private string _currentTableName = "";

		public ShowColumnsForm(Grid grid)
		{
			InitializeComponent();
			Icon = Grid.Icon;
			_grid = grid;

			for(int i = 0; i < _grid.Tables.Count; i++)
			{
				_uiTablesComboBox.Items.Add(_grid.Tables[i].Key);
			}

			_uiTablesComboBox.SelectedIndex = 0;

			_uiColumnsTreeView.AfterSelect += new TreeViewEventHandler(_uiColumnsTreeView_AfterSelect);
			_uiSellectAllButton.Click += new EventHandler(_uiSellectAlllinkLabel_Click);
			_uiDissellectAllButton.Click += new EventHandler(_uiDissellectAlllinkLabel_Click);
			_uiTablesComboBox.SelectedIndexChanged += new EventHandler(_uiTablesComboBox_SelectedIndexChanged);

			// SelectedIndex is set before this handler is attached, so the handler is called
			// directly to fill the list for the first table.
			_uiTablesComboBox_SelectedIndexChanged(null, null);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.uiGroupBox1 = new Janus.Windows.EditControls.UIGroupBox();
			this._uiCancelButton = new Janus.Windows.EditControls.UIButton();
			this._uiOKButton = new Janus.Windows.EditControls.UIButton();
			this.uiGroupBox2 = new Janus.Windows.EditControls.UIGroupBox();
			this._uiDissellectAllButton = new Janus.Windows.EditControls.UIButton();
			this._uiSellectAllButton = new Janus.Windows.EditControls.UIButton();
			this._uiColumnsTreeView = new System.Windows.Forms.TreeView();
			this._uiTablesComboBox = new Janus.Windows.EditControls.UIComboBox();
			this.label1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.uiGroupBox1)).BeginInit();
			this.uiGroupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.uiGroupBox2)).BeginInit();
			this.uiGroupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// uiGroupBox1
			// 
			this.uiGroupBox1.BackgroundStyle = Janus.Windows.EditControls.BackgroundStyle.ControlGroupPanel;
			this.uiGroupBox1.Controls.Add(this._uiCancelButton);
			this.uiGroupBox1.Controls.Add(this._uiOKButton);
			this.uiGroupBox1.Controls.Add(this.uiGroupBox2);
			this.uiGroupBox1.Controls.Add(this._uiTablesComboBox);
			this.uiGroupBox1.Controls.Add(this.label1);
			this.uiGroupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiGroupBox1.FrameStyle = Janus.Windows.EditControls.FrameStyle.None;
			this.uiGroupBox1.Location = new System.Drawing.Point(0, 0);
			this.uiGroupBox1.Name = "uiGroupBox1";
			this.uiGroupBox1.Size = new System.Drawing.Size(464, 304);
			this.uiGroupBox1.TabIndex = 0;
			this.uiGroupBox1.VisualStyle = Janus.Windows.UI.Dock.PanelVisualStyle.VS2005;
			// 
			// _uiCancelButton
			// 
			this._uiCancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this._uiCancelButton.Appearance = Janus.Windows.UI.Appearance.FlatBorderless;
			this._uiCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._uiCancelButton.Location = new System.Drawing.Point(352, 272);
			this._uiCancelButton.Name = "_uiCancelButton";
			this._uiCancelButton.Size = new System.Drawing.Size(96, 23);
			this._uiCancelButton.TabIndex = 4;
			this._uiCancelButton.Text = "Anuluj";
			this._uiCancelButton.VisualStyle = Janus.Windows.UI.VisualStyle.Office2003;
			this._uiCancelButton.Click += new System.EventHandler(this._uiCancelButton_Click);
			// 
			// _uiOKButton
			// 
			this._uiOKButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this._uiOKButton.Appearance = Janus.Windows.UI.Appearance.FlatBorderless;
			this._uiOKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._uiOKButton.Location = new System.Drawing.Point(240, 272);
			this._uiOKButton.Name = "_uiOKButton";
			this._uiOKButton.Size = new System.Drawing.Size(96, 23);
			this._uiOKButton.TabIndex = 3;
			this._uiOKButton.Text = "OK";
			this._uiOKButton.VisualStyle = Janus.Windows.UI.VisualStyle.Office2003;
			this._uiOKButton.Click += new System.EventHandler(this._uiOKButton_Click);
			// 
			// uiGroupBox2
			// 
			this.uiGroupBox2.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.uiGroupBox2.BackgroundStyle = Janus.Windows.EditControls.BackgroundStyle.ControlGroupPanel;
			this.uiGroupBox2.Controls.Add(this._uiDissellectAllButton);
			this.uiGroupBox2.Controls.Add(this._uiSellectAllButton);
			this.uiGroupBox2.Controls.Add(this._uiColumnsTreeView);
			this.uiGroupBox2.Location = new System.Drawing.Point(8, 40);
			this.uiGroupBox2.Name = "uiGroupBox2";
			this.uiGroupBox2.Size = new System.Drawing.Size(448, 224);
			this.uiGroupBox2.TabIndex = 2;
			this.uiGroupBox2.Text = "Dostępne kolumny";
			this.uiGroupBox2.VisualStyle = Janus.Windows.UI.Dock.PanelVisualStyle.VS2005;
			// 
			// _uiDissellectAllButton
			// 
			this._uiDissellectAllButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._uiDissellectAllButton.BackColor = System.Drawing.Color.Transparent;
			this._uiDissellectAllButton.Location = new System.Drawing.Point(328, 194);
			this._uiDissellectAllButton.Name = "_uiDissellectAllButton";
			this._uiDissellectAllButton.Size = new System.Drawing.Size(112, 23);
			this._uiDissellectAllButton.TabIndex = 2;
			this._uiDissellectAllButton.Text = "Odznacz wszystkie";
			this._uiDissellectAllButton.VisualStyle = Janus.Windows.UI.VisualStyle.Office2003;
			// 
			// _uiSellectAllButton
			// 
			this._uiSellectAllButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._uiSellectAllButton.BackColor = System.Drawing.Color.Transparent;
			this._uiSellectAllButton.Location = new System.Drawing.Point(200, 194);
			this._uiSellectAllButton.Name = "_uiSellectAllButton";
			this._uiSellectAllButton.Size = new System.Drawing.Size(112, 23);
			this._uiSellectAllButton.TabIndex = 1;
			this._uiSellectAllButton.Text = "Zaznacz wszystkie";
			this._uiSellectAllButton.VisualStyle = Janus.Windows.UI.VisualStyle.Office2003;
			// 
			// _uiColumnsTreeView
			// 
			this._uiColumnsTreeView.AllowDrop = true;
			this._uiColumnsTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this._uiColumnsTreeView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this._uiColumnsTreeView.CheckBoxes = true;
			this._uiColumnsTreeView.FullRowSelect = true;
			this._uiColumnsTreeView.ImageIndex = -1;
			this._uiColumnsTreeView.Location = new System.Drawing.Point(8, 16);
			this._uiColumnsTreeView.Name = "_uiColumnsTreeView";
			this._uiColumnsTreeView.SelectedImageIndex = -1;
			this._uiColumnsTreeView.ShowPlusMinus = false;
			this._uiColumnsTreeView.Size = new System.Drawing.Size(432, 171);
			this._uiColumnsTreeView.TabIndex = 0;
			this._uiColumnsTreeView.DragOver += new System.Windows.Forms.DragEventHandler(this._uiColumnsTreeView_DragOver);
			this._uiColumnsTreeView.DragEnter += new System.Windows.Forms.DragEventHandler(this._uiColumnsTreeView_DragEnter);
			this._uiColumnsTreeView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this._uiColumnsTreeView_ItemDrag);
			this._uiColumnsTreeView.DragDrop += new System.Windows.Forms.DragEventHandler(this._uiColumnsTreeView_DragDrop);
			// 
			// _uiTablesComboBox
			// 
			this._uiTablesComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this._uiTablesComboBox.BorderStyle = Janus.Windows.UI.BorderStyle.Sunken;
			this._uiTablesComboBox.ComboStyle = Janus.Windows.EditControls.ComboStyle.DropDownList;
			this._uiTablesComboBox.Location = new System.Drawing.Point(120, 14);
			this._uiTablesComboBox.Name = "_uiTablesComboBox";
			this._uiTablesComboBox.Size = new System.Drawing.Size(336, 20);
			this._uiTablesComboBox.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Tabela:";
			// 
			// ShowColumnsForm
			// 
			this.AcceptButton = this._uiOKButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this._uiCancelButton;
			this.ClientSize = new System.Drawing.Size(464, 304);
			this.Controls.Add(this.uiGroupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MinimumSize = new System.Drawing.Size(472, 320);
			this.Name = "ShowColumnsForm";
			this.Text = "Pokaż / Ukryj kolumny";
			((System.ComponentModel.ISupportInitialize)(this.uiGroupBox1)).EndInit();
			this.uiGroupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.uiGroupBox2)).EndInit();
			this.uiGroupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		
		#region Private functions

		private void UpdateColumnsInTreeView(string tableName)
		{
			GridEXColumn[] columns = _grid.GetTableColumns(tableName, false, true);

			_uiColumnsTreeView.BeginUpdate();
			// The list is rebuilt on every table change, so unsaved checks and order for the
			// previous table are lost.
			_uiColumnsTreeView.Nodes.Clear();

			for (int i = 0; i < columns.Length; i++)
			{
				// Columns in the grid's InvisibleColumns get no node, so OK never changes their
				// Visible or Position.
				if(_grid.InvisibleColumns.Contains(columns[i]) == false)				
				{
					_uiColumnsTreeView.Nodes.Add(new TreeNode(columns[i].Caption));
					// OK looks the column up by this key, not by the caption shown.
					_uiColumnsTreeView.Nodes[_uiColumnsTreeView.Nodes.Count - 1].Tag = columns[i].Key;
					_uiColumnsTreeView.Nodes[_uiColumnsTreeView.Nodes.Count - 1].Checked = columns[i].Visible; 
				}
			}

			_uiColumnsTreeView.EndUpdate();
		}

		/// <summary>
		/// Sets the check box of every top-level node; BeginUpdate and EndUpdate hold repainting
		/// until all are set.
		/// </summary>
		protected void MarkAllNodesInTreeView(TreeView treeView, bool check)
		{
			treeView.BeginUpdate();

			for(int i = 0; i < treeView.Nodes.Count; i++)
				treeView.Nodes[i].Checked = check;

			treeView.EndUpdate();
		}

		#endregion

		#region Event handlers

		private void _uiColumnsTreeView_ItemDrag(object sender, ItemDragEventArgs e)
		{
			// The TreeNode itself is the drag payload, which DragEnter and DragDrop fetch by its
			// type-name format.
			DoDragDrop(e.Item, DragDropEffects.Move);
		}

		
		private void _uiColumnsTreeView_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (e.Data.GetDataPresent("System.Windows.Forms.TreeNode", false))
				e.Effect = DragDropEffects.Move;
			else
				e.Effect = DragDropEffects.None;
		}


		private void _uiColumnsTreeView_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			TreeView treeView = (TreeView)sender;

			// Drag coordinates are in screen space, so they are converted to client space before
			// hit-testing; the node under the cursor becomes SelectedNode, which DragDrop then
			// uses as the drop target.
			TreeNode selectedNode = treeView.GetNodeAt(treeView.PointToClient(new System.Drawing.Point(e.X, e.Y)));
			
			if(selectedNode != null)
				treeView.SelectedNode = selectedNode;
		}


		private void _uiColumnsTreeView_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			TreeView senderTV = (TreeView)sender;
			
			TreeNode draggedNode = (TreeNode) e.Data.GetData("System.Windows.Forms.TreeNode", true);
			TreeNode selectedNode = null;
			selectedNode = senderTV.SelectedNode;

			// The node must leave the collection before it is reinserted. Index is read after
			// removal: in A B C D, dragging B onto D gives A C D B. A node dropped on itself stays.
			if(draggedNode == selectedNode)
				return;
			draggedNode.Remove();
			senderTV.Nodes.Insert(selectedNode.Index + 1, draggedNode);
		}


		private void _uiTablesComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The combo holds table keys, so the item's Value serves as the key for both the list
			// and OK.
			_currentTableName = _uiTablesComboBox.SelectedItem.Value.ToString();
			UpdateColumnsInTreeView(_currentTableName);
		}


		private void _uiColumnsTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{

		}


		private void _uiSellectAlllinkLabel_Click(object sender, EventArgs e)
		{
			MarkAllNodesInTreeView(_uiColumnsTreeView, true);
		}


		private void _uiDissellectAlllinkLabel_Click(object sender, EventArgs e)
		{
			MarkAllNodesInTreeView(_uiColumnsTreeView, false);
		}


		private void _uiOKButton_Click(object sender, EventArgs e)
		{
			// List order becomes column order: with nodes A C D B, column B gets Position 3.
			// Visible follows each check box. The button's DialogResult.OK closes the form after
			// this runs.
			for(int i = 0; i < _uiColumnsTreeView.Nodes.Count; i++)
			{
				_grid.Tables[_currentTableName].Columns[_uiColumnsTreeView.Nodes[i].Tag.ToString()].Visible = _uiColumnsTreeView.Nodes[i].Checked;
				_grid.Tables[_currentTableName].Columns[_uiColumnsTreeView.Nodes[i].Tag.ToString()].Position = i;
			}
		}


		private void _uiCancelButton_Click(object sender, EventArgs e)
		{
			// The grid is left unchanged; the button also carries DialogResult.Cancel.
			this.Close();
		}

		#endregion

	} //class ShowColumnsForm

}
