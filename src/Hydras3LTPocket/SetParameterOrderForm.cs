/*
 * Lets the user pick which sonde parameters are displayed and in what order, then writes that
 * choice back to the sonde. Each row stands for one entry of sonde.Parameters, and its ImageIndex
 * holds that entry's 1-based position, used as the handle both to find the setup again and to fill
 * sonde.ParameterDisplay. The constructor adds rows in parameter order, Load checks the displayed
 * handles and moves them to the top in display order, the up and down buttons reorder rows, and
 * saving sends the checked rows' handles in list order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Hydras3LTPocket
{
    public class SetParameterOrderForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button downButton;
        private System.Windows.Forms.Button upButton;
        private System.Windows.Forms.ListView paramListView;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.Label label1;
        private TSelvenorSonde sonde;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button exitButton;
        private bool OrderChanged;

        public SetParameterOrderForm(TSelvenorSonde sonde)
        {
            InitializeComponent();
            this.sonde = sonde;
            this.OrderChanged = false;
            // Counting from 1 gives the first parameter handle 1, which matches the handle - 1
            // lookups in DisplaySelection and GetParameterSetupByListIndex.
            int paramNr = 0;
            foreach (TParameterSetup setup in sonde.Parameters)
            {
                paramNr++;
                InsertParameterInList(setup, -1, paramNr);
            }
        }

        private void SetParameterOrderForm_Load(object sender, System.EventArgs e)
        {
            DisplaySelection();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Hydras3LTPocket.SetParameterOrderForm));
            this.downButton = new System.Windows.Forms.Button();
            this.upButton = new System.Windows.Forms.Button();
            this.paramListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.label1 = new System.Windows.Forms.Label();
            this.saveButton = new System.Windows.Forms.Button();
            this.exitButton = new System.Windows.Forms.Button();
            // 
            // downButton
            // 
            this.downButton.Enabled = (bool)resources.GetObject("downButton.Enabled");
            this.downButton.Font = (System.Drawing.Font)resources.GetObject("downButton.Font");
            this.downButton.Location = (System.Drawing.Point)resources.GetObject("downButton.Location");
            this.downButton.Size = (System.Drawing.Size)resources.GetObject("downButton.Size");
            this.downButton.Text = resources.GetString("downButton.Text");
            this.downButton.Visible = (bool)resources.GetObject("downButton.Visible");
            this.downButton.Click += new System.EventHandler(this.downButton_Click);
            // 
            // upButton
            // 
            this.upButton.Enabled = (bool)resources.GetObject("upButton.Enabled");
            this.upButton.Font = (System.Drawing.Font)resources.GetObject("upButton.Font");
            this.upButton.Location = (System.Drawing.Point)resources.GetObject("upButton.Location");
            this.upButton.Size = (System.Drawing.Size)resources.GetObject("upButton.Size");
            this.upButton.Text = resources.GetString("upButton.Text");
            this.upButton.Visible = (bool)resources.GetObject("upButton.Visible");
            this.upButton.Click += new System.EventHandler(this.upButton_Click);
            // 
            // paramListView
            // 
            this.paramListView.CheckBoxes = true;
            this.paramListView.Columns.Add(this.columnHeader1);
            this.paramListView.Columns.Add(this.columnHeader2);
            this.paramListView.Enabled = (bool)resources.GetObject("paramListView.Enabled");
            this.paramListView.FullRowSelect = true;
            this.paramListView.Location = (System.Drawing.Point)resources.GetObject("paramListView.Location");
            this.paramListView.Size = (System.Drawing.Size)resources.GetObject("paramListView.Size");
            this.paramListView.Text = resources.GetString("paramListView.Text");
            this.paramListView.View = System.Windows.Forms.View.Details;
            this.paramListView.Visible = (bool)resources.GetObject("paramListView.Visible");
            this.paramListView.SelectedIndexChanged += new System.EventHandler(this.paramListView_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = resources.GetString("columnHeader1.Text");
            this.columnHeader1.TextAlign = (System.Windows.Forms.HorizontalAlignment)resources.GetObject("columnHeader1.TextAlign");
            this.columnHeader1.Width = (int)resources.GetObject("columnHeader1.Width");
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = resources.GetString("columnHeader2.Text");
            this.columnHeader2.TextAlign = (System.Windows.Forms.HorizontalAlignment)resources.GetObject("columnHeader2.TextAlign");
            this.columnHeader2.Width = (int)resources.GetObject("columnHeader2.Width");
            // 
            // label1
            // 
            this.label1.Enabled = (bool)resources.GetObject("label1.Enabled");
            this.label1.Font = (System.Drawing.Font)resources.GetObject("label1.Font");
            this.label1.Location = (System.Drawing.Point)resources.GetObject("label1.Location");
            this.label1.Size = (System.Drawing.Size)resources.GetObject("label1.Size");
            this.label1.Text = resources.GetString("label1.Text");
            this.label1.TextAlign = (System.Drawing.ContentAlignment)resources.GetObject("label1.TextAlign");
            this.label1.Visible = (bool)resources.GetObject("label1.Visible");
            // 
            // saveButton
            // 
            this.saveButton.Enabled = (bool)resources.GetObject("saveButton.Enabled");
            this.saveButton.Font = (System.Drawing.Font)resources.GetObject("saveButton.Font");
            this.saveButton.Location = (System.Drawing.Point)resources.GetObject("saveButton.Location");
            this.saveButton.Size = (System.Drawing.Size)resources.GetObject("saveButton.Size");
            this.saveButton.Text = resources.GetString("saveButton.Text");
            this.saveButton.Visible = (bool)resources.GetObject("saveButton.Visible");
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // exitButton
            // 
            this.exitButton.Enabled = (bool)resources.GetObject("exitButton.Enabled");
            this.exitButton.Font = (System.Drawing.Font)resources.GetObject("exitButton.Font");
            this.exitButton.Location = (System.Drawing.Point)resources.GetObject("exitButton.Location");
            this.exitButton.Size = (System.Drawing.Size)resources.GetObject("exitButton.Size");
            this.exitButton.Text = resources.GetString("exitButton.Text");
            this.exitButton.Visible = (bool)resources.GetObject("exitButton.Visible");
            this.exitButton.Click += new System.EventHandler(this.exitButton_Click);
            // 
            // SetParameterOrderForm
            // 
            this.ClientSize = (System.Drawing.Size)resources.GetObject("$this.ClientSize");
            this.Controls.Add(this.exitButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.upButton);
            this.Controls.Add(this.paramListView);
            this.Enabled = (bool)resources.GetObject("$this.Enabled");
            this.Font = (System.Drawing.Font)resources.GetObject("$this.Font");
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.Location = (System.Drawing.Point)resources.GetObject("$this.Location");
            this.Text = resources.GetString("$this.Text");
            this.Visible = (bool)resources.GetObject("$this.Visible");
            this.Load += new System.EventHandler(this.SetParameterOrderForm_Load);

        }
        #endregion

        /// <summary>
        /// Builds a row from the setup's translated full name and units and puts ParamNr in
        /// ImageIndex; a negative position appends the row, any other value inserts it at that
        /// index.
        /// </summary>
        private void InsertParameterInList(TParameterSetup setup, int position, int ParamNr)
        {
            System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(this.sonde.globalOptions.TranslateText(setup.Setup.FullName));
            item.SubItems.Add(this.sonde.globalOptions.TranslateText(ToolClass.OEMToChar(setup.Setup.Units)));
            item.ImageIndex = ParamNr;
            if (position < 0)
            {
                this.paramListView.Items.Add(item);
                return;
            }
            this.paramListView.Items.Insert(position, item);
        }

        private void DisplaySelection()
        {
            int index;
            // All checks are cleared first, so only handles found in ParameterDisplay end up
            // checked.
            for (index = 0; index < this.paramListView.Items.Count; index++)
            {
                this.paramListView.Items[index].Checked = false;
            }
            // Handles outside 1..Parameters.Count are skipped. Each matching row is checked and
            // moved to targetIndex. With ParameterDisplay = [3, 1], the row tagged 3 ends at index
            // 0 and the row tagged 1 at index 1, both checked, and the other rows follow
            // unchecked.
            int targetIndex = 0;
            int listIndex;
            foreach (byte handle in this.sonde.ParameterDisplay)
            {
                if ((handle < 1) || (handle > this.sonde.Parameters.Count))
                {
                    continue;
                }
                object parameter = this.sonde.Parameters[handle - 1];
                for (listIndex = 0; listIndex < this.paramListView.Items.Count; listIndex++)
                {
                    if (this.paramListView.Items[listIndex].ImageIndex == handle)
                    {
                        this.paramListView.Items[listIndex].Checked = true;
                        MoveListItem(listIndex, targetIndex);
                        targetIndex++;
                    }
                }
            }
        }

        private void upButton_Click(object sender, System.EventArgs e)
        {
            if (this.paramListView.SelectedIndices.Count == 0)
            {
                return;
            }
            // Only the first selected row moves; paramListView_SelectedIndexChanged disables this
            // button when that row is already at the top.
            int oldIndex = this.paramListView.SelectedIndices[0];
            int newIndex = oldIndex - 1;
            MoveListItem(oldIndex, newIndex);
            this.OrderChanged = true;
        }

        private void downButton_Click(object sender, System.EventArgs e)
        {
            if (this.paramListView.SelectedIndices.Count == 0)
            {
                return;
            }
            int oldIndex = this.paramListView.SelectedIndices[0];
            int newIndex = oldIndex + 1;
            MoveListItem(oldIndex, newIndex);
            this.OrderChanged = true;
        }

        /// <summary>
        /// Removes the row and inserts a rebuilt one at newindex. The setup, check state and tag
        /// are read before RemoveAt because the old index is gone afterwards, and newindex counts
        /// positions after the removal. The moved row is selected again so that repeated clicks
        /// keep moving it.
        /// </summary>
        private void MoveListItem(int oldindex, int newindex)
        {
            TParameterSetup setup = GetParameterSetupByListIndex(oldindex);
            bool isChecked = this.paramListView.Items[oldindex].Checked;
            int paramNr = this.paramListView.Items[oldindex].ImageIndex;
            this.paramListView.Items.RemoveAt(oldindex);
            InsertParameterInList(setup, newindex, paramNr);
            this.paramListView.Items[newindex].Selected = true;
            this.paramListView.Items[newindex].Checked = isChecked;
        }

        private TParameterSetup GetParameterSetupByListIndex(int index)
        {
            // The tag is the 1-based position in sonde.Parameters, so tag 1 maps to Parameters[0].
            int handle = (ushort)this.paramListView.Items[index].ImageIndex;
            return this.sonde.Parameters[handle - 1] as TParameterSetup;
        }

        private void saveButton_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            // The list is rebuilt from the checked rows' tags in current row order: rows tagged 3,
            // 1, 2, with 3 and 2 checked, give [3, 2].
            this.sonde.ParameterDisplay.Clear();
            bool success;
            foreach (System.Windows.Forms.ListViewItem item in this.paramListView.Items)
            {
                if (item.Checked)
                {
                    this.sonde.ParameterDisplay.Add(item.ImageIndex);
                }
            }
            // GetParameterDisplay re-reads the sonde whether or not the write succeeded. On
            // failure the form stays open with an error; on success it confirms and closes.
            success = this.sonde.SetParameterDisplay();
            this.sonde.GetParameterDisplay();
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            if (!success)
            {
                System.Windows.Forms.MessageBox.Show(this.sonde.globalOptions.GetResString("ErrorParameterOrder", "", ""));
                return;
            }
            System.Windows.Forms.MessageBox.Show(this.sonde.globalOptions.GetResString("OKParameterOrder", "", ""));
            this.Close();
        }

        private void paramListView_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Up needs a row above the first selected one and down needs a row below it; with
            // nothing selected, both are disabled.
            this.upButton.Enabled = this.paramListView.SelectedIndices.Count > 0 && this.paramListView.SelectedIndices[0] > 0;
            this.downButton.Enabled = this.paramListView.SelectedIndices.Count > 0 && this.paramListView.SelectedIndices[0] < this.paramListView.Items.Count - 1;
        }

        private void exitButton_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }
    }
}
