/*
 * Decides whether the monitored sonde readings have settled, keeping a sliding window of recent
 * samples per parameter on the shared sonde object. Each CheckStabilityCriteria call first rejects
 * the run if a stability-checked value carries an error state. It then appends the current value
 * of every monitored, stability-checked parameter to its SampleArray at position
 * StabilityCurrSamplesCount. CheckAllStabilities applies CheckStability to each such parameter,
 * comparing the spread of its last StabilitySamples values with an absolute or percent delta, plus
 * a depth target when profiling. On failure the oldest samples are dropped one at a time until the
 * rest pass, and the result is true only once a full window of StabilityMaxSampleCount samples is
 * stable.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Hydras3LTPocket
{
    /// <summary>
    /// Checks the stability criteria
    /// </summary>
    public class TStabilityChecker
    {

        /// <summary>
        /// When the caller sets this, CheckStability also requires the samples of DepthProfileParam
        /// to stay within the stability delta of NextDepth; the constructor clears it.
        /// </summary>
        public bool DepthProfile;
        public TParameterSetup DepthProfileParam;
        /// <summary>
        /// Target depth that the DepthProfileParam samples are compared with; it is only read while
        /// DepthProfile is true.
        /// </summary>
        public float NextDepth;

        /// <summary>
        /// Supplies the sonde whose parameters and sample counters are read and changed, the status
        /// bar text, and the UseStabilityCheck switch.
        /// </summary>
        private TOnlineMonitoringManager mgr;


        public TStabilityChecker(TOnlineMonitoringManager mgr_)
        {
            mgr = mgr_;
            // Clearing the maximum makes the first CheckStabilityCriteria call recompute it;
            // CalcStabilityMaxSampleCount only ever raises the value, so it must start from zero.
            mgr.sonde.StabilityMaxSampleCount = 0;
            DepthProfile = false;
        }

        /// <summary>
        /// Checks the stability criteria and returns true if all stability criteria are true.
        /// </summary>
        /// <returns></returns>
        public bool CheckStabilityCriteria()
        {
            bool result;
            TParameterSetup PSO=null;
            TSondeValue currval = new TSondeValue();
            int i;

            if (!mgr.UseStabilityCheck)
            {
                // With stability checking switched off, every reading counts as stable at once.
                return true;
            }

            if (!AllValuesAreValid())
            {
                // An error state discards the collected window, so counting restarts from one
                // sample on the next valid reading.
                mgr.sonde.StabilityCurrSamplesCount = 0;
                mgr.statusBar.Text = mgr.sonde.globalOptions.GetResString("NotAllValuesValid", "", "");
                return false;
            }

            if (mgr.sonde.StabilityMaxSampleCount == 0)
            {
                // Computed once and then cached on the sonde, since this class resets it only in
                // its constructor.
                CalcStabilityMaxSampleCount();
            }

            if (mgr.sonde.StabilityMaxSampleCount == 0)
            {
                // Still zero means no monitored parameter takes part in the check, or all of them
                // ask for zero samples, so there is nothing to wait for.
                return true;
            }

            // A run that already reached the maximum was reported stable, so the window starts
            // again, as the callers do after a stable result.
            if (mgr.sonde.StabilityCurrSamplesCount >= mgr.sonde.StabilityMaxSampleCount)
            {
                mgr.sonde.StabilityCurrSamplesCount = 0;
            }

            // shift samples
            mgr.sonde.StabilityCurrSamplesCount++;

            // fill sample matrix
            for (i = 0; i < mgr.sonde.Parameters.Count; i++)
            {
                PSO = mgr.sonde.Parameters[i] as TParameterSetup;

                // Parameters that are not both monitored and stability-checked keep their arrays
                // untouched and are skipped by every later step as well.
                if (PSO.IsMonitored && PSO.StabilityCheck)
                {
               				// use the current value from the selvenor
                    PSO.CurrValue.CopyTo(currval);
                    if(float.IsNaN(currval.AsSingle))
                    {
                        // NaN and infinite readings are stored as 0 so that max, min and range
                        // stay finite.
                        currval.AsSingle=0.0f;
                    }
                    else if(float.IsInfinity(currval.AsSingle))
                    {
                        currval.AsSingle=0.0f;
                    }
                    else
                    {
                        // Rounding to the decimal places of the DisplayMin format keeps noise
                        // below the displayed resolution from breaking stability; e.g. with two
                        // places, 7.1234 is stored as 7.12.
                        currval.AsSingle = (float)Math.Round(currval.AsSingle, ToolClass.GetDecimalPlaces(PSO.Setup.DisplayMin));
                    }
				        
                    // The arrays are used 1-based: the newest sample sits at index
                    // StabilityCurrSamplesCount, and index 0 is never touched here.
                    PSO.SampleArray[mgr.sonde.StabilityCurrSamplesCount] = currval.AsSingle;
                    PSO.SampleAttrArray[mgr.sonde.StabilityCurrSamplesCount] = currval.flag;
                }
            }

            // check conditions
            result = CheckAllStabilities();

            // Dropping the oldest sample and rechecking finds the longest recent tail that is
            // stable. For example, 10.0, 10.5, 10.6 with an absolute delta of 0.2 fail (range
            // 0.6); then 10.5, 10.6 pass (range 0.1), and the count becomes 2.
            while (!result && mgr.sonde.StabilityCurrSamplesCount > 1)
            {
                for (i = 0; i < mgr.sonde.Parameters.Count; i++)
                {
                    PSO = mgr.sonde.Parameters[i] as TParameterSetup;
                    if (PSO.IsMonitored && PSO.StabilityCheck)
                    {
                        for (int index = 1; index <= mgr.sonde.StabilityCurrSamplesCount - 1; index++)
                        {
                            // Shifts the window left by one, overwriting the oldest sample at
                            // index 1; the last slot keeps a stale copy that the following
                            // decrement puts outside the window.
                            PSO.SampleArray[index] = PSO.SampleArray[index + 1];
                            PSO.SampleAttrArray[index] = PSO.SampleAttrArray[index + 1];
                        }
                    }
                }
                mgr.sonde.StabilityCurrSamplesCount--;
                result = CheckAllStabilities();
            }

            // Shows progress after any trimming, e.g. the localized Check text followed by 2/5.
            mgr.statusBar.Text = mgr.sonde.globalOptions.GetResString("Check", "", "") +
                ": " + mgr.sonde.StabilityCurrSamplesCount.ToString() +
                "/" + mgr.sonde.StabilityMaxSampleCount.ToString();

            // A stable but shorter window still returns false; only a full window of
            // StabilityMaxSampleCount stable samples reports true, so the example above yields
            // false at 2/5.
            return result && (mgr.sonde.StabilityCurrSamplesCount == mgr.sonde.StabilityMaxSampleCount);
        }

        /// <summary>
        /// Checks all stability criteria
        /// </summary>
        /// <returns></returns>
        private bool CheckAllStabilities()
        {
            // Starts true, so with no monitored, stability-checked parameter the window counts as
            // stable.
            bool result=true;
            TParameterSetup PSO = null;
 
            for (int index = 0; index < mgr.sonde.Parameters.Count; index++)
            {
                PSO = mgr.sonde.Parameters[index] as TParameterSetup;

                // only check parameters that are monitored and activated for stability check
                if (PSO.IsMonitored && PSO.StabilityCheck)
                {
                        result = result && CheckStability(PSO);
                }
                if (!result)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Checks the stability of one parameter
        /// </summary>
        /// <param name="PSO"></param>
        /// <returns></returns>
        private bool CheckStability(TParameterSetup PSO)
        {
            bool result = true;
            
            // don't check when only one sample is present
            if( mgr.sonde.StabilityCurrSamplesCount == 1)
            {
                // A single sample has no spread; returning here also skips the depth comparison.
                return true;
            }

            // Seeds max and min with the newest sample, then scans the older ones.
            float max = PSO.SampleArray[mgr.sonde.StabilityCurrSamplesCount];
            float min = max;
            float depthTolerance=0.0f,maxdepth=0.0f,mindepth=0.0f;

            int end = mgr.sonde.StabilityCurrSamplesCount-1;
            // Each parameter looks only at its own last StabilitySamples values; e.g. with 5
            // samples collected and StabilitySamples 3, indices 3 to 5 are used. Start is clamped
            // to 1 while fewer samples exist.
            int start = mgr.sonde.StabilityCurrSamplesCount - PSO.StabilitySamples+1;
            if (start < 1)
            {
                start = 1;
            }


            for (int i = end; i >= start; i--)
            {
                // determine max
                if (PSO.SampleArray[i] > max)
                {
                    max = PSO.SampleArray[i];
                }
                // determine min
                if (PSO.SampleArray[i] < min)
                {
                    min = PSO.SampleArray[i];
                }

            }

            // calculate max minus min
            float range = max - min;

            // This is a reference comparison, so only the very TParameterSetup object assigned to
            // DepthProfileParam gets the depth test.
            if (DepthProfile && PSO == DepthProfileParam)
            { 
                if (PSO.StabilityInPercent)
                {
                    // The percent tolerance is relative to the window minimum; e.g. min 20.0 and
                    // delta 2.5 give 0.5.
                    depthTolerance=Math.Abs(min) * PSO.StabilityDelta / 100.0f;
                }
                else
                {
                    depthTolerance=PSO.StabilityDelta;
                }

                // Both extremes must lie within tolerance of the target; e.g. with target 10.0 and
                // tolerance 0.5, a window from 9.7 to 10.2 passes, while a maximum of 10.6 fails.
                if (Math.Abs(NextDepth - min) > depthTolerance || Math.Abs(NextDepth - max) > depthTolerance)
                {
                    result = false;
                }
            }

            if (PSO.StabilityInPercent)
            {
                // The range is compared with delta percent of the absolute minimum; e.g. min 8.0
                // and delta 5 allow a range up to 0.4. With min 0, any nonzero spread fails.
                if (range > Math.Abs(min) * (PSO.StabilityDelta / 100))
                {
                    result = false;
                }
            }
            else
            {
                if (range > PSO.StabilityDelta)
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Calculates the max. samples needed for stability check
        /// </summary>
        private void CalcStabilityMaxSampleCount()
        {
            TParameterSetup PSO = null;

            // Takes the largest StabilitySamples among the monitored, stability-checked
            // parameters, because the full window must satisfy the most demanding one.
            for (int i = 0; i < mgr.sonde.Parameters.Count; i++)
            {
                PSO = mgr.sonde.Parameters[i] as TParameterSetup;

                if (PSO.IsMonitored && PSO.StabilityCheck)
                {
                    if (PSO.StabilitySamples > mgr.sonde.StabilityMaxSampleCount)
                    {
                        mgr.sonde.StabilityMaxSampleCount = PSO.StabilitySamples;
                    }
                }
            }
        }

        /// <summary>
        /// Checks the attributes of the parameters (err,rs,not calibrated etc.)
        /// </summary>
        /// <returns></returns>
        private bool AllValuesAreValid()
        {
            bool result = true;
            byte state,flag;
            // Only the three flag bits under this mask are examined; the other bits do not affect
            // validity.
            byte mask = 0x70;
            TParameterSetup PSO = null;

            for (int index = 0; index < mgr.sonde.Parameters.Count; index++)
            {
                PSO = mgr.sonde.Parameters[index] as TParameterSetup;
                // Unlike the sampling steps, this test ignores IsMonitored, so any
                // stability-checked parameter in an error state blocks the check.
                if (PSO.StabilityCheck)
                {
                    flag = PSO.CurrValue.flag;
                    state = (byte)(flag & mask);
                    // States 0x10 to 0x60 are invalid; only 0x00 and 0x70 pass.
                    if (state == 0x10)
                    {
                        result = false;
                    }
                    if (state == 0x20)
                    {
                        result = false;
                    }
                    if (state == 0x30)
                    {
                        result = false;
                    }
                    if (state == 0x40)
                    {
                        result = false;
                    }
                    if (state == 0x50)
                    {
                        result = false;
                    }
                    if (state == 0x60)
                    {
                        result = false;
                    }
                    if (!result)
                    {
                        return result;
                    }
                }
            }
            return result;
        }



    }
}
