/*
 * Shows a user-picked table of monitored sonde parameters with their current values. The
 * constructor fills the combo box from the sonde's parameters and reloads the saved rows. Each row
 * keeps its parameter handle in ImageIndex, which UpdateDisplay and SaveParameterList read back.
 * The row list is saved as handles to HLMonitoringTable.txt in appPath when the form closes, and
 * the capture button only raises a request flag on the shared manager.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;

namespace Hydras3LTPocket
{
	public class TOnlineMonitoringTableForm : Form
	{
		/// <summary>
		/// Runs parallel to comboBox.Items, so a combo index picks the matching handle here; both
		/// lists must always be inserted or added together.
		/// </summary>
		private ArrayList HandlesArray;

		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private StatusBar statusBar;
		private TOnlineMonitoringManager onlineMgr;
		private Label label1;
		private ListView listView;
		private Button deleteButton;
		private Button addButton;
		private ComboBox comboBox;
		private Button captureButton;

		public TOnlineMonitoringTableForm(TOnlineMonitoringManager onlineMgr)
		{
			InitializeComponent();

			this.HandlesArray = new ArrayList();

            this.onlineMgr = onlineMgr;
			// The manager is given this form's status bar to write to.
			this.onlineMgr.statusBar = statusBar;

			this.captureButton.Visible = (onlineMgr.mode == 2);

			// Add all monitored parameters to the combo box
            foreach (TParameterSetup PS in onlineMgr.sonde.Parameters)
            {
				if (PS.IsMonitored && PS.Setup.Handle != 16
				                   && onlineMgr.sonde.IsPreferredUnit(PS.Setup.Handle))
				{
                    // Non-auxiliary parameters go to the front and auxiliary ones are appended, so
                    // main parameters list first. Because each goes in at index 0, main ones end
                    // up reversed: if the sonde has A then B, the combo shows B, A.
                    if (!onlineMgr.sonde.IsAuxiliaryParam(PS.Setup.Handle))
                    {
						comboBox.Items.Insert(0, onlineMgr.sonde.globalOptions.TranslateText(PS.Setup.FullName)
                                                + " [" + onlineMgr.sonde.globalOptions.TranslateText(ToolClass.OEMToChar(PS.Setup.Units)) + "]");
                        HandlesArray.Insert(0, PS.Setup.Handle);
                    }
                    else
                    {
						comboBox.Items.Add(onlineMgr.sonde.globalOptions.TranslateText(PS.Setup.FullName)
                                                + " [" + onlineMgr.sonde.globalOptions.TranslateText(ToolClass.OEMToChar(PS.Setup.Units)) + "]");
                        HandlesArray.Add(PS.Setup.Handle);
                    }
				}
            }
			
			if (comboBox.Items.Count > 0)
			{
				comboBox.SelectedIndex = 0;
			}

			// load parameter list
			LoadParameterList();
		}

		protected override void Dispose(bool disposing)
		{
            base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			// Required for the Windows Form Designer support
			ResourceManager resources = new ResourceManager(typeof(TOnlineMonitoringTableForm));
			this.listView = new ListView();
			this.columnHeader1 = new ColumnHeader();
			this.columnHeader2 = new ColumnHeader();
			this.deleteButton = new Button();
			this.addButton = new Button();
			this.comboBox = new ComboBox();
			this.captureButton = new Button();
			this.statusBar = new StatusBar();
			this.label1 = new Label();
			// 
			// listView
			// 
			this.listView.Columns.Add(this.columnHeader1);
			this.listView.Columns.Add(this.columnHeader2);
			this.listView.Enabled = ((bool)(resources.GetObject("listView.Enabled")));
			this.listView.Location = ((Point)(resources.GetObject("listView.Location")));
			this.listView.Size = ((Size)(resources.GetObject("listView.Size")));
			this.listView.Text = resources.GetString("listView.Text");
			this.listView.View = View.Details;
			this.listView.Visible = ((bool)(resources.GetObject("listView.Visible")));
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = resources.GetString("columnHeader1.Text");
			this.columnHeader1.TextAlign = ((HorizontalAlignment)(resources.GetObject("columnHeader1.TextAlign")));
			this.columnHeader1.Width = ((int)(resources.GetObject("columnHeader1.Width")));
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = resources.GetString("columnHeader2.Text");
			this.columnHeader2.TextAlign = ((HorizontalAlignment)(resources.GetObject("columnHeader2.TextAlign")));
			this.columnHeader2.Width = ((int)(resources.GetObject("columnHeader2.Width")));
			// 
			// deleteButton
			// 
			this.deleteButton.Enabled = ((bool)(resources.GetObject("deleteButton.Enabled")));
			this.deleteButton.Font = ((Font)(resources.GetObject("deleteButton.Font")));
			this.deleteButton.Location = ((Point)(resources.GetObject("deleteButton.Location")));
			this.deleteButton.Size = ((Size)(resources.GetObject("deleteButton.Size")));
			this.deleteButton.Text = resources.GetString("deleteButton.Text");
			this.deleteButton.Visible = ((bool)(resources.GetObject("deleteButton.Visible")));
			this.deleteButton.Click += new EventHandler(deleteButton_Click);
			// 
			// addButton
			// 
			this.addButton.Enabled = ((bool)(resources.GetObject("addButton.Enabled")));
			this.addButton.Font = ((Font)(resources.GetObject("addButton.Font")));
			this.addButton.Location = ((Point)(resources.GetObject("addButton.Location")));
			this.addButton.Size = ((Size)(resources.GetObject("addButton.Size")));
			this.addButton.Text = resources.GetString("addButton.Text");
			this.addButton.Visible = ((bool)(resources.GetObject("addButton.Visible")));
			this.addButton.Click += new EventHandler(addButton_Click);
			// 
			// comboBox
			// 
			this.comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBox.Enabled = ((bool)(resources.GetObject("comboBox.Enabled")));
			this.comboBox.Font = ((Font)(resources.GetObject("comboBox.Font")));
			this.comboBox.Location = ((Point)(resources.GetObject("comboBox.Location")));
			this.comboBox.Size = ((Size)(resources.GetObject("comboBox.Size")));
			this.comboBox.Text = resources.GetString("comboBox.Text");
			this.comboBox.Visible = ((bool)(resources.GetObject("comboBox.Visible")));
			// 
			// captureButton
			// 
			this.captureButton.Enabled = ((bool)(resources.GetObject("captureButton.Enabled")));
			this.captureButton.Font = ((Font)(resources.GetObject("captureButton.Font")));
			this.captureButton.Location = ((Point)(resources.GetObject("captureButton.Location")));
			this.captureButton.Size = ((Size)(resources.GetObject("captureButton.Size")));
			this.captureButton.Text = resources.GetString("captureButton.Text");
			this.captureButton.Visible = ((bool)(resources.GetObject("captureButton.Visible")));
			this.captureButton.Click += new EventHandler(captureButton_Click);
			// 
			// statusBar
			// 
			this.statusBar.Enabled = ((bool)(resources.GetObject("statusBar.Enabled")));
			this.statusBar.Font = ((Font)(resources.GetObject("statusBar.Font")));
			this.statusBar.Location = ((Point)(resources.GetObject("statusBar.Location")));
			this.statusBar.Size = ((Size)(resources.GetObject("statusBar.Size")));
			this.statusBar.Text = resources.GetString("statusBar.Text");
			this.statusBar.Visible = ((bool)(resources.GetObject("statusBar.Visible")));
			// 
			// label1
			// 
			this.label1.Enabled = ((bool)(resources.GetObject("label1.Enabled")));
			this.label1.Font = ((Font)(resources.GetObject("label1.Font")));
			this.label1.Location = ((Point)(resources.GetObject("label1.Location")));
			this.label1.Size = ((Size)(resources.GetObject("label1.Size")));
			this.label1.Text = resources.GetString("label1.Text");
			this.label1.TextAlign = ((ContentAlignment)(resources.GetObject("label1.TextAlign")));
			this.label1.Visible = ((bool)(resources.GetObject("label1.Visible")));
			// 
			// TOnlineMonitoringTableForm
			// 
			this.ClientSize = ((Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.label1);
			this.Controls.Add(this.statusBar);
			this.Controls.Add(this.captureButton);
			this.Controls.Add(this.comboBox);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.deleteButton);
			this.Controls.Add(this.listView);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((Font)(resources.GetObject("$this.Font")));
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.Location = ((Point)(resources.GetObject("$this.Location")));
			this.Text = resources.GetString("$this.Text");
			this.Visible = ((bool)(resources.GetObject("$this.Visible")));
			this.Closing += new System.ComponentModel.CancelEventHandler(this.TOnlineMonitoringTableForm_Closing);
			this.Load += new System.EventHandler(this.TOnlineMonitoringTableForm_Load);

		}

		private void addButton_Click(object sender, EventArgs e)
		{
			if (comboBox.SelectedIndex < 0) return;
			// The handle comes from HandlesArray at the same index as the combo selection.
			AddItemToList(onlineMgr.sonde.GetParameterSetupByHandle((ushort) HandlesArray[comboBox.SelectedIndex]));
		}

		private void AddItemToList(TParameterSetup PSO)
		{
			if (PSO == null) return;
			ListViewItem item = new ListViewItem(onlineMgr.sonde.globalOptions.TranslateText(PSO.Setup.FullName)
			                                     + " [" + onlineMgr.sonde.globalOptions.TranslateText(ToolClass.OEMToChar(PSO.Setup.Units)) + "]");			
			item.SubItems.Add("");
			// ImageIndex holds the parameter handle, not an image. No duplicate check is made, so
			// the same parameter can be added twice.
			item.ImageIndex = PSO.Setup.Handle;
			listView.Items.Add(item);
		}

		public void UpdateDisplay()
		{
			foreach (ListViewItem LVI in this.listView.Items)
			{
                // get pso
                ushort Handle = (ushort)LVI.ImageIndex;
                TParameterSetup PSO = onlineMgr.sonde.GetParameterSetupByHandle(Handle);
				// The value is formatted with a format string derived from the parameter's
				// DisplayMin, and the symbol for its flag is appended.
				LVI.SubItems[1].Text = PSO.CurrValue.AsSingle.ToString(ToolClass.GetFormatString(PSO.Setup.DisplayMin))
                   + onlineMgr.sonde.GetSelvenorErrorSymbol(PSO.CurrValue.flag);
			}
		}

		private void deleteButton_Click(object sender, EventArgs e)
		{
			if (this.listView.SelectedIndices.Count > 0)
			{
				// Only the first selected row is removed.
				this.listView.Items.RemoveAt(this.listView.SelectedIndices[0]);
			}
		}

		private void SaveParameterList()
		{
			TStringList tsl = new TStringList();
			foreach (ListViewItem LVI in listView.Items)
			{
                // get pso
                ushort Handle = (ushort)LVI.ImageIndex;
                tsl.Add(Handle.ToString());
			}
			// Writes one handle per line in row order, so a reload rebuilds the rows in the same
			// order.
			tsl.SaveToFile(onlineMgr.sonde.globalOptions.appPath + "\\HLMonitoringTable.txt");
		}

		private void LoadParameterList()
		{
			// check whether the file exists
			if (!File.Exists(onlineMgr.sonde.globalOptions.appPath + "\\HLMonitoringTable.txt"))
			{
				return;
			}

			// load the list from the file
			ushort Handle;
			TStringList tsl = new TStringList();
			tsl.LoadFromFile(onlineMgr.sonde.globalOptions.appPath + "\\HLMonitoringTable.txt");
			
			{
				for (int i = 0; i < tsl.Count; i++)
				{
					try
					{
						// A line that fails to parse or add is skipped by the empty catch. An
						// unknown handle is dropped by AddItemToList's null check.
						Handle = System.UInt16.Parse(tsl.Strings(i));
						AddItemToList(onlineMgr.sonde.GetParameterSetupByHandle(Handle));
					}
					catch
					{
					}
				}
			}
		}

		private void TOnlineMonitoringTableForm_Closing(object sender, CancelEventArgs e)
		{
			SaveParameterList();
		}

		private void captureButton_Click(object sender, EventArgs e)
		{
			onlineMgr.CaptureButton = captureButton;
			// The button stays disabled here. The manager keeps the reference and is the only one
			// that can act on it after the request.
			captureButton.Enabled = false;
			onlineMgr.CaptureRequest = true;
		}

		private void TOnlineMonitoringTableForm_Load(object sender, EventArgs e)
		{
		}
	}
}
