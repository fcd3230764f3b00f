/*
 * Shows sonde parameters in a list and records the one the user picks in sonde.selectedHandle. The
 * constructor resets selectedHandle to 0, rows are added only through the public AddParamToList,
 * and the select button stores the chosen row's handle and closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Hydras3LTPocket
{
    public class TSelectParameterForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ListView paramListView;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.Button selectButton;
        private TSelvenorSonde sonde;

        public TSelectParameterForm(ref TSelvenorSonde sonde)
        {
            this.sonde = sonde;
            // Resetting first means that closing without a selection leaves 0.
            sonde.selectedHandle = 0;
            InitializeComponent();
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Hydras3LTPocket.TSelectParameterForm));
            this.paramListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.selectButton = new System.Windows.Forms.Button();
            // 
            // paramListView
            // 
            this.paramListView.Columns.Add(this.columnHeader1);
            this.paramListView.Columns.Add(this.columnHeader2);
            this.paramListView.Enabled = (bool)resources.GetObject("paramListView.Enabled");
            this.paramListView.FullRowSelect = true;
            this.paramListView.Location = (System.Drawing.Point)resources.GetObject("paramListView.Location");
            this.paramListView.Size = (System.Drawing.Size)resources.GetObject("paramListView.Size");
            this.paramListView.Text = resources.GetString("paramListView.Text");
            this.paramListView.View = System.Windows.Forms.View.Details;
            this.paramListView.Visible = (bool)resources.GetObject("paramListView.Visible");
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
            // selectButton
            // 
            this.selectButton.Enabled = (bool)resources.GetObject("selectButton.Enabled");
            this.selectButton.Font = (System.Drawing.Font)resources.GetObject("selectButton.Font");
            this.selectButton.Location = (System.Drawing.Point)resources.GetObject("selectButton.Location");
            this.selectButton.Size = (System.Drawing.Size)resources.GetObject("selectButton.Size");
            this.selectButton.Text = resources.GetString("selectButton.Text");
            this.selectButton.Visible = (bool)resources.GetObject("selectButton.Visible");
            this.selectButton.Click += new System.EventHandler(this.selectButton_Click);
            // 
            // TSelectParameterForm
            // 
            this.ClientSize = (System.Drawing.Size)resources.GetObject("$this.ClientSize");
            this.Controls.Add(this.selectButton);
            this.Controls.Add(this.paramListView);
            this.Enabled = (bool)resources.GetObject("$this.Enabled");
            this.Font = (System.Drawing.Font)resources.GetObject("$this.Font");
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.Location = (System.Drawing.Point)resources.GetObject("$this.Location");
            this.Text = resources.GetString("$this.Text");
            this.Visible = (bool)resources.GetObject("$this.Visible");

        }
        #endregion

        public void AddParamToList(TParameterSetup setup)
        {
            string units;
            System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(this.sonde.globalOptions.TranslateText(setup.Setup.FullName));
            units = setup.Setup.Units;
            units = ToolClass.OEMToChar(units);
            item.SubItems.Add(this.sonde.globalOptions.TranslateText(units));
            // Here ImageIndex holds the setup's own Handle rather than a 1-based list position as
            // in SetParameterOrderForm.
            item.ImageIndex = setup.Setup.Handle;
            this.paramListView.Items.Add(item);
        }

        private void selectButton_Click(object sender, System.EventArgs e)
        {
            if (this.paramListView.SelectedIndices.Count > 0)
            {
                // Only the first selected row counts, and its handle is cut down to a byte.
                this.sonde.selectedHandle = (byte)this.paramListView.Items[this.paramListView.SelectedIndices[0]].ImageIndex;
            }
            this.Close();
        }
    }
}
