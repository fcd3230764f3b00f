/*
 * Lets the user choose one or two memDB columns and a time span, then draws the manager's graph
 * for that choice. Each combo box has a parallel list: param1Indices and param2Indices turn a
 * combo index into a memDB column, and rangeSeconds turns a range index into seconds. A change of
 * any control only invalidates the form. The Paint handler reads the current choices and passes
 * them to onlineMgr.RefreshGraph.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Hydras3LTPocket
{
	/// <summary>
	/// Shows the graph the status form hands to the manager (onlineMgr.graph); the status form
	/// invalidates this form whenever a reading is stored.
	/// </summary>
	public class TOnlineMonitoringGraphForm : Form
	{
		private TOnlineMonitoringManager onlineMgr;
		private ComboBox param1ComboBox;
		private ComboBox param2ComboBox;
		private ComboBox rangeComboBox;
		private CheckBox axisCheckBox;
		private CheckBox statisticsCheckBox;
		// memDB column of each combo item; -1 is "no second parameter"
		private ArrayList param1Indices = new ArrayList();
		private ArrayList param2Indices = new ArrayList();
		/// <summary>
		/// Parallel to rangeComboBox's items: index 3, "1 h", gives 3600.
		/// </summary>
		private int[] rangeSeconds = { 60, 300, 900, 3600, 14400, 43200 };

		public TOnlineMonitoringGraphForm(TOnlineMonitoringManager onlineMgr)
		{
			InitializeComponent();
			this.onlineMgr = onlineMgr;

			// "-" is item 0 of the second combo and maps to -1, so combo index and list index stay
			// aligned.
			param2ComboBox.Items.Add("-");
			param2Indices.Add(-1);
			// Same parameters as the table form offers, in memDB column order.
			for (int i = 0; i < onlineMgr.memDB.paramcount; i++)
			{
				ushort handle = onlineMgr.memDB.Handles[i];
				// Skipped columns are not added, but i is stored as it is. If column 0 is skipped,
				// the first item maps to column 1.
				if (handle == 16 || !onlineMgr.sonde.IsPreferredUnit(handle)) continue;
				TParameterSetup PS = onlineMgr.sonde.GetParameterSetupByHandle(handle);
				string name = onlineMgr.sonde.globalOptions.TranslateText(PS.Setup.AbbrevName)
					+ " [" + onlineMgr.sonde.globalOptions.TranslateText(ToolClass.OEMToChar(PS.Setup.Units)) + "]";
				param1ComboBox.Items.Add(name);
				param1Indices.Add(i);
				param2ComboBox.Items.Add(name);
				param2Indices.Add(i);
			}
			// Every column may be skipped. SelectedIndex then stays -1, and Paint returns early.
			if (param1ComboBox.Items.Count > 0) param1ComboBox.SelectedIndex = 0;
			param2ComboBox.SelectedIndex = 0;
			// The status form builds the graph over the last 5 minutes.
			rangeComboBox.SelectedIndex = 1;
		}

		private void InitializeComponent()
		{
			this.param1ComboBox = new ComboBox();
			this.param2ComboBox = new ComboBox();
			this.rangeComboBox = new ComboBox();
			this.axisCheckBox = new CheckBox();
			this.statisticsCheckBox = new CheckBox();

			this.param1ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.param1ComboBox.ForeColor = TGraph.GraphColors[0];
			this.param1ComboBox.Location = new Point(2, 214);
			this.param1ComboBox.Size = new Size(117, 22);
			this.param1ComboBox.SelectedIndexChanged += new EventHandler(this.Selection_Changed);

			this.param2ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.param2ComboBox.ForeColor = TGraph.GraphColors[1];
			this.param2ComboBox.Location = new Point(121, 214);
			this.param2ComboBox.Size = new Size(117, 22);
			this.param2ComboBox.SelectedIndexChanged += new EventHandler(this.Selection_Changed);

			this.rangeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.rangeComboBox.Items.AddRange(new object[] { "1 min", "5 min", "15 min", "1 h", "4 h", "12 h" });
			this.rangeComboBox.Location = new Point(2, 241);
			this.rangeComboBox.Size = new Size(70, 22);
			this.rangeComboBox.SelectedIndexChanged += new EventHandler(this.Selection_Changed);

			this.axisCheckBox.Location = new Point(78, 241);
			this.axisCheckBox.Size = new Size(72, 22);
			this.axisCheckBox.Text = "Axis 2nd";
			this.axisCheckBox.CheckStateChanged += new EventHandler(this.Selection_Changed);

			this.statisticsCheckBox.Location = new Point(152, 241);
			this.statisticsCheckBox.Size = new Size(86, 22);
			this.statisticsCheckBox.Text = "Statistics";
			this.statisticsCheckBox.CheckStateChanged += new EventHandler(this.Selection_Changed);

			this.BackColor = Color.White;
			this.ClientSize = new Size(240, 268);
			this.Controls.Add(this.param1ComboBox);
			this.Controls.Add(this.param2ComboBox);
			this.Controls.Add(this.rangeComboBox);
			this.Controls.Add(this.axisCheckBox);
			this.Controls.Add(this.statisticsCheckBox);
			this.Font = new Font("Tahoma", 8F, FontStyle.Regular);
			this.Text = "Graph";
			this.Paint += new PaintEventHandler(this.TOnlineMonitoringGraphForm_Paint);
		}

		private void Selection_Changed(object sender, EventArgs e)
		{
			// The axis (and its statistics) can only belong to a second parameter if one is shown.
			axisCheckBox.Enabled = (param2ComboBox.SelectedIndex > 0);
			Invalidate();
		}

		private void TOnlineMonitoringGraphForm_Paint(object sender, PaintEventArgs e)
		{
			// graph stays null until the status form builds it, so nothing is drawn before then.
			if (onlineMgr.graph == null || param1ComboBox.SelectedIndex < 0 || rangeComboBox.SelectedIndex < 0) return;

			int paramNr2 = (int)param2Indices[param2ComboBox.SelectedIndex];
			// The third argument is false only when the box is checked and a second parameter is
			// chosen. A checked box with "-" (-1) still passes true.
			onlineMgr.RefreshGraph(e, rangeSeconds[rangeComboBox.SelectedIndex], !(axisCheckBox.Checked && paramNr2 >= 0),
			                       (int)param1Indices[param1ComboBox.SelectedIndex], paramNr2, statisticsCheckBox.Checked);
		}
	}
}
