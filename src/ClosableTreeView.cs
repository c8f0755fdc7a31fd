/*
 * Implements a user control that shows a checkbox tree view with a small "X" box in its top-right
 * corner. The control starts hidden. Clicking either the box or its label hides it again. Each
 * time visibility changes, the box is moved back to the corner.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Velletec.Library.Grid
{
  internal class ClosableTreeView : System.Windows.Forms.UserControl
  {
    private System.Windows.Forms.TreeView _uiTreeView;
    private System.Windows.Forms.Panel _close;
    private System.Windows.Forms.Label _x;
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// The tree view is docked to fill the control. Setting Visible to false last means the control
    /// stays hidden until a caller shows it.
    /// </summary>
    public ClosableTreeView()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();

      TreeView.Dock = System.Windows.Forms.DockStyle.Fill;
      TreeView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      TreeView.CheckBoxes = true;
      TreeView.FullRowSelect = false;
      _close.Click += new EventHandler(_close_Click);
      _x.Click += new EventHandler(_close_Click);
      this.Visible = false;
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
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

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this._uiTreeView = new System.Windows.Forms.TreeView();
      this._close = new System.Windows.Forms.Panel();
      this._x = new System.Windows.Forms.Label();
      this._close.SuspendLayout();
      this.SuspendLayout();
      // 
      // _uiTreeView
      // 
      this._uiTreeView.ImageIndex = -1;
      this._uiTreeView.Location = new System.Drawing.Point(0, 0);
      this._uiTreeView.Name = "_uiTreeView";
      this._uiTreeView.SelectedImageIndex = -1;
      this._uiTreeView.Size = new System.Drawing.Size(360, 248);
      this._uiTreeView.TabIndex = 0;
      // 
      // _close
      // 
      this._close.BackColor = System.Drawing.Color.White;
      this._close.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this._close.Controls.Add(this._x);
      this._close.Location = new System.Drawing.Point(344, 0);
      this._close.Name = "_close";
      this._close.Size = new System.Drawing.Size(16, 16);
      this._close.TabIndex = 1;
      // 
      // _x
      // 
      this._x.Dock = System.Windows.Forms.DockStyle.Fill;
      this._x.Location = new System.Drawing.Point(0, 0);
      this._x.Name = "_x";
      this._x.Size = new System.Drawing.Size(14, 14);
      this._x.TabIndex = 0;
      this._x.Text = "X";
      this._x.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this._x.Click += new System.EventHandler(this._x_Click);
      // 
      // ClosableTreeView
      // 
      this.Controls.Add(this._close);
      this.Controls.Add(this._uiTreeView);
      this.Name = "ClosableTreeView";
      this.Size = new System.Drawing.Size(360, 248);
      this.VisibleChanged += new System.EventHandler(this.ClosableTreeView_VisibleChanged);
      this._close.ResumeLayout(false);
      this.ResumeLayout(false);
    }
    #endregion


    public TreeView TreeView
    {
      get { return _uiTreeView; }
    }

    private void ClosableTreeView_VisibleChanged(object sender, System.EventArgs e)
    {
      // Pins the box to the tree view's right edge. With the designer width of 360 and a 16-pixel
      // box, X is 360 - 16 = 344, the same as the designer location. This runs on both show and
      // hide, so a resized control gets its box re-placed.
      _close.Location = new Point(_uiTreeView.Size.Width - _close.Size.Width, _uiTreeView.Location.Y);
      _close.Size = new Size(16, 16);
    }

    private void _x_Click(object sender, System.EventArgs e)
    {
      _close_Click(sender, e);
    }

    private void _close_Click(object sender, EventArgs e)
    {
      // Hides the whole control. Both the panel and the label route their clicks here.
      Visible = false;
    }
  }
  
}
