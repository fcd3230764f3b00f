/*
 * Shows statistics for monitored parameters in a ListView. The constructor adds one row for each
 * monitored parameter that has a preferred unit and a handle other than 16. UpdateDisplay refills
 * the four value columns from onlineMgr.memDB. Each row keeps its handle in ImageIndex, which
 * UpdateDisplay reads back to find the setup, the memDB column and the number format.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Hydras3LTPocket
{
	/// <summary>
	/// Mean, minimum, maximum and standard deviation of each monitored parameter over its newest
	/// 100 readings; the status form calls UpdateDisplay whenever a reading is stored.
	/// </summary>
	public class TBasicStatisticsForm : Form
	{
		private TOnlineMonitoringManager onlineMgr;
		private ListView listView;
		private Label label1;

		public TBasicStatisticsForm(TOnlineMonitoringManager onlineMgr)
		{
			InitializeComponent();
			this.onlineMgr = onlineMgr;

			// Same parameters as the table form offers; ImageIndex carries the handle.
			foreach (TParameterSetup PS in onlineMgr.sonde.Parameters)
			{
				if (PS.IsMonitored && PS.Setup.Handle != 16 && onlineMgr.sonde.IsPreferredUnit(PS.Setup.Handle))
				{
					ListViewItem item = new ListViewItem(onlineMgr.sonde.globalOptions.TranslateText(PS.Setup.AbbrevName)
					                                     + " [" + onlineMgr.sonde.globalOptions.TranslateText(ToolClass.OEMToChar(PS.Setup.Units)) + "]");
					// Four empty subitems create the Mean, Min, Max and SD cells, so UpdateDisplay
					// can write SubItems[1] to [4].
					item.SubItems.AddRange(new string[] { "", "", "", "" });
					item.ImageIndex = PS.Setup.Handle;
					listView.Items.Add(item);
				}
			}
			// Filled once at construction, so readings already stored show at once.
			UpdateDisplay();
		}

		private void InitializeComponent()
		{
			this.listView = new ListView();
			this.label1 = new Label();

			this.label1.Location = new Point(2, 2);
			this.label1.Size = new Size(236, 16);
			this.label1.Text = "Newest 100 readings";

			foreach (string column in new string[] { "Parameter", "Mean", "Min", "Max", "SD" })
			{
				this.listView.Columns.Add(column, (column == "Parameter") ? 72 : 41, HorizontalAlignment.Left);
			}
			this.listView.FullRowSelect = true;
			this.listView.Location = new Point(0, 20);
			this.listView.Size = new Size(240, 248);
			this.listView.View = View.Details;

			this.ClientSize = new Size(240, 268);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.listView);
			this.Font = new Font("Tahoma", 8F, FontStyle.Regular);
			this.Text = "Statistics";
		}

		public void UpdateDisplay()
		{
			// With no readings the rows keep their texts, which are blank on the first call.
			if (onlineMgr.memDB.valcount == 0) return;

			foreach (ListViewItem LVI in listView.Items)
			{
				ushort Handle = (ushort)LVI.ImageIndex;
				TParameterSetup PSO = onlineMgr.sonde.GetParameterSetupByHandle(Handle);
				// Decimal places follow the parameter's DisplayMin, so all four cells share one
				// format.
				string fmt = ToolClass.GetFormatString(PSO.Setup.DisplayMin);
				int column = onlineMgr.memDB.GetIndexFromHandle(Handle);
				// Computes that column's statistics before MeanValues, MinValues, MaxValues and
				// StandardDeviation are read for it.
				onlineMgr.memDB.CalculateBasicStatistics(column);
				LVI.SubItems[1].Text = onlineMgr.memDB.MeanValues[column].ToString(fmt);
				LVI.SubItems[2].Text = onlineMgr.memDB.MinValues[column].ToString(fmt);
				LVI.SubItems[3].Text = onlineMgr.memDB.MaxValues[column].ToString(fmt);
				LVI.SubItems[4].Text = onlineMgr.memDB.StandardDeviation[column].ToString(fmt);
			}
		}
	}
}
