using System;
using System.Windows.Forms;
using System.Drawing;

namespace Hydras3LTPocket {
    public partial class TGraph {
        /// <summary>
        /// Curve colours of the first and the second parameter.
        /// </summary>
        public static readonly Color[] GraphColors = { Color.Blue, Color.Red };

        private const int tick = 4;

        /// <summary>
        /// Values of one or two parameters over the visible time span; the y axis belongs to the
        /// first or the second parameter, each curve is scaled to its own range.
        /// </summary>
        private void DrawTimeSeries(PaintEventArgs e, int rangeBarValue, 
            int zoomFactor, int rangeInSeconds, bool axisOfFirstParam, 
            bool withStatistics) {
            Graphics g = BeginDraw(e);
            Font font = new Font(FontFamily.GenericSansSerif, 7, FontStyle.Regular);
            int f_height = (int)g.MeasureString("0", font).Height;
            int axisGraph = axisOfFirstParam ? 0 : 1;
            int[] paramNrs = { ParamNr1, ParamNr2 };
            double[] lo = new double[2], hi = new double[2];

            SetVisibleRange(rangeBarValue, zoomFactor, rangeInSeconds);
            CalcParamRanges(paramNrs, lo, hi);

            ExtDrawXAxis(g, new Pen(Color.Black), new SolidBrush(Color.Black), font, 
                0, sdt, edt, true, false, Color.Black, true, abs_zero, abs_top, 
                abs_left, abs_right, f_height, tick);
            YMin = lo[axisGraph]; YMax = hi[axisGraph];
            ExtDrawYAxis(g, new Pen(Color.Black), new SolidBrush(GraphColors[axisGraph]), 
                font, YMin, YMax, false, true, GraphColors[axisGraph], 0, 0, format_str, 
                abs_zero, abs_top, abs_left, abs_right, f_height, tick, true);

            for (int k = 0; k < graphcount; k++) {
                YMin = lo[k]; YMax = hi[k];
                DrawCurve(g, k, paramNrs[k]);
            }

            // Mean and mean plus/minus one standard deviation of the axis parameter, as
            // CalculateBasicStatistics left them.
            if (withStatistics) {
                YMin = lo[axisGraph]; YMax = hi[axisGraph];
                double mean = memDB.MeanValues[paramNrs[axisGraph]];
                double sd = memDB.StandardDeviation[paramNrs[axisGraph]];
                Pen statsPen = new Pen(Color.Green);
                foreach (double v in new double[] { mean - sd, mean, mean + sd }) {
                    int y = ValueToY((float)v);
                    if (y >= abs_top && y <= abs_zero) {
                        g.DrawLine(statsPen, abs_left, y, abs_right, y);
                    }
                }
                DC_TextOut_Absolute(g, abs_right, abs_top, font, 
                    new SolidBrush(Color.Green), "Mean " + mean.ToString(format_str) + 
                    "  SD " + sd.ToString(format_str), 2);
            }

            EndDraw(e, g);
        }

        /// <summary>
        /// Values of one or two parameters (x) against the depth parameter (y, growing
        /// downwards) over the visible time span.
        /// </summary>
        private void DrawDepthProfile(PaintEventArgs e, int rangeBarValue, 
            int zoomFactor, int rangeInSeconds, bool axisOfFirstParam) {
            Graphics g = BeginDraw(e);
            Font font = new Font(FontFamily.GenericSansSerif, 7, FontStyle.Regular);
            int f_height = (int)g.MeasureString("0", font).Height;
            int axisGraph = axisOfFirstParam ? 0 : 1;
            int[] paramNrs = { ParamNr1, ParamNr2 };
            double[] lo = new double[2], hi = new double[2];

            SetVisibleRange(rangeBarValue, zoomFactor, rangeInSeconds);
            CalcVisibleExtrema(0, depth_index, sdt, edt);
            Depth0 = VisMin[0];
            Depth100 = VisMax[0];
            CalcAxisRange(ref Depth0, ref Depth100, 0, -1e9, 1e9, 5);
            CalcParamRanges(paramNrs, lo, hi);

            // Deep end at the bottom: min above max selects the swapped labelling.
            YMin = Depth100; YMax = Depth0;
            ExtDrawYAxis(g, new Pen(Color.Black), new SolidBrush(Color.Black), font, 
                Depth100, Depth0, false, true, Color.Black, 0, 0, format_str, 
                abs_zero, abs_top, abs_left, abs_right, f_height, tick, true);
            YMin = lo[axisGraph]; YMax = hi[axisGraph];
            ExtDrawYAxis(g, new Pen(Color.Black), new SolidBrush(GraphColors[axisGraph]), 
                font, YMin, YMax, true, true, GraphColors[axisGraph], 2, 1.0, format_str, 
                abs_zero, abs_top, abs_left, abs_right, f_height, tick, false);

            for (int k = 0; k < graphcount; k++) {
                YMin = lo[k]; YMax = hi[k];
                DrawCurve(g, k, paramNrs[k]);
            }

            EndDraw(e, g);
        }

        /// <summary>
        /// The time span is the rangeInSeconds up to the newest reading; zoomFactor shows a part
        /// of it, and rangeBarValue (0..100) moves that part from the newest end back to the
        /// oldest.
        /// </summary>
        private void SetVisibleRange(int rangeBarValue, int zoomFactor, int rangeInSeconds) {
            endDT = memDB.GetLastDateTime();
            startDT = endDT.AddSeconds(-rangeInSeconds);
            visibleDT = new TimeSpan(0, 0, rangeInSeconds / zoomFactor);
            edt = endDT.AddSeconds(-(rangeInSeconds - visibleDT.TotalSeconds) * rangeBarValue / 100);
            sdt = edt - visibleDT;
        }

        private void CalcParamRanges(int[] paramNrs, double[] lo, double[] hi) {
            for (int k = 0; k < graphcount; k++) {
                CalcVisibleExtrema(k, paramNrs[k], sdt, edt);
                lo[k] = VisMin[k];
                hi[k] = VisMax[k];
                CalcAxisRange(ref lo[k], ref hi[k], 0, -1e9, 1e9, 5);
            }
        }

        /// <summary>
        /// Joins the visible readings of one parameter in time order and marks each one.
        /// </summary>
        private void DrawCurve(Graphics g, int graphIndex, int paramIndex) {
            Pen pen = new Pen(GraphColors[graphIndex]);
            Brush brush = new SolidBrush(GraphColors[graphIndex]);
            int x, y, xold = 0, yold = 0;
            bool first = true;

            for (int i = 0; i < memDB.valcount; i++) {
                if (memDB.MTimes[i] < sdt || memDB.MTimes[i] > edt) {
                    continue;
                }
                if (depth_profile) {
                    x = ValueToX(memDB.MValues[paramIndex, i]);
                    y = DepthValueToY(memDB.MValues[depth_index, i]);
                } else {
                    x = DateTimeToX(memDB.MTimes[i]);
                    y = ValueToY(memDB.MValues[paramIndex, i]);
                }
                if (!first) {
                    g.DrawLine(pen, xold, yold, x, y);
                }
                g.FillRectangle(brush, x - 1, y - 1, 3, 3);
                xold = x; yold = y; first = false;
            }
        }

        private Graphics BeginDraw(PaintEventArgs e) {
            Graphics g = doubleBuffered ? Graphics.FromImage(backbmp) : e.Graphics;
            g.Clear(Color.White);
            return g;
        }

        private void EndDraw(PaintEventArgs e, Graphics g) {
            if (doubleBuffered) {
                e.Graphics.DrawImage(backbmp, 0, 0);
                g.Dispose();
            }
        }
    }
}
