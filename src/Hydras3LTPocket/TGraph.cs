/*
 * Maps measured values and times to pixel positions and draws the value and time axes of a chart.
 * The constructor stores the data source, the two parameter numbers, the time window and the plot
 * rectangle, and Draw passes each paint to the time-series or depth-profile renderer according to
 * depth_profile. Axis drawing works in stages. GetAxisScale picks a tick step of 1, 2 or 5 times a
 * power of ten for a span. SnapOnGrid and CalcAxisRange move a value range outward onto such a
 * grid. ExtDrawYAxis and ExtDrawXAxis draw ticks, raster lines and labels through
 * DC_TextOut_Absolute. The value-to-pixel helpers read the shared YMin, YMax, Depth0, Depth100,
 * sdt and visibleDT fields, so these must describe the current view before axes or data are drawn.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;

namespace Hydras3LTPocket {
    public partial class TGraph {
        public int graphcount;
        /// <summary>
        /// Set by the constructor; Draw reads it on every paint to choose the depth-profile
        /// renderer over the time-series one.
        /// </summary>
        public bool depth_profile = false;
        private int depth_index = 0;
        private int phys_x_res;
        /// <summary>
        /// Plot rectangle in pixels. ValueToY puts YMax on abs_top and YMin on abs_zero, and
        /// ValueToX puts YMin on abs_left and YMax on abs_right.
        /// </summary>
        public int abs_top;
        public int abs_zero;
        public int abs_left;
        public int abs_right;
        /// <summary>
        /// Value range the pixel helpers scale between, so the two must differ; the constructor
        /// starts it at 0 to 100.
        /// </summary>
        private double YMin;
        private double YMax;
        /// <summary>
        /// Depth bounds for DepthValueToY: Depth0 maps to abs_top and Depth100 to abs_zero.
        /// </summary>
        private double Depth0;
        private double Depth100;
        private DateTime startDT;
        private DateTime endDT;
        /// <summary>
        /// sdt is the time shown at abs_left, and visibleDT is the span from there to abs_right, as
        /// DateTimeToX reads them.
        /// </summary>
        private DateTime sdt;
        private DateTime edt;
        private TimeSpan visibleDT;
        /// <summary>
        /// Per-graph extrema written by CalcVisibleExtrema, index 0 and 1 for the two graphs; the
        /// starting values are sentinels far outside normal readings.
        /// </summary>
        private Single[] VisMax = { -10000000000, -10000000000 };
        private Single[] VisMin = { 10000000000, 10000000000 };
        public int ParamNr1 = 0;
        public int ParamNr2 = 0;
        public TMemoryDataBaseClass memDB;
        public TSelvenorSonde sonde;
        public bool doubleBuffered = true;
        /// <summary>
        /// Off-screen bitmap of a fixed 240 by 320 pixels, created in the constructor when
        /// doubleBuffered is set.
        /// </summary>
        private Bitmap backbmp;
        private String format_str = "0.00";

        /// <summary>
        /// Stores the data source, the parameter numbers, the time window and the rectangle. memDB
        /// arrives by ref, but only the reference it holds now is copied into the field, so a later
        /// reassignment of the caller's variable does not reach this object.
        /// </summary>
        public TGraph(ref TMemoryDataBaseClass memDB, TSelvenorSonde sonde, 
            int ParamNr1_, int ParamNr2_, DateTime startDT_, DateTime endDT_, 
            int abs_zero, int abs_top, int abs_left, int abs_right, 
            bool depth_profile, int depth_index) {
            this.memDB = memDB;
            this.sonde = sonde;
            this.ParamNr1 = ParamNr1_;
            this.ParamNr2 = ParamNr2_;
            this.startDT = startDT_;
            this.endDT = endDT_;
            this.abs_top = abs_top;
            this.abs_zero = abs_zero;
            this.abs_left = abs_left;
            this.abs_right = abs_right;
            // The value range starts at 0 to 100 until it is replaced for a real axis.
            this.YMin = 0;
            this.YMax = 100;
            this.depth_profile = depth_profile;
            this.depth_index = depth_index;
            VisMax = new Single[2] { -10000000000, -10000000000 };
            VisMin = new Single[2] { 10000000000, 10000000000 };

            // Field initializers run before this body, so doubleBuffered is still true here and
            // the back bitmap is created on construction.
            if (doubleBuffered) backbmp = new Bitmap(240, 320);
        }

        /// <summary>
        /// Maps a time linearly so that sdt lands on abs_left and sdt plus visibleDT on abs_right;
        /// times outside the window are not clamped. Example: abs_left 20, abs_right 220, a
        /// one-hour window and dt 15 minutes after sdt give 20 + round(200 × 0.25) = 70. sdt and
        /// visibleDT must be set first, and visibleDT must be non-zero.
        /// </summary>
        private int DateTimeToX(DateTime dt) {
            return abs_left + (int)(Math.Round((abs_right - abs_left) * (dt - sdt).TotalMilliseconds / visibleDT.TotalMilliseconds));
        }

        /// <summary>
        /// Maps a value so that YMin lands on abs_left and YMax on abs_right. Example: YMin 0, YMax
        /// 100, abs_left 20, abs_right 220 and v = 25 give 20 + 200 × 0.25 = 70.
        /// </summary>
        private int ValueToX(float v) {
            double x;
            x = (abs_right - abs_left) * (v - YMin) / (YMax - YMin) + abs_left;
            // Clamping to the signed 16-bit range before the int cast keeps far-off values within
            // a range the conversion and the drawing calls can take.
            if (x < -32768) {
                x = -32768;
            } else if (x > 32767) {
                x = 32767;
            }
            return (int)Math.Round(x);
        }

        /// <summary>
        /// Maps a depth so that Depth100 lands on abs_zero and Depth0 on abs_top, with the same
        /// 16-bit clamp. Example: Depth0 0, Depth100 50, abs_top 20, abs_zero 300 and v = 10 give
        /// (20 − 300) × (10 − 50) / (0 − 50) + 300 = 76, just below the top.
        /// </summary>
        private int DepthValueToY(float v) {
            double y;
            y = (abs_top - abs_zero) * (v - Depth100) / (Depth0 - Depth100) + 
                abs_zero;
            if (y < -32768) {
                y = -32768;
            } else if (y > 32767) {
                y = 32767;
            }

            return (int)Math.Round(y);
        }

        /// <summary>
        /// YMin lands on abs_zero and YMax on abs_top, so larger values go up the screen. Example:
        /// YMin 0, YMax 100, abs_top 20, abs_zero 300 and v = 50 give (20 − 300) × 0.5 + 300 = 160.
        /// YMin and YMax must differ.
        /// </summary>
        private int ValueToY(float v) {
            double y;
            y = (abs_top - abs_zero) * (v - YMin) / (YMax - YMin) + abs_zero;

            if (y < -32768) {
                y = -32768;
            } else if (y > 32767) {
                y = 32767;
            }
            return (int)Math.Round(y);
        }

        //Hauptfunktion zum Zeichnen--------------------------------------------
        public void Draw(PaintEventArgs e, int rangeBarValue, int zoomFactor, 
            int rangeInSeconds, bool axisOfFirstParam, bool withStatistics) {
            // Only the time-series path receives withStatistics; both paths get the range bar
            // value, zoom factor, range in seconds and axis choice as given.
            if (depth_profile == true) {
                DrawDepthProfile(e, rangeBarValue, zoomFactor, rangeInSeconds, 
                    axisOfFirstParam);
            } else {
                DrawTimeSeries(e, rangeBarValue, zoomFactor, rangeInSeconds, 
                    axisOfFirstParam, withStatistics);
            }
        }

        /// <summary>
        /// Returns a tick step of 1, 2 or 5 times a power of ten. i is the decade of the span and n
        /// the span in units of 10^i. Traces: span 7 gives n 7 and step 1; span 3 gives n 3 and
        /// step 0.5; span 100 gives n 1, so i drops to 1, n becomes 10 and the step is 10; span 15
        /// gives n 1, then i 0 and n 15, above 12, so the step is 2. The parameters hide the YMin
        /// and YMax fields.
        /// </summary>
        private double GetAxisScale(float YMin, float YMax) {
            int i; //Order of magnitude
            double d; //Extend of Range
            int n; //Devided by the magnitude
            int m, l;
            double Scale = 1;
            bool half = false;
            bool two = false;
            bool devider = false;

            // Math.Abs in the decade and unit counts makes a span with max below min choose its
            // step from its magnitude.
            d = YMax - YMin;
            i = (int)Math.Floor(Math.Log10(Math.Abs(d)));

            //Determine which scale is sufficiently close
            n = (int)Math.Abs(Math.Floor(d / Math.Pow(10, i)));
            m = (int)Math.Abs(Math.Floor(0.5 * d / Math.Pow(10, i)));
            l = (int)Math.Abs(Math.Floor(2 * d / Math.Pow(10, i)));
            // If all three multiples floor to zero, the decade is lowered once and n, m and l are
            // recomputed; m and l play no part in the choice after that.
            if (n == 0 & m == 0 & l == 0) i--;

            n = (int)Math.Abs(Math.Floor(d / Math.Pow(10, i)));
            m = (int)Math.Abs(Math.Floor(0.5 * d / Math.Pow(10, i)));
            l = (int)Math.Abs(Math.Floor(2 * d / Math.Pow(10, i)));

            // A leading unit of 1 would give only one or two ticks, so the decade is lowered and n
            // becomes 10 to 19 in the finer unit.
            if (n <= 1) {
                i--;
                n = (int)Math.Abs(Math.Floor(d / Math.Pow(10, i)));
                two = true;
            }

            // After the decade drop n is at least 10, so a half step is chosen only for leading
            // units of 2 to 4.
            if (n < 5) devider = true;
            if (two & n > 40) {
                i++;
                n = (int)Math.Abs(Math.Floor(d / Math.Pow(10, i)));
                two = true;
            }
            // Spans of 13 to 19 units after the drop use a step of two units.
            if (two & n > 12) half = true;
            if (!devider & !half) two = true;
            // Later assignments win: devider overrides half, and half overrides the plain
            // power-of-ten step.
            if (two) Scale = Math.Pow(10, i);
            if (half) Scale = Math.Pow(10, i) * 2.0;
            if (devider) Scale = Math.Pow(10, i) / 2.0;

            return Scale;
        }

        /// <summary>
        /// Moves value_ onto a grid: down to the nearest grid line at or below it when up is false,
        /// and up to the nearest at or above it when up is true. The step is 10^i or half of that,
        /// with i the decade of yMax − yMin, or of value_ itself when that range is zero. Example:
        /// range 3.2 to 7.9 has span 4.7, i 0 and n 4, so the step is 0.5; 3.2 snaps down to 3.0,
        /// and 7.9 floors to 7.5 and then steps up to 8.0.
        /// </summary>
        private double SnapOnGrid(double value_, bool up, double yMin, double yMax) {
            int i; //Order of magnitude
            double d; //Extend of Range
            int n; //Devided by the magnitude
            double v;
            bool half = false;

            try {
                if (yMax == yMin) {
                    d = 0;
                } else {
                    d = yMax - yMin;
                }
            } catch {
                d = 0;
            }

            // With no range the decade comes from the value itself; zero uses decade 0, so 0 snaps
            // with step 0.5 and 250 with step 50.
            if (d == 0) {
                half = true;
                if (value_ != 0) { //Avoid division by zero
                    i = (int)Math.Floor((Math.Log10(Math.Abs(value_))));
                } else {
                    i = 0;
                }
                // half was set just above, so the zero-range case snaps in half steps.
                if (half) {
                    n = (int)Math.Floor(value_ / (0.5 * Math.Pow(10, i)));
                    v = n * Math.Pow(10, i) * 0.5;
                } else {
                    n = (int)Math.Floor(value_ / (Math.Pow(10, i)));
                    v = n * Math.Pow(10, i);
                }
            } else {
                i = (int)Math.Floor((Math.Log10(Math.Abs(d))));
                n = (int)Math.Floor(d / (Math.Pow(10, i)));
                // Spans of one to four units of 10^i get the half step, so a range like 0 to 3
                // still yields several grid lines.
                if (n < 5) {
                    half = true;
                }

                // Floor division gives the grid line at or below value_; for negative values it
                // moves away from zero, so −1 with step 5 gives −5.
                if (half) {
                    n = (int)Math.Floor(value_ / (0.5 * Math.Pow(10, i)));
                    v = n * Math.Pow(10, i) * 0.5;
                } else {
                    n = (int)Math.Floor(value_ / (Math.Pow(10, i)));
                    v = n * Math.Pow(10, i);
                }
            }

            // Floor already lands at or below value_, so the upward loop adds a step when value_
            // is off the grid, and the downward loop only corrects floating-point error.
            if (up) {
                while (v < value_) {
                    if (half) {
                        v = v + 0.5 * Math.Pow(10, i);
                    } else {
                        v = v + Math.Pow(10, i);
                    }
                }
            } else {
                while (v > value_) {
                    if (half) {
                        v = v - 0.5 * Math.Pow(10, i);
                    } else {
                        v = v - Math.Pow(10, i);
                    }
                }
            }
            return v;
        }

        /// <summary>
        /// Turns raw data bounds into axis bounds in place through the ref parameters. A flat range
        /// is widened, both ends are snapped outward with SnapOnGrid and clamped to abs_min and
        /// abs_max, a range narrower than min_range is rebuilt around the original midpoint, and a
        /// padding percentage adds room where data sits close to an edge. YMinOld and YMaxOld keep
        /// the caller's bounds for the midpoint and padding tests.
        /// </summary>
        private void CalcAxisRange(
            ref double yMin, ref double yMax, double min_range, double abs_min, 
            double abs_max, int padding) {
            double YMinOld;
            double YMaxOld;
            double sy;
            double by;

            YMinOld = yMin;
            YMaxOld = yMax;

            // Example: 5 to 5 with min_range 2 becomes 4.5 to 5.5 here, and the min_range step
            // below widens it to 4 to 6.
            if (yMin == yMax & min_range > 0) {
                yMin = yMin - min_range / 4;
                yMax = yMax + min_range / 4;
            }
            // Without min_range a flat range grows by a tenth of its value on each side, so 20 to
            // 20 becomes 18 to 22; zero gets −0.5 to 0.5 because a tenth of zero adds nothing.
            if (yMin == yMax & min_range == 0) {
                if (yMin == 0) {
                    yMin = -0.5;
                    yMax = 0.5;
                } else {
                    yMin = yMin - Math.Abs(yMin / 10);
                    yMax = yMax + Math.Abs(yMax / 10);
                }
            }

            // Both ends are snapped against the same widened range before either is assigned, so
            // they share one grid step.
            sy = SnapOnGrid(yMin, false, yMin, yMax);
            by = SnapOnGrid(yMax, true, yMin, yMax);
            yMin = sy; yMax = by;

            if (yMin < abs_min) yMin = abs_min; // Must stay within allowed range

            if (yMax > abs_max) yMax = abs_max;

            if (min_range > 0) {
                // The rebuilt range is centred on the caller's midpoint, not on the snapped one:
                // data 4 to 6 with min_range 4 becomes 3 to 7 and snaps to 3 to 7.
                if (yMax - yMin < min_range) {
                    yMin = (YMinOld + YMaxOld) / 2 - min_range / 2;
                    yMax = (YMinOld + YMaxOld) / 2 + min_range / 2;
                    sy = SnapOnGrid(yMin, false, yMin, yMax);
                    by = SnapOnGrid(yMax, true, yMin, yMax);                    
                }
                // sy and by hold snapped but unclamped values, which is why the abs_min and
                // abs_max clamps are repeated after every such reassignment.
                yMin = sy; yMax = by;
            }           

            if (yMin < abs_min) yMin = abs_min;

            if (yMax > abs_max) yMax = abs_max;

            //Apply padding
            if (padding > 0 & padding < 50) {
                // Padding applies only for 1 to 49 percent, and it extends an end only when the
                // caller's bound lies within that share of the span from it. Example: data 0.2 to
                // 9.6 snaps to 0 to 10. With padding 10, 0.2 is within 1 of 0, so yMin becomes −1
                // and snaps down to −5. The span is now 11, 9.6 is within 1.1 of 10, so yMax
                // becomes 11.1 and snaps up to 15.
                if (Math.Abs(YMinOld - yMin) < (yMax - yMin) * padding / 100) {
                    yMin = yMin - (yMax - yMin) * padding / 100; //Always bottom up
                    sy = SnapOnGrid(yMin, false, yMin, yMax);
                }
                if (Math.Abs(yMax - YMaxOld) < (yMax - yMin) * padding / 100) {
                    yMax = yMax + (yMax - yMin) * padding / 100;
                    by = SnapOnGrid(yMax, true, yMin, yMax);
                }
            }
            // Where no padding was added, sy and by still hold the earlier snapped values, so this
            // restores them, and the final clamps bound the result.
            yMin = sy; yMax = by;

            if (yMin < abs_min) yMin = abs_min;

            if (yMax > abs_max) yMax = abs_max;
            
        }

        /// <summary>
        /// Finds the smallest and largest value of parameter paramIndex among the samples from
        /// start_ to end_ and stores them in VisMin and VisMax at graphIndex, which must be 0 or 1.
        /// memDB.MTimes is scanned from its first entry and must rise in time; only the first
        /// valcount samples count.
        /// </summary>
        private void CalcVisibleExtrema(int graphIndex, int paramIndex, 
            DateTime start_, DateTime end_) {
            int i;
            i = 0;
            // Stops at the first sample at or after start_, or at valcount.
            while (memDB.MTimes[i] < start_ & i < memDB.valcount) {
                i++;
            }
            // Unless the start falls in hour 0 of its day, the last sample before start_ is
            // included too, so the value just outside the left edge also counts toward the range.
            if (i > 0 && start_.Hour != 0) {
                i--;
            }

            // The range is seeded from this first sample, which replaces the sentinels.
            VisMax[graphIndex] = memDB.MValues[paramIndex, i];
            VisMin[graphIndex] = memDB.MValues[paramIndex, i];

            while (memDB.MTimes[i] <= end_ & i < memDB.valcount) {
                if (memDB.MValues[paramIndex, i] > VisMax[graphIndex]) {
                    VisMax[graphIndex] = memDB.MValues[paramIndex, i];
                }
                if (memDB.MValues[paramIndex, i] < VisMin[graphIndex]) {
                    VisMin[graphIndex] = memDB.MValues[paramIndex, i];
                }
                i++;
            }

            // Mirroring the start, the first sample after end_ is added unless the end falls in
            // hour 0.
            if (i < memDB.valcount  & end_.Hour != 0) {
                // Index i is the first sample past the end.
                if (memDB.MValues[paramIndex, i] > VisMax[graphIndex]) {
                    VisMax[graphIndex] = memDB.MValues[paramIndex, 
                        i];
                }

                if (memDB.MValues[paramIndex, i] < VisMin[graphIndex]) {
                    VisMin[graphIndex] = memDB.MValues[paramIndex, 
                        i];
                }
            }
        }

        /// <summary>
        /// Draws the time axis for startDT to endDT: the axis line, short minor ticks, longer
        /// labelled major ticks, optional light-grey raster lines up to abs_top, and optionally the
        /// start text and step text beside the axis. The span in seconds picks a scheme: clock-time
        /// or day ticks below 180 days, or for any relative span under four years; month ticks for
        /// absolute spans from 180 days to four years; year ticks beyond that. absolut chooses
        /// calendar labels over elapsed-time labels. The rectangle and date parameters hide the
        /// fields of the same names.
        /// </summary>
        private void ExtDrawXAxis(Graphics g, Pen pen, Brush brush, Font font, 
            int axis_pos, DateTime startDT, DateTime endDT, bool Raster, 
            bool markExtent, Color color, bool absolut, int abs_zero, 
            int abs_top, int abs_left, int abs_right, int f_height, int tick) {
            int secsToMidnight;
            int startDay, labelX;
            double s;
            int i, j;
            double endDay, ts;
            int xold, xnew;
            string slabel, elabel, abslabel;
            int n, o;
            DateTime dtmp, x_value;
            // axis_pos 1 puts the axis on the top edge: abs_zero is moved to abs_top, and yaxis
            // turns ticks and labels to point upward, above the line.
            bool yaxis = (axis_pos == 1);
            if (axis_pos == 1) abs_zero = abs_top;

            double dstart, dend;
            // Times become fractional days from DateTimeToDouble's base midnight, so the whole
            // part counts days and the fraction is the time of day.
            dstart = DateTimeToDouble(startDT);
            dend = DateTimeToDouble(endDT);

            pen.Color = color;
            g.DrawLine(pen, abs_left, abs_zero, abs_right, abs_zero);

            // ts is the start's time of day as a fraction of a day, for example 0.75 for 18:00.
            ts = dstart - (int)Math.Floor(dstart);
            startDay = (int)dstart;
            endDay = (int)dend;

            //Difference between startDT and start of next day in seconds
            secsToMidnight = (int)(86400 - (Math.Round(86400 * ts)));

            // A start exactly at midnight would give 86400, which is treated as 0 so that the
            // first tick falls on the start itself.
            if (secsToMidnight == 86400) {
                secsToMidnight = 0;
            }

            bool overTenYears;
            // Spans over 3650 days get a fixed 315360000 seconds, which is 3650 days; that still
            // reaches the year scheme and keeps 86400 × days within int for very long spans.
            if (endDay - startDay > 3650) {
                overTenYears = true;
            } else {
                overTenYears = false;
            }

            int timescope;
            if (!overTenYears) {
                timescope = (int)(Math.Round((86400 * (dend - dstart))));
            } else {
                timescope = 315360000;
            }

            // 126144000 seconds is 1460 days and 15552000 seconds is 180 days.
            if (timescope < 126144000) {//less than 4 years
                if (timescope < 15552000 || !absolut) {//less than 6 months, or relative
                    // main_labels_interval is the tick step in seconds. sec_labels_interval
                    // decides which ticks are major: in the clock-time scheme it is a period in
                    // seconds of the time of day, and in the day scheme a count of days. The bands
                    // below are contiguous, so both values stay 1 only for spans of 11 seconds or
                    // less.
                    int main_labels_interval, sec_labels_interval;

                    main_labels_interval = 1;
                    sec_labels_interval = 1;
                    // Long spans tick every 90, 60, 30, 10 or 5 days, with major ticks every 270,
                    // 180, 90, 60, 30 or 15 days.
                    if (timescope > 69120000 & timescope <= 129600000) {
                        main_labels_interval = 7776000;
                        sec_labels_interval = 270;
                    }
                    if (timescope > 34560000 & timescope <= 69120000) {
                        main_labels_interval = 5184000;
                        sec_labels_interval = 180;
                    }
                    if (timescope > 25920000 & timescope <= 34560000) {
                        main_labels_interval = 2592000;
                        sec_labels_interval = 90;
                    }
                    if (timescope > 17280000 & timescope <= 25920000) {
                        main_labels_interval = 864000;
                        sec_labels_interval = 60;
                    }
                    if (timescope > 7948800 & timescope <= 17280000) {
                        main_labels_interval = 864000;
                        sec_labels_interval = 30;
                    }
                    if (timescope > 3456000 & timescope <= 7948800) {
                        main_labels_interval = 432000;
                        sec_labels_interval = 15;
                    }
                    // From 4 to 40 days the ticks are daily, and every 5th, 3rd or 2nd day, or
                    // every day, is major.
                    if (timescope > 1814400 & timescope <= 3456000) {
                        main_labels_interval = 86400;
                        sec_labels_interval = 5;
                    }
                    if (timescope > 1209600 & timescope <= 1814400) {//2 weeks
                        main_labels_interval = 86400;
                        sec_labels_interval = 3;
                    }
                    if (timescope > 604800 & timescope <= 1209600) {
                        main_labels_interval = 86400;
                        sec_labels_interval = 2;
                    }
                    if (timescope > 345600 & timescope <= 604800) {//4 days
                        main_labels_interval = 86400;
                        sec_labels_interval = 1;
                    }
                    // Between one and four days: absolute spans up to two days tick every 6 hours
                    // with majors at multiples of 12 hours of the day, and longer absolute spans
                    // tick daily; relative spans tick every 2 hours above two days and hourly
                    // otherwise, with majors every 8 or 4 hours.
                    if (timescope > 86400 & timescope <= 345600) {
                        if (absolut) {
                            if (timescope <= 172800) {
                                main_labels_interval = 21600;
                                sec_labels_interval = 43200;
                            } else {
                                main_labels_interval = 86400;
                                sec_labels_interval = 1;
                            }
                        } else if (timescope > 172800) {
                            main_labels_interval = 7200;
                            sec_labels_interval = 28800;
                        } else {
                            main_labels_interval = 3600;
                            sec_labels_interval = 14400;
                        }
                    }
                    // Below one day the major period is a whole number of tick steps, for example
                    // 10-minute ticks with 30-minute majors for spans of 1 to 4 hours.
                    if (timescope > 57600 & timescope <= 86400) {//16hrs
                        main_labels_interval = 7200;
                        sec_labels_interval = 14400;
                    }
                    if (timescope > 43200 & timescope <= 57600) {//12hrs
                        main_labels_interval = 3600;
                        sec_labels_interval = 10800;
                    }
                    if (timescope > 28800 & timescope <= 43200) {//8hrs
                        main_labels_interval = 3600;
                        sec_labels_interval = 7200;
                    }
                    if (timescope > 14400 & timescope <= 28800) {//4hrs
                        main_labels_interval = 1800;
                        sec_labels_interval = 3600;
                    }
                    if (timescope > 3600 & timescope <= 14400) {//1hr
                        main_labels_interval = 600;
                        sec_labels_interval = 1800;
                    }
                    if (timescope > 1800 & timescope <= 3600) {//30min
                        main_labels_interval = 120;
                        sec_labels_interval = 600;
                    }
                    if (timescope > 900 & timescope <= 1800) {//15min
                        main_labels_interval = 60;
                        sec_labels_interval = 300;
                    }
                    if (timescope > 300 & timescope <= 900) {//5min
                        main_labels_interval = 30;
                        sec_labels_interval = 120;
                    }
                    if (timescope > 180 & timescope <= 300) {//3min
                        main_labels_interval = 15;
                        sec_labels_interval = 60;
                    }
                    if (timescope > 60 & timescope <= 180) {//1min
                        main_labels_interval = 10;
                        sec_labels_interval = 60;
                    }
                    if (timescope > 40 & timescope <= 60) {
                        main_labels_interval = 5;
                        sec_labels_interval = 15;
                    }
                    if (timescope > 30 & timescope <= 40) {
                        main_labels_interval = 2;
                        sec_labels_interval = 10;
                    }
                    if (timescope > 11 & timescope <= 30) {//11sec
                        main_labels_interval = 1;
                        sec_labels_interval = 5;
                    }

                    // s is pixels per second: 200 pixels over 3600 seconds gives about 0.056, so
                    // 120-second ticks sit about 6.7 pixels apart.
                    s = (double)(abs_right - abs_left) / (double)timescope;
                    // The first tick is the first whole multiple of the tick step counted from the
                    // next midnight, so absolute ticks land on round clock times. A start at 18:07
                    // with 30 minute ticks gives secsToMidnight = 21180 and j = 1380, that is,
                    // 18:30.
                    j = secsToMidnight % main_labels_interval;
                    // With secsToMidnight not zero the first day label belongs to the partial day
                    // before midnight, so the day counter starts at 1 and the label code subtracts
                    // it again.
                    if (secsToMidnight == 0) i = 0; else i = 1;
                    xnew = abs_left;
                    // For spans over a day xnew starts left of abs_left by one step, or by the
                    // start's day fraction of a step, so that the first pass has an xold for
                    // centring a label half a step past its tick.
                    if (timescope > 86400) {
                        if (ts == 0) {
                            xnew = abs_left - (int)Math.Round(main_labels_interval * s);
                        } else {
                            xnew = abs_left - (int)Math.Round(
                                ts * main_labels_interval * s);
                        }
                    }

                    bool labelOnTick; int labelhr = 0, labelmin = 0;

                    // Each pass handles the tick j seconds after the start and stops once j passes
                    // the span, so the last tick falls at or before the right edge.
                    while (true) {
                        xold = xnew;
                        xnew = abs_left + (int)Math.Round(j * s);
                        // Spans up to two days, or up to four days when relative, get clock-time
                        // ticks; longer spans count days.
                        if (timescope <= 172800 || (!absolut & timescope <= 345600)) {
                            if (absolut) {
                                slabel = startDT.ToString();
                            } else {
                                slabel = "0";
                            }
                            if (absolut) {
                                elabel = endDT.ToString();
                            } else {
                                labelhr = endDT.Hour;
                                labelmin = endDT.Minute;
                                int labelsec = endDT.Second;
                                // In relative mode the end time picks the units: a span of one day
                                // or more gives whole hours, an end hour above 3 gives a clock
                                // time, then total minutes, then seconds. elabel is replaced after
                                // the loop.
                                if (dend >= 1) {
                                    elabel = (timescope / 3600).ToString();
                                } else if (labelhr > 3) {
                                    elabel = endDT.ToShortTimeString();
                                } else if (labelhr > 0) {
                                    elabel = (60 * labelhr + labelmin).ToString() + "min.";
                                } else if (labelmin > 3) {
                                    elabel = labelmin.ToString() + "min.";
                                } else {
                                    elabel = (60 * labelmin + labelsec).ToString() + " sec.";
                                }
                            }
                            // A tick is major when its time of day in seconds is a multiple of
                            // sec_labels_interval. Example: a start at 18:07 with 30-minute ticks
                            // and hourly majors puts the first tick at 65220 + 1380 = 66600
                            // seconds (18:30); that is not a multiple of 3600, so the tick is
                            // minor and the 19:00 tick is the first major.
                            if (((Math.Round(86400 * ts)) + j) % sec_labels_interval != 0) {
                                if (yaxis) {
                                    g.DrawLine(pen, xnew, abs_zero - tick, xnew, abs_zero);
                                } else {
                                    g.DrawLine(pen, xnew, abs_zero + tick, xnew, abs_zero);
                                }
                                if (Raster) {
                                    pen.Color = Color.LightGray;
                                    g.DrawLine(pen, xnew, abs_zero, xnew, abs_top);
                                    pen.Color = Color.Black;
                                }
                            } else {
                                if (yaxis) {
                                    g.DrawLine(pen, xnew, abs_zero - (int)Math.Round(1.5 * tick), xnew, abs_zero);
                                } else {
                                    g.DrawLine(pen, xnew, abs_zero + (int)Math.Round(1.5 * tick), xnew, abs_zero);
                                }
                                if (Raster) {
                                    pen.Color = Color.LightGray;
                                    g.DrawLine(pen, xnew, abs_zero, xnew, abs_top);
                                    pen.Color = Color.Black;
                                }
                                // The fixed dummy date only carries the time of day into the
                                // format, so absolute labels show the tick's clock time.
                                dtmp = new DateTime(2000, 1, 1, 0, 0, 0, 0);
                                if (absolut) {
                                    if (sec_labels_interval < 60) {

                                        abslabel = dtmp.AddSeconds(Math.Round(ts * 86400 + j)).ToString("HH:mm:ss");
                                    } else {
                                        abslabel = dtmp.AddSeconds(Math.Round(ts * 86400 + j)).ToString("HH:mm");
                                    }
                                } else if (dend > 1) {
                                    abslabel = (j / 3600).ToString();
                                } else if (labelhr > 3 || dend == 1) {
                                    if (j == 86400) {
                                        abslabel = "24:00";
                                    } else {
                                        abslabel = dtmp.AddSeconds(ts * 86400 + j).ToString("HH:mm:ss");
                                    }
                                } else if (labelhr > 0) {
                                    abslabel = (j / 60).ToString();
                                } else if (labelmin > 3) {
                                    abslabel = (j / 60).ToString();
                                } else {
                                    abslabel = j.ToString();
                                }

                                if (yaxis) {
                                    DC_TextOut_Absolute(g, xnew, 
                                        abs_zero - (int)Math.Round(1.0 * tick), 
                                        font, brush, abslabel, 1);
                                } else {
                                    DC_TextOut_Absolute(g, xnew, 
                                        abs_zero + (int)Math.Round(1.0 * tick) 
                                        + f_height, font, brush, abslabel, 1);
                                }
                            }
                        } else {//Days are labelled
                            // Ticks of more than a day, and all relative ticks, carry their label
                            // on the tick; daily absolute ticks centre the label half a step to
                            // the right, over the day that starts there.
                            if (main_labels_interval > 86400) {
                                labelOnTick = true;
                            } else {
                                labelOnTick = false;
                            }

                            if (!absolut) {
                                labelOnTick = true;
                            }

                            if (absolut) {
                                slabel = startDT.ToString();
                            } else {
                                slabel = "0";
                            }

                            if (absolut) {
                                elabel = endDT.ToString();
                            } else {
                                if (dend >= 1) {
                                    elabel = ((int)Math.Floor(dend)).ToString() + " ";
                                } else {
                                    elabel = "";
                                }
                                if (dend - Math.Floor(dend) != 0) {
                                    elabel = elabel + endDT.ToShortTimeString();
                                }
                            }

                            // labelhr is the day index of this tick from the start day; a multiple
                            // of sec_labels_interval makes it major, so with 5 every fifth day is
                            // labelled.
                            if (secsToMidnight == 0) {
                                labelhr = (int)Math.Floor((double)i);
                            } else {
                                labelhr = (int)Math.Floor((double)(i - 1));
                            }

                            if (labelhr % sec_labels_interval == 0) {
                                if (yaxis) {
                                    g.DrawLine(pen, xnew, 
                                        abs_zero - (int)Math.Round(1.5 * tick), 
                                        xnew, abs_zero);
                                } else {
                                    g.DrawLine(pen, xnew, 
                                        abs_zero + (int)Math.Round(1.5 * tick), 
                                        xnew, abs_zero);
                                }
                                if (Raster) {
                                    pen.Color = Color.LightGray;
                                    g.DrawLine(pen, xnew, abs_zero, xnew, 
                                        abs_top);
                                    pen.Color = Color.Black;
                                }
                                // Absolute labels give the calendar day at the tick as month/day;
                                // relative labels count hours while dend is under 3, and days
                                // otherwise.
                                if (absolut) {
                                    abslabel = 
                                        startDT.AddDays(i).Month.ToString() + "/" 
                                        + startDT.AddDays(i).Day.ToString();
                                } else {
                                    if (dend < 3) {
                                        abslabel = (24 * i).ToString();
                                    } else {
                                        abslabel = i.ToString();
                                    }
                                }
                                if (labelOnTick == true) {
                                    labelX = xnew;
                                } else {
                                    labelX = xnew + (xnew - xold) / 2;
                                }
                                // Labels whose anchor reaches the right edge are dropped, such as
                                // a centred label for a day that begins at the last tick.
                                if (labelX < abs_right) {
                                    if (yaxis) {
                                        DC_TextOut_Absolute(g, labelX, 
                                            abs_zero - (int)Math.Round(
                                            1.0 * tick), font, brush, 
                                            abslabel, 1);
                                    } else {
                                        DC_TextOut_Absolute(g, labelX, 
                                            abs_zero + (int)Math.Round(
                                            1.0 * tick) + f_height, font, 
                                            brush, abslabel, 1);
                                    }
                                }
                            } else {
                                if (yaxis) {
                                    g.DrawLine(pen, xnew, abs_zero - tick, xnew, 
                                        abs_zero);
                                } else {
                                    g.DrawLine(pen, xnew, abs_zero + tick, xnew, 
                                        abs_zero);
                                }
                                if (Raster) {
                                    pen.Color = Color.LightGray;
                                    g.DrawLine(pen, xnew, abs_zero, xnew, 
                                        abs_top);
                                    pen.Color = Color.Black;
                                }
                            }

                            // Every tick step in this scheme is a multiple of 86400, so i advances
                            // by whole days.
                            i += main_labels_interval / 86400;
                        }
                        j += main_labels_interval;
                        if (j > timescope) {
                            break;
                        }

                        xold = xnew;
                    }

                    // After the loop elabel becomes the tick step as text, so 1800 seconds gives
                    // 30min and 864000 gives 10d; this is what markExtent prints, not the end
                    // time.
                    if (main_labels_interval < 60) {
                        elabel = main_labels_interval + "s";

                    } else if (main_labels_interval < 3600) {
                        elabel = ((int)Math.Floor((double)(main_labels_interval / 60))).ToString() + "min";

                    } else if (main_labels_interval < 86400) {
                        elabel = ((int)Math.Floor((double)(main_labels_interval / 3600))).ToString() + "h";

                    } else {
                        elabel = ((int)Math.Floor((double)(main_labels_interval / 86400))).ToString() + "d";
                    }

                } else { //More than 6 months, absolute
                    xold = abs_left;
                    // Month scheme: i is the span in whole days and s is pixels per day. Only
                    // absolute mode reaches this branch, because relative spans under four years
                    // take the branch above.
                    i = timescope / 86400;

                    s = (double)(abs_right - abs_left) / i;

                    if (absolut) {
                        slabel = startDT.ToShortDateString();
                    } else {
                        slabel = "0";
                    }
                    if (absolut) {
                        elabel = endDT.ToShortDateString();
                    } else {
                        elabel = i.ToString();
                    }

                    // The first tick is the first of the start month, or the first of the next
                    // month when the start lies later in the month.
                    dtmp = new DateTime(startDT.Year, startDT.Month, 1, 0, 0, 0, 0);
                    ts = DateTimeToDouble(dtmp);

                    if (ts < startDay) {
                        dtmp = EOM(dtmp).AddDays(1);
                        ts = DateTimeToDouble(dtmp);
                    }

                    while (true) {
                        // Positions count whole days from startDay, so the first of a month 45
                        // days in lies 45 × s pixels right of abs_left.
                        xnew = abs_left + (int)Math.Round((ts - startDay) * s);
                        o = dtmp.Month;
                        // Major month ticks: every month below 401 days, odd months below 801
                        // days, and otherwise January, May and September.
                        if (i < 401 | (i < 801 & o % 2 == 1) | o % 4 == 1) {
                            if (yaxis) {
                                g.DrawLine(pen, xnew, abs_zero - 
                                    (int)Math.Round(1.5 * tick), xnew, abs_zero);
                            } else {
                                g.DrawLine(pen, xnew, abs_zero + 
                                    (int)Math.Round(1.5 * tick), xnew, abs_zero);
                            }
                            // A tick on the left edge keeps its long tick but gets no raster or
                            // label, since no month interval lies to its left inside the plot.
                            if (xnew != abs_left) {
                                if (Raster) {
                                    pen.Color = Color.LightGray;
                                    g.DrawLine(pen, xnew, abs_zero, xnew, abs_top);
                                    pen.Color = Color.Black;
                                }
                                // The tick marks the start of a month, and the label is centred
                                // over the month before it, so one day back names that month.
                                x_value = dtmp.Subtract(new TimeSpan(1, 0, 0, 0, 0));
                                if (absolut) {
                                    abslabel = x_value.ToString("MMM");
                                } else {
                                    abslabel = ((int)Math.Floor(ts - startDay)).ToString();
                                }
                                if (absolut) {
                                    if (yaxis) {
                                        DC_TextOut_Absolute(g, xnew - (xnew - xold) / 2, abs_zero - (int)Math.Round(1.0 * tick), font, brush, abslabel, 1);
                                    } else {
                                        DC_TextOut_Absolute(g, xnew - (xnew - xold) / 2, abs_zero + (int)Math.Round(1.0 * tick) + f_height, font, brush, abslabel, 1);
                                    }
                                } else {
                                    if (yaxis) {
                                        DC_TextOut_Absolute(g, xnew, abs_zero - (int)Math.Round(1.0 * tick), font, brush, abslabel, 1);
                                    } else {
                                        DC_TextOut_Absolute(g, xnew, abs_zero + (int)Math.Round(1.0 * tick) + f_height, font, brush, abslabel, 1);
                                    }
                                }
                            }
                        } else {
                            if (yaxis) {
                                g.DrawLine(pen, xnew, abs_zero - tick, xnew, abs_zero);
                            } else {
                                g.DrawLine(pen, xnew, abs_zero + tick, xnew, abs_zero);
                            }
                            if (Raster) {
                                pen.Color = Color.LightGray;
                                g.DrawLine(pen, xnew, abs_zero, xnew, abs_top);
                                pen.Color = Color.Black;
                            }
                        }

                        // EOM gives the last day of the month at midnight, so one day later is the
                        // first of the next month.
                        dtmp = EOM(dtmp).AddDays(1);
                        ts = DateTimeToDouble(dtmp);

                        // endDay is the last whole day of the range, so ticks stop at the last
                        // month start on or before the end day.
                        if (ts > endDay) {
                            break;
                        }

                        xold = xnew;
                    }
                    elabel = "1m";
                }
            } else { //More than 4 years
                // Year scheme: i is the span in whole days, s is pixels per day, and n counts
                // years for relative labels.
                xold = abs_left;
                n = 0;
                i = (int)(dend - dstart);
                s = (double)(abs_right - abs_left) / i;

                if (absolut) {
                    slabel = startDT.ToShortDateString();
                } else {
                    slabel = "0";
                }
                if (absolut) {
                    elabel = endDT.ToShortDateString();
                } else {
                    elabel = "";
                }

                if (absolut) {
                    dtmp = BOY(startDT);
                } else {
                    // Relative ticks count years from the start day.
                    dtmp = startDT.Date;
                }
                ts = DateTimeToDouble(dtmp);

                // When the start year's January 1 lies before the start day, the next January 1 is
                // used: 366 days after January 1 always falls in the next year, and BOY resets
                // that to its January 1.
                if (ts < startDay) {
                    dtmp = BOY(dtmp.AddDays(366));
                    ts = DateTimeToDouble(dtmp);
                }

                while (true) {
                    xnew = abs_left + (int)Math.Round((ts - startDay) * s);
                    o = dtmp.Year;

                    // Major year ticks: every year below 7320 days (20 × 366), even years below
                    // 10980 days (30 × 366), and otherwise years divisible by 4.
                    if (i < 7320 || (i < 10980 && o % 2 == 0) || o % 4 == 0) {
                        if (yaxis) {
                            g.DrawLine(pen, xnew, abs_zero - (int)Math.Round(
                                1.5 * tick), xnew, abs_zero);
                        } else {
                            g.DrawLine(pen, xnew, abs_zero + (int)Math.Round(
                                1.5 * tick), xnew, abs_zero);
                        }
                        if (xnew != abs_left) {
                            if (Raster) {
                                pen.Color = Color.LightGray;
                                g.DrawLine(pen, xnew, abs_zero, xnew, abs_top);
                                pen.Color = Color.Black;
                            }
                            if (absolut) {
                                // The tick is on January 1, so PrevYear names the year that ends
                                // there, centred over that year's interval.
                                abslabel = PrevYear(dtmp).Year.ToString();
                            } else {
                                abslabel = n.ToString();
                            }
                            if (absolut) {
                                if (yaxis) {
                                    DC_TextOut_Absolute(g, xnew - (xnew - xold) / 
                                        2, abs_zero - (int)Math.Round(
                                        1.0 * tick), font, brush, abslabel, 1);
                                } else {
                                    DC_TextOut_Absolute(g, xnew - (xnew - xold) / 
                                        2, abs_zero + (int)Math.Round(
                                        1.0 * tick) + f_height, font, brush, 
                                        abslabel, 1);
                                }
                            } else {
                                if (yaxis) {
                                    DC_TextOut_Absolute(g, xnew, 
                                        abs_zero - (int)Math.Round(
                                        1.0 * tick), font, brush, abslabel, 1);
                                } else {
                                    DC_TextOut_Absolute(g, xnew, 
                                        abs_zero + (int)Math.Round(
                                        1.0 * tick) + f_height, font, brush, 
                                        abslabel, 1);
                                }
                            }
                        }
                    } else {
                        if (yaxis) {
                            g.DrawLine(pen, xnew, abs_zero - tick, xnew, abs_zero);
                        } else {
                            g.DrawLine(pen, xnew, abs_zero + tick, xnew, abs_zero);
                        }
                        if (Raster) {
                            pen.Color = Color.LightGray;
                            g.DrawLine(pen, xnew, abs_zero, xnew, abs_top);
                            pen.Color = Color.Black;
                        }
                    }

                    if (absolut) {
                        // Absolute ticks move to the next January 1; relative ticks step 365 days,
                        // so across a leap day they drift one day from the calendar anniversary.
                        dtmp = BOY(dtmp.AddDays(366));
                    } else {
                        dtmp = dtmp.AddDays(365);
                    }

                    n++;

                    ts = DateTimeToDouble(dtmp);

                    // Year ticks run to one day past endDay, one day further than the month scheme
                    // allows.
                    if (ts > (endDay + 1)) {
                        break;
                    }

                    xold = xnew;
                }
                elabel = "1a";
            }

            // A closing raster line on the right edge is drawn only when the last tick ended more
            // than 1% of the width short of it.
            if (Raster) if (xnew < abs_right - (abs_right - abs_left) / 100) {
                    pen.Color = Color.LightGray;
                    g.DrawLine(pen, abs_right, abs_zero, abs_right, abs_top);
                    pen.Color = Color.Black;
                }
            // The extent texts sit 4 ticks plus 4 pixels below abs_zero: slabel starts 8 pixels
            // left of abs_left, elabel ends 10 pixels right of abs_right, and the bracketed step
            // text is centred between them.
            if (markExtent) {
                DC_TextOut_Absolute(g, abs_left - 8, abs_zero + 
                    (int)Math.Round(4.0 * tick) + 4, font, brush, slabel, 0);
                DC_TextOut_Absolute(g, abs_right + 10, abs_zero + 
                    (int)Math.Round(4.0 * tick) + 4, font, brush, elabel, 2);
                elabel = "[" + elabel + "]";
                DC_TextOut_Absolute(g, 
                    abs_left + (abs_right - abs_left) / 2, abs_zero + 
                    (int)Math.Round(4.0 * tick) + 4, font, brush, elabel, 1);
            }
            // Leaves the shared pen black for later drawing.
            pen.Color = Color.Black;
        }

        /// <summary>
        /// Draws txt with its top edge at y and returns its measured width in pixels. align picks
        /// the anchor: 1 centres the text on x, 2 ends it at x, 3 only measures without drawing,
        /// and any other value starts it at x. Example: a 30-pixel label with align 2 at x 100 is
        /// drawn from 70.
        /// </summary>
        private float DC_TextOut_Absolute(Graphics g, int x, int y, Font font, 
            Brush brush, string txt, int align) {
            SizeF ext;
            ext = g.MeasureString(txt, font);
            if (align == 1) {
                x = x - (int)(ext.Width / 2);
            }
            if (align == 2) {
                x = x - (int)ext.Width;
            }
            if (align != 3) { //Combined for length calc by 3
                g.DrawString(txt, font, brush, x, y);
            }
            return ext.Width;
        }

        //Drawing and formatting axes, returns the scale used
        private double ExtDrawYAxis(Graphics g, Pen pen, Brush brush, 
            Font font, double min, double max, bool Raster, bool showdeco, 
            Color color, int position, double y2x_ratio, string format_string, 
            int abs_zero, int abs_top, int abs_left, int abs_right, int f_height, 
            int tick, bool labelInside) {
            // Draws one value axis for min to max: the axis line, end ticks, interior ticks every
            // GetAxisScale step, optional light-grey raster lines and the labels, then returns the
            // step. Positions 0 and 1 draw a vertical axis at abs_left or at q, and 2 and 3 a
            // horizontal one along abs_zero or abs_top. Interior ticks are placed with ValueToY or
            // ValueToX, which read the YMin and YMax fields rather than min and max, so the fields
            // must hold this axis range first.
            double YScale;
            Single p;
            int labelRight;
            string l, r, maxLabel, minLabel;
            bool middle;
            int d, q, q_inside, q_max;
            middle = false;
            q_inside = 0;
            q_max = 0;

            // A flat range would give GetAxisScale a zero span, so max is moved one unit up.
            if (min == max) {
                max = min + 1;
            }

            // q is the far end of the axis space: y2x_ratio 1 puts it on abs_right and 0.5 halfway
            // across; right axes are drawn at q.
            q = (int)(abs_left + Math.Round(y2x_ratio * (abs_right - abs_left)));

            if (format_string == "") {
                format_string = "0";
            }

            // The grey line at abs_left is drawn for every position, and a left axis then covers
            // it in black.
            pen.Color = Color.LightGray;
            g.DrawLine(pen, abs_left, abs_zero, abs_left, abs_top);
            pen.Color = Color.Black;

            switch (position) {
                case 0: //Left
                    g.DrawLine(pen, abs_left, abs_zero, abs_left, abs_top);
                    break;
                case 1: //Right
                    g.DrawLine(pen, q, abs_zero, q, abs_top);
                    break;
                case 2: //Bottom
                    g.DrawLine(pen, abs_left, abs_zero, q, abs_zero);
                    break;
                case 3: //Top
                    g.DrawLine(pen, abs_left, abs_top, q, abs_top);
                    break;
            }

            YScale = 0;

            if (YScale == 0) {
                YScale = GetAxisScale((float)min, (float)max);
            }

            // Half-length ticks mark the min end: at abs_zero for vertical axes and at abs_left
            // for horizontal ones.
            d = abs_zero;
            switch (position) {
                case 0: //Left
                    g.DrawLine(pen, abs_left - tick / 2, d, abs_left, d);
                    break;
                case 1: //Right
                    g.DrawLine(pen, q + tick / 2, d, q, d);
                    break;
                case 2: //Bottom
                    g.DrawLine(pen, abs_left, abs_zero - tick / 2, abs_left, 
                        abs_zero);
                    break;
                case 3: //Top
                    g.DrawLine(pen, abs_left, abs_top + tick / 2, abs_left, abs_top);
                    break;
            }

            bool formatWidened;
            // Widens format_string until neighbouring tick labels differ, one decimal per round,
            // up to a length of 10. Example: min 0 and max 1 give step 0.1; with format 0 the
            // labels for 0 and 0.1 both read 0, so the format becomes 0.0, and the next round sees
            // 0.0, 0.1, 0.2 and stops.
            do {
                formatWidened = false;
                if (min < max) {
                    r = min.ToString(format_string);
                    // First interior tick: for min of 0 or more the next multiple of the step
                    // above min, and for negative min the multiple nearer zero.
                    if (min >= 0) {
                        p = (Single)(Math.Floor(min / YScale + 1) 
                            * YScale);
                    } else {
                        p = (Single)(Trunc(min / YScale) * YScale);
                    }

                    // A first tick within 0.0001 steps of min would repeat min's label, so it is
                    // skipped.
                    if (Math.Abs(p - min) < 0.0001 * YScale) { //equal to min
                        p += (Single)YScale;
                    }

                    while (p < max) {
                        l = p.ToString(format_string);
                        if (r == l) {
                            if (format_string.IndexOf('.') == -1) {
                                format_string = "0.0";
                            } else {
                                format_string = format_string + "0";
                            }
                            formatWidened = true;
                            break;
                        }
                        r = l;
                        p = p + (Single)YScale;
                    }
                } else {
                    // With min above max the same test runs from max upward to min.
                    r = max.ToString(format_string);
                    if (max >= 0) {
                        p = (float)(Math.Floor(max / YScale + 1) 
                            * YScale);
                    } else {
                        p = (Single)(Trunc(max / YScale) * YScale);
                    }
                    if (Math.Abs(p - max) < 0.0001 * YScale) { //equal to max
                        p += (Single)YScale;
                    }

                    while (p < min) {
                        l = p.ToString(format_string);
                        if (r == l) {
                            if (format_string.IndexOf('.') == -1) {
                                format_string = "0.0";
                            } else {
                                format_string = format_string + "0";
                            }
                            formatWidened = true;
                            break;
                        }
                        r = l;
                        p = p + (Single)YScale;
                    }
                }

            } while (formatWidened & format_string.Length <= 10);

            // r becomes the longer of the two bound labels, for the width measurement below.
            r = max.ToString(format_string);
            if (min.ToString(format_string).Length > r.Length) {
                r = min.ToString(format_string);
            }

            // labelRight is the x position after the widest bound label, measured with align 3,
            // which is the right edge used for inside labels.
            labelRight = q + tick + (int)DC_TextOut_Absolute(g, 0, 0, font, brush, 
                r, 3) - 1;

            // The min label sits at the bottom end, centred on its tick by half the font height. A
            // left axis right-aligns it at labelRight when labels are inside, or just left of the
            // axis when outside; a right axis does the reverse, right-aligning at q inside or at
            // labelRight outside.
            r = min.ToString(format_string);
            minLabel = r;
            switch (position) {
                case 0: //Left                   
                    if (labelInside) {
                        q_inside = (int)DC_TextOut_Absolute(g, labelRight, d - f_height / 2, font, brush, r, 2);//2 is right aligned label
                    } else {
                        q_inside = (int)DC_TextOut_Absolute(g, 
                            abs_left - tick, d - f_height / 2, font, 
                            brush, r, 2);
                    }
                    break;
                case 1: //Right
                    if (labelInside) {
                        q_inside = (int)DC_TextOut_Absolute(g, q, 
                            d - f_height / 2, font, brush, r, 2);
                    } else {
                        q_inside = (int)DC_TextOut_Absolute(g, labelRight, 
                            d - f_height / 2, font, brush, r, 2);
                    }
                    break;
                case 2: //Bottom
                    DC_TextOut_Absolute(g, abs_left, abs_zero + 
                        tick, font, brush, r, 1);
                    break;
                case 3: //Top
                    DC_TextOut_Absolute(g, abs_left, abs_top - 
                        tick + f_height, font, brush, r, 1);
                    break;
            }
            if (q_inside > q_max) {
                q_max = q_inside;
            }

            // d now marks the top end for the max tick and its raster line.
            d = abs_top;
            switch (position) {
                case 0: //Left
                    g.DrawLine(pen, abs_left - tick / 2, d, abs_left, d);
                    break;
                case 1: //Right
                    g.DrawLine(pen, q + tick / 2, d, q, d);
                    break;
                case 2: //Bottom
                    g.DrawLine(pen, q, abs_zero - tick / 2, q, abs_zero);
                    break;
                case 3: //Top
                    g.DrawLine(pen, q, abs_top + tick / 2, q, abs_top);
                    break;
            }

            if (Raster) {
                pen.Color = Color.LightGray;

                switch (position) {
                    case 0: //Left
                        g.DrawLine(pen, abs_left, d, q, d);
                        break;
                    case 1: //Right
                        g.DrawLine(pen, q, d, abs_left, d);
                        break;
                    case 2: //Bottom
                        g.DrawLine(pen, q, abs_zero, q, abs_top);
                        break;
                    case 3: //Top
                        g.DrawLine(pen, q, abs_top, q, abs_zero);
                        break;
                }

                pen.Color = Color.Black;

            }

            r = max.ToString(format_string);
            maxLabel = r;
            // Align 3 here only measures the max label; it is drawn at the end, after the interior
            // labels.
            switch (position) {
                case 0: //Left
                    if (labelInside) {
                        q_inside = (int)DC_TextOut_Absolute(g, labelRight, 
                            d - f_height / 2, font, brush, r, 3);
                    } else {
                        q_inside = (int)DC_TextOut_Absolute(g, 
                            abs_left - tick, d - f_height / 2, font, 
                            brush, r, 3);
                    }
                    break;
                case 1: //Right
                    if (labelInside) {
                        q_inside = (int)DC_TextOut_Absolute(g, q, 
                            d - f_height / 2, font, brush, r, 3);
                    } else {
                        q_inside = (int)DC_TextOut_Absolute(g, labelRight, 
                            d - f_height / 2, font, brush, r, 3);
                    }
                    break;
                case 2: //Bottom
                    if (middle) {
                        DC_TextOut_Absolute(g, q, abs_zero + 
                            tick + 12, font, brush, r, 3);
                    } else {
                        DC_TextOut_Absolute(g, q, abs_zero + tick, 
                            font, brush, r, 3);
                    }
                    break;
                case 3: //Top
                    DC_TextOut_Absolute(g, q, abs_top - tick + 
                        f_height, font, brush, r, 3);
                    break;
            }
            if (q_inside > q_max) {
                q_max = q_inside;
            }

            // Interior ticks run from the first step past min up to max. Unlike the format test, a
            // tick equal to min is not skipped here, but its label is suppressed below when it
            // reads the same as a bound label.
            if (min < max) {
                if (min >= 0) {
                    p = (float)(Math.Floor(min / YScale + 1) * YScale);
                } else {
                    p = (float)(Trunc(min / YScale) * YScale);
                }
                while (p < max) {
                    switch (position) {
                        case 0: //Left
                            d = ValueToY(p);
                            break;
                        case 1: //Right
                            d = ValueToY(p);
                            break;
                        case 2: //Bottom
                            d = ValueToX(p);
                            break;
                        case 3: //Top
                            d = ValueToX(p);
                            break;
                    }

                    switch (position) {
                        case 0: //Left
                            g.DrawLine(pen, abs_left - tick / 2, d, abs_left, d);
                            break;
                        case 1: //Right
                            g.DrawLine(pen, q + tick / 2, d, q, d);
                            break;
                        case 2: //Bottom
                            g.DrawLine(pen, d, abs_zero + tick / 2, d, abs_zero);
                            break;
                        case 3: //Top
                            g.DrawLine(pen, d, abs_top - tick / 2, d, abs_top);
                            break;
                    }

                    if (Raster) {
                        pen.Color = Color.LightGray;

                        switch (position) {
                            case 0: //Left
                                // A left axis draws raster lines only for ticks above abs_zero.
                                if (d < abs_zero) {
                                    g.DrawLine(pen, abs_left, d, q, d);
                                }
                                break;
                            case 1: //Right
                                g.DrawLine(pen, q, d, abs_left, d);
                                break;
                            case 2: //Bottom
                                g.DrawLine(pen, d, abs_zero, d, abs_top);
                                break;
                            case 3: //Top
                                g.DrawLine(pen, d, abs_top, d, abs_zero);
                                break;
                        }
                        pen.Color = Color.Black;
                    }

                    r = p.ToString(format_string);

                    // Labels that read the same as the min or max text are skipped, because those
                    // two are drawn on their own.
                    if (r != minLabel && r != maxLabel)
                    {
                        // middle flips with each drawn label; bottom axes use it to alternate
                        // labels between two rows 12 pixels apart, so neighbouring labels are
                        // staggered.
                        middle = !middle;
                        switch (position) {
                            case 0: //Left
                                if (labelInside) {
                                    q_inside = (int)DC_TextOut_Absolute(g, 
                                        labelRight, d - f_height / 2, font, 
                                        brush, r, 2);
                                } else {
                                    q_inside = (int)DC_TextOut_Absolute(g, 
                                        abs_left - tick, d - 
                                        f_height / 2, font, brush, r, 2);
                                }
                                break;
                            case 1: //Right
                                if (labelInside) {
                                    q_inside = (int)DC_TextOut_Absolute(g, 
                                        q, d - f_height / 2, 
                                        font, brush, r, 2);
                                } else {
                                    q_inside = (int)DC_TextOut_Absolute(g, 
                                        labelRight, d - f_height / 2, 
                                        font, brush, r, 2);
                                }
                                break;
                            case 2: //Bottom
                                // The align 3 call only measures; the visible label is the centred
                                // one drawn after it.
                                DC_TextOut_Absolute(g, d, 
                                    abs_zero - tick, font, brush, r, 3);
                                if (middle) {
                                    DC_TextOut_Absolute(g, d, abs_zero + tick + 
                                        12, font, brush, r, 1);
                                } else {
                                    DC_TextOut_Absolute(g, d, abs_zero + tick, 
                                        font, brush, r, 1);
                                }
                                break;
                            case 3: //Top                                
                                DC_TextOut_Absolute(g, d, 
                                    abs_top + tick + f_height, font, brush, r, 3);
                                DC_TextOut_Absolute(g, d, 
                                    abs_top - tick + f_height, font, brush, 
                                    r, 1);
                                break;

                        }
                    }
                    if (q_inside > q_max) {
                        q_max = q_inside;
                    }

                    p = p + (float)YScale;
                }
            } else //Swapped coordinate system for label direction control
              {
                // Swapped case with min above max: ticks run from the first step past max up to
                // min, raster lines are drawn only for a left axis, and a label appears only when
                // its tick lies within half a font height of the plot's vertical span.
                if (max >= 0) {
                    p = (float)(Math.Floor(max / YScale + 1) * YScale);
                } else {
                    p = (float)(Trunc(max / YScale) * YScale);
                }
                while (p < min) {
                    switch (position) {
                        case 0: //Left
                            d = ValueToY(p);
                            break;
                        case 1: //Right
                            d = ValueToY(p);
                            break;
                        case 2: //Bottom
                            d = ValueToX(p);
                            break;
                        case 3: //Top
                            d = ValueToX(p);
                            break;
                    }

                    switch (position) {
                        case 0: //Left
                            g.DrawLine(pen, abs_left - tick / 2, d, abs_left, d);
                            break;
                        case 1: //Right
                            g.DrawLine(pen, q + tick / 2, d, q, d);
                            break;
                        case 2: //Bottom
                            g.DrawLine(pen, d, abs_zero + tick / 2, d, abs_zero);
                            break;
                        case 3: //Top
                            g.DrawLine(pen, d, abs_top - tick / 2, d, abs_top);
                            break;
                    }

                    if (Raster & position == 0 && d < abs_zero) {
                        pen.Color = Color.LightGray;
                        switch (position) {
                            case 0: //Left
                                g.DrawLine(pen, abs_left, d, q, d);
                                break;
                            case 1: //Right
                                g.DrawLine(pen, q, d, 0, d);
                                break;
                            case 2: //Bottom                                
                                g.DrawLine(pen, d, abs_zero, d, abs_top);
                                break;
                            case 3: //Top
                                g.DrawLine(pen, d, abs_top, d, abs_zero);
                                break;
                        }
                        pen.Color = Color.Black;
                    }

                    if (d < abs_zero + f_height / 2) {
                        if (d > abs_top - f_height / 2) //Text would overlap at the edges
                        {
                            r = p.ToString(format_string);

                            if (r != minLabel && r != maxLabel)
                            {
                                middle = !middle;
                                switch (position) {
                                    case 0: //Left
                                        if (labelInside) {
                                            q_inside = (int)DC_TextOut_Absolute(g, 
                                                labelRight, d - f_height / 2, 
                                                font, brush, r, 2);
                                        } else {
                                            q_inside = (int)DC_TextOut_Absolute(g, 
                                                abs_left - tick, d - 
                                                f_height / 2, font, 
                                                brush, r, 2);
                                        }
                                        break;
                                    case 1: //Right
                                        if (labelInside) {
                                            q_inside = (int)DC_TextOut_Absolute(g, 
                                                q, d - f_height / 2, 
                                                font, brush, r, 2);
                                        } else {
                                            q_inside = (int)DC_TextOut_Absolute(g, 
                                                labelRight, d - 
                                                f_height / 2, font, 
                                                brush, r, 2);
                                        }
                                        break;
                                    case 2: //Bottom
                                        DC_TextOut_Absolute(g, d, 
                                            abs_zero - tick, font, brush, 
                                            r, 3);
                                        if (middle) {
                                            DC_TextOut_Absolute(g, d, 
                                                abs_zero + tick + 12, font, 
                                                brush, r, 1);
                                        } else {
                                            DC_TextOut_Absolute(g, d, 
                                                abs_zero + tick, font, 
                                                brush, r, 1);
                                        }
                                        break;
                                    case 3: //Top
                                        DC_TextOut_Absolute(g, d, 
                                            abs_top + tick + f_height, font, 
                                            brush, r, 3);
                                        DC_TextOut_Absolute(g, d, 
                                            abs_top - tick + f_height, font, 
                                            brush, r, 1);
                                        break;
                                }
                            }
                            if (q_inside > q_max) {
                                q_max = q_inside;
                            }
                        }
                    }
                    p = p + (float)YScale;
                }
            }

            // The max label is drawn last at the top end; for a bottom axis middle flips once
            // more, so it takes the row opposite the last interior label.
            d = abs_top;
            r = maxLabel;

            switch (position) {
                case 0: //Left
                    if (labelInside) {
                        q_inside = (int)DC_TextOut_Absolute(g, labelRight, 
                            d - f_height / 2, font, brush, r, 2);
                    } else {
                        q_inside = (int)DC_TextOut_Absolute(g, 
                            abs_left - tick, d - f_height / 2, 
                            font, brush, r, 2);
                    }
                    break;
                case 1: //Right
                    if (labelInside) {
                        q_inside = (int)DC_TextOut_Absolute(g, q, 
                            d - f_height / 2, font, brush, r, 2);
                    } else {
                        q_inside = (int)DC_TextOut_Absolute(g, labelRight, 
                            d - f_height / 2, font, brush, r, 2);
                    }
                    break;
                case 2: //Bottom
                    middle = !middle;
                    if (middle == true) {
                        DC_TextOut_Absolute(g, q, abs_zero + 
                            tick + 12, font, brush, r, 1);
                    } else {
                        DC_TextOut_Absolute(g, q, abs_zero + 
                            tick, font, brush, r, 1);
                    }
                    break;
                case 3: //Top
                    DC_TextOut_Absolute(g, q, abs_top - tick + 
                        f_height, font, brush, r, 1);
                    break;
            }

            return YScale; //return for y2
        }

        /// <summary>
        /// Returns fractional days since a fixed base midnight, so noon one day after the base
        /// gives 1.5; ExtDrawXAxis relies on whole numbers being midnights.
        /// </summary>
        private double DateTimeToDouble(DateTime dt) {
            DateTime zero = new DateTime(1899, 12, 31, 0, 0, 0, 0);
            return dt.Subtract(zero).TotalDays;
        }

        /// <summary>
        /// Returns the last day of dt's month at midnight, dropping the time of day; February gets
        /// the 29th in Gregorian leap years.
        /// </summary>
        private DateTime EOM(DateTime dt) {
            int y, m, r;
            int[] l = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
            y = dt.Year;
            m = dt.Month;

            r = l[m - 1];
            GregorianCalendar cal = new GregorianCalendar();
            if (m == 2 & cal.IsLeapYear(y)) {
                r = 29;
            }
            return new DateTime(y, m, r, 0, 0, 0, 0);
        }

        /// <summary>
        /// January 1 of dt's year at midnight, used as the anchor for year ticks.
        /// </summary>
        private DateTime BOY(DateTime dt) {
            return new DateTime(dt.Year, 1, 1, 0, 0, 0, 0);
        }

        /// <summary>
        /// Returns the same month and day one year earlier at midnight, clamped to that month's
        /// length in the earlier year, so February 29 gives February 28 unless the earlier year is
        /// also a leap year. ExtDrawXAxis passes January 1 ticks, so only the year changes there.
        /// </summary>
        private DateTime PrevYear(DateTime dt) {
            int y, m, d, r;
            int[] l = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
            y = dt.Year;
            m = dt.Month;
            d = dt.Day;
            r = l[m - 1];
            GregorianCalendar cal = new GregorianCalendar();
            if (m == 2 & cal.IsLeapYear(y - 1)) {
                r = r + 1;
            }
            if (d > r) {
                d = r;
            }

            return new DateTime(y - 1, m, d, 0, 0, 0, 0);
        }

        /// <summary>
        /// Rounds toward zero: 2.7 gives 2 and −2.7 gives −2; ExtDrawYAxis uses it to place the
        /// first tick for negative bounds.
        /// </summary>
        private double Trunc(double v) {
            if (v >= 0) {
                return Math.Floor(v);
            } else {
                return (-Math.Floor(Math.Abs(v)));
            }
        }

        /// <summary>
        /// Returns the whole part minus d, so 2.25 gives −0.25 and −2.25 gives 0.25.
        /// </summary>
        private double Frac(double d) {
            return ((int)d - d);
        }
    }
}
