/*
 * Holds one sonde parameter's setup record, and reads or writes its variable and calibration
 * records over the parent sonde's Modbus RTU link. Every request names the parameter by
 * Setup.Handle, sent low byte then high byte, followed by a record number or by data. Function 73
 * serves variable records, 75 serves calibration records and 76 stores calibration values. The
 * count methods ask for record 0; the GetAll methods fetch records 1 up to VariableCount or
 * CalibValCount and set the matching Loaded flag. SondeParent must be set before any request,
 * because the constructor does not set it.
 */
using System;
using System.Collections;

namespace Hydras3LTPocket
{
    public class TParameterSetup
    {
        public TParameterSetupRec Setup;
        /// <summary>
        /// Filled by GetAllVariableSetups in record order. Records that fail to load are left out,
        /// so the list can be shorter than VariableCount.
        /// </summary>
        public ArrayList Variables = new ArrayList();
        public bool VariablesLoaded;
        public int VariableCount;
        public ArrayList CalibVals = new ArrayList();
        public bool CalibValsLoaded;
        public int CalibValCount;
        public bool IsMonitored;

        public TSelvenorSonde SondeParent;

        public bool StabilityCheck;
        public float StabilityDelta;
        public bool StabilityInPercent;
        public int StabilitySamples;

        /// <summary>
        /// Latest reading for this parameter; the calibration form shows it formatted with
        /// Setup.DisplayMax.
        /// </summary>
        public TSondeValue CurrValue = new TSondeValue();

        public float[] SampleArray = new float[11];
        public byte[] SampleAttrArray = new byte[11];

        public TParameterSetup()
        {
            Setup = new TParameterSetupRec();
            VariablesLoaded = false;
            CalibValsLoaded = false;
            IsMonitored = false;
        }

        public int GetVariablesInstalled()
        {
            string ResponseString = "";
            byte pageL, pageH;
            int result = -1;
            // The 16-bit handle is split into two bytes. For example, handle 291 (0x0123) gives
            // pageH 1 and pageL 0x23, sent as 0x23, 0x01, then 0.
            ushort page = Setup.Handle;
            pageH = System.Convert.ToByte(page / 256);
            pageL = System.Convert.ToByte(page & 0xff);
            ResponseString = SondeParent.ModBusKom.RTUWriteRead(73, System.Convert.ToChar(pageL).ToString() + System.Convert.ToChar(pageH).ToString() + System.Convert.ToChar(0).ToString());
            // Only a 9-character reply counts, and its byte at index 6 is the count; any other
            // length returns -1.
            if (ResponseString.Length == 9)
                result = (byte)ResponseString[6];
            return result;
        }

        public TParameterVariableSetupRec GetVariablesSetup(int VariableNr)
        {
            TParameterVariableSetupRec result = null;
            string ResponseString = "";
            byte pageL, pageH;
            ushort page = Setup.Handle;
            pageH = System.Convert.ToByte(page / 256);
            pageL = System.Convert.ToByte(page & 0xff);
            ResponseString = SondeParent.ModBusKom.RTUWriteRead(73, System.Convert.ToChar(pageL).ToString() + System.Convert.ToChar(pageH).ToString() + System.Convert.ToChar(VariableNr).ToString());
            // Only a full 256-character reply is parsed; any other length returns null.
            if (ResponseString.Length == 256)
            {
                result = new TParameterVariableSetupRec(this);
                result.ReadFromString(ResponseString);
            }
            return result;
        }

        public void GetAllVariableSetups() 
        {
            Variables.Clear();
            // The flag is set before the range check, so a count outside 1 to 49 still marks the
            // list as loaded while leaving it empty.
            VariablesLoaded = true;
            if ((VariableCount > 0) && (VariableCount < 50))
            {
                // Records are numbered from 1, because number 0 is the count request used by
                // GetVariablesInstalled.
                for (int i = 1;  i <= VariableCount; i++)
                {
                    TParameterVariableSetupRec vs = GetVariablesSetup(i);
                    if( vs != null ) Variables.Add(vs);
                }
            }
        }

        public int GetCalibValsInstalled()
        {
            int result = -1;
            string ResponseString = "";
            byte pageL, pageH;
            ushort page = Setup.Handle;
            pageH = System.Convert.ToByte(page / 256);
            pageL = System.Convert.ToByte(page & 0xff);
            ResponseString = SondeParent.ModBusKom.RTUWriteRead(75, System.Convert.ToChar(pageL).ToString() + System.Convert.ToChar(pageH).ToString() + System.Convert.ToChar(0).ToString());
            // Same 9-character reply as GetVariablesInstalled, but for function 75.
            if (ResponseString.Length == 9)
                result = System.Convert.ToByte(ResponseString[6]);
            return result;
        }

        private TParameterCalibrationValueRec GetCalibValsSetup(int CalibValNr)
        {
            TParameterCalibrationValueRec result = null;
            string ResponseString = "";
            byte pageL, pageH;
            ushort page = Setup.Handle;
            pageH = System.Convert.ToByte(page / 256);
            pageL = System.Convert.ToByte(page & 0xff);
            ResponseString = SondeParent.ModBusKom.RTUWriteRead(75, System.Convert.ToChar(pageL).ToString() + System.Convert.ToChar(pageH).ToString() + System.Convert.ToChar(CalibValNr).ToString());
            if (ResponseString.Length == 256)
            {
                result = new TParameterCalibrationValueRec(this);
                result.ReadFromString(ResponseString);
            }
            return result;
        }

        public void GetAllCalibValSetups()
        {
            TParameterVariableSetupRec vs = null;
            CalibVals.Clear();
            CalibValsLoaded = true;
            // At most 7 calibration records are fetched. A larger count loads nothing, and a count
            // of zero or below runs no iterations.
            if (CalibValCount <= 7)
            {
                for (int i = 1; i <= CalibValCount; i++)
                {
                    vs = GetCalibValsSetup(i);
                    if (vs != null) CalibVals.Add(vs);
                }
            }
            CalibValsLoaded = true;
        }

        public bool StoreCalibrationValues()
        {
            string DataString = "", ResponseString = "";
            byte pageL, pageH;
            ushort page = Setup.Handle;
            pageH = System.Convert.ToByte(page / 256);
            pageL = System.Convert.ToByte(page & 0xff);
            // Each value adds 34 characters: the name padded to 9, the units to 9 and the value
            // text to 16, all with NUL. For example, three values give 2 + 3 × 34 = 104
            // characters.
            DataString = System.Convert.ToChar(pageL).ToString() + System.Convert.ToChar(pageH).ToString();
            // Values are sent in CalibVals order, which is the record order they were fetched in.
            foreach( TParameterCalibrationValueRec calibVal in CalibVals)
            {
                DataString += calibVal.AbbrevName.PadRight(9, '\0') + calibVal.Units.PadRight(9, '\0') + calibVal.CurrentValue.AsString.PadRight(16, '\0');
            }
            ResponseString = SondeParent.ModBusKom.RTUWriteRead(76, DataString);
            // Success is judged only by the reply being exactly 7 characters long.
            return (ResponseString.Length == 0x07);
        }
    }
}
