using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Hydras3LTPocket
{
	/// <summary>
	/// Lets the user tick several parameters. OK fills sonde.selectedHandleList with their ushort
	/// handles, sets sonde.dialogResult and keeps the ticked handles in listFile, one a line.
	/// </summary>
	public class TSelectMultipleParametersForm : Form
	{
		private ListView paramListView;
		private Button okButton;
		private TSelvenorSonde sonde;
		private string listFile;

		/// <param name="onlyMonitored">[bool] offer only the monitored parameters (the columns of
		/// the monitoring's memory database)</param>
		public TSelectMultipleParametersForm(ref TSelvenorSonde sonde, bool onlyMonitored, string listFile)
		{
			InitializeComponent();
			this.sonde = sonde;
			this.listFile = listFile;
			// Closing without OK counts as cancel, whatever an earlier selection left.
			sonde.dialogResult = DialogResult.Cancel;

			TStringList handleList = new TStringList();
			handleList.LoadFromFile(listFile);
			foreach (TParameterSetup PS in sonde.Parameters)
			{
				if (onlyMonitored && !PS.IsMonitored) continue;
				ListViewItem item = new ListViewItem(sonde.globalOptions.TranslateText(PS.Setup.FullName));
				item.SubItems.Add(sonde.globalOptions.TranslateText(ToolClass.OEMToChar(PS.Setup.Units)));
				item.ImageIndex = PS.Setup.Handle;
				// Without a saved list every parameter is ticked.
				item.Checked = !File.Exists(listFile) || (handleList.IndexOf(PS.Setup.Handle.ToString()) >= 0);
				paramListView.Items.Add(item);
			}
		}

		private void InitializeComponent()
		{
			this.paramListView = new ListView();
			this.okButton = new Button();

			this.paramListView.CheckBoxes = true;
			this.paramListView.Columns.Add("Parameter", 170, HorizontalAlignment.Left);
			this.paramListView.Columns.Add("Unit", 50, HorizontalAlignment.Left);
			this.paramListView.FullRowSelect = true;
			this.paramListView.Location = new Point(0, 0);
			this.paramListView.Size = new Size(240, 238);
			this.paramListView.View = View.Details;

			this.okButton.Location = new Point(160, 242);
			this.okButton.Size = new Size(76, 22);
			this.okButton.Text = "OK";
			this.okButton.Click += new EventHandler(this.okButton_Click);

			this.ClientSize = new Size(240, 268);
			this.Controls.Add(this.paramListView);
			this.Controls.Add(this.okButton);
			this.Font = new Font("Tahoma", 8F, FontStyle.Regular);
			this.Text = "Parameters";
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			TStringList handleList = new TStringList();
			sonde.selectedHandleList.Clear();
			foreach (ListViewItem item in paramListView.Items)
			{
				if (!item.Checked) continue;
				sonde.selectedHandleList.Add((ushort)item.ImageIndex);
				handleList.Add(item.ImageIndex.ToString());
			}

			if (sonde.selectedHandleList.Count == 0)
			{
				MessageBox.Show(sonde.globalOptions.GetResString("NoParamsSelected", "", ""));
				return;
			}

			handleList.SaveToFile(listFile);
			sonde.dialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
