/*
 * Holds one 16-byte sonde value and reads or writes it as a byte, character, signed or unsigned 8-
 * and 32-bit integer, float, double or raw 16-character string. Each typed property pins ByteArray
 * and copies its leading bytes to or from a private field in native byte order. The private fields
 * are therefore only scratch copies, and ByteArray holds the real value. StrToSondeVal and
 * SondeValToStr convert between text and the buffer, choosing the view from letters in a type
 * string such as "LI" or "6.2F".
 */
namespace Hydras3LTPocket;

using System;
using System.Globalization;
using System.Windows.Forms;

public class TSondeValue
{
    /// <summary>
    /// Records decode straight into this array, so it must stay 16 bytes long; the typed views use
    /// only its first 1, 4 or 8 bytes.
    /// </summary>
    public byte[] ByteArray = new byte[16];
    private char Character_;
    private byte ShortUnsignedInt_;
    private uint LongUnsignedInt_;
    private sbyte ShortInt_;
    private int LongInt_;
    private float Single_;
    private double Double_;
    /// <summary>
    /// Clear resets this flag, but CopyTo and the conversions here leave it untouched.
    /// </summary>
    public byte flag;

    public TSondeValue()
    {
        // Constructor
    }

    // --------------------------------------------------------------------------------------
    public void Clear()
    {
        // Zeroes the buffer and the flag.
        for (int b = 0; b <= 15; b++)
        { ByteArray[b] = 0; }
        flag = 0;
    }

    // -------------------------------------------------------------------------
    public void CopyTo(TSondeValue dest) 
    {
        // Copies the 16 buffer bytes only, so dest keeps its own flag.
        for (int b = 0; b < 16; b++)
        { dest.ByteArray[b] = ByteArray[b]; }
    }

    // --------------------------------------------------------------------------------------
    public byte AsByte
    {
        get
        { return ByteArray[0]; }
        set
        { ByteArray[0] = value; }
    }
    public char AsCharacter
    {
        get
        { return Convert.ToChar(ByteArray[0]); }
        // Convert.ToByte throws OverflowException for any character code above 255.
        set
        { ByteArray[0] = Convert.ToByte(value); }
    }
    public byte AsShortUnsignedInt
    {
        get
        {
            unsafe
            {
                fixed (byte* v1 = &ByteArray[0])
                {
                    // The getter copies the pinned first byte into the backing field each time, so
                    // it always reflects the current buffer.
                    fixed (byte* v2 = &ShortUnsignedInt_)
                    { *v2 = *v1; }
                }
            }
            return ShortUnsignedInt_;
        }
        set
        {
            ShortUnsignedInt_ = value;
            unsafe
            {
                fixed (byte* v1 = &ByteArray[0])
                {
                    fixed (byte* v2 = &ShortUnsignedInt_)
                    { *v1 = *v2; }
                }
            }
        }
    }
    public uint AsLongUnsignedInt
    {
        get
        {
            unsafe
            {
                fixed (byte* v1 = &ByteArray[0])
                {
                    fixed (uint* v2 = &LongUnsignedInt_)
                    { *v2 = *(uint*)v1; }
                }
            }
            return LongUnsignedInt_;
        }
        set
        {
            LongUnsignedInt_ = value;
            unsafe
            {
                fixed (byte* v1 = &ByteArray[0])
                {
                    // Writing through an int pointer stores the same four bytes as the uint value.
                    fixed (uint* v2 = &LongUnsignedInt_)
                    { *(int*)v1 = (int)*v2; }
                }
            }
        }
    }
    public sbyte AsShortInt
    {
        get
        {
            unsafe
            {
                fixed (byte* v1 = &ByteArray[0])
                {
                    fixed (sbyte* v2 = &ShortInt_)
                    { *v2 = *(sbyte*)v1; }
                }
            }
            return ShortInt_;
        }
        set
        {
            ShortInt_ = value;
            unsafe
            {
                fixed (byte* v1 = &ByteArray[0])
                {
                    fixed (sbyte* v2 = &ShortInt_)
                    { *(sbyte*)v1 = *v2; }
                }
            }
        }
    }
    public int AsLongInt
    {
        get
        {
            unsafe
            {
                fixed (byte* v1 = &ByteArray[0])
                {
                    fixed (int* v2 = &LongInt_)
                    { *v2 = *(int*)v1; }
                }
            }
            return LongInt_;
        }
        set
        {
            LongInt_ = value;
            unsafe
            {
                fixed (byte* v1 = &ByteArray[0])
                {
                    fixed (int* v2 = &LongInt_)
                    { *(int*)v1 = *v2; }
                }
            }
        }
    }
    public float AsSingle
    {
        get
        {
            unsafe
            {
                fixed (byte* v1 = &ByteArray[0])
                {
                    fixed (float* v2 = &Single_)
                    { *v2 = *(float*)v1; }
                }
            }
            return Single_;
        }
        set
        {
            Single_ = value;
            unsafe
            {
                fixed (byte* v1 = &ByteArray[0])
                {
                    fixed (float* v2 = &Single_)
                    { *(float*)v1 = *v2; }
                }
            }
        }
    }
    public double AsDouble
    {
        get
        {
            unsafe
            {
                fixed (byte* v1 = &ByteArray[0])
                {
                    fixed (double* v2 = &Double_)
                    { *v2 = *(double*)v1; }
                }
            }
            return Double_;
        }
        set
        {
            Double_ = value;
            unsafe
            {
                fixed (byte* v1 = &ByteArray[0])
                {
                    fixed (double* v2 = &Double_)
                    { *(double*)v1 = *v2; }
                }
            }
        }
    }
    /// <summary>
    /// Returns all 16 bytes as characters, zeros included, so the length is always 16;
    /// StoreVariableSetup depends on that fixed length.
    /// </summary>
    public string AsString
    {
        get
        {
            string tmp = "";
            for (int i = 0; i < 16; i++)
            { tmp = tmp + Convert.ToChar(ByteArray[i]); }
            return tmp;
        }
    }

    // -------------------------------------------------------------------------
    public void StrToSondeVal(string valuestr, string typestr)
    {
        int i;
        int p;
        bool isdouble;
        bool islonginteger;

        // Clearing first means the bytes the chosen type does not write stay zero, for example
        // bytes 4..15 after a float.
        Clear();
        typestr = typestr.ToUpper();

        // Only the first H and the first L are removed. L selects the wide form, a double or a
        // 32-bit integer, in the branches below.
        p = typestr.IndexOf("H");
        isdouble = (p >= 0);
        if (isdouble)
        { typestr = typestr.Remove(p, 1); }

        p = typestr.IndexOf("L");
        islonginteger = (p >= 0);
        if (islonginteger)
        { typestr = typestr.Remove(p, 1); }

        // Branches are tried in the order C, F or E, I, U, X, S, and the first letter present
        // wins. A type with none of these letters leaves the buffer zeroed.
        if (typestr.IndexOf("C") >= 0)
        {
            // An empty valuestr throws here, because index 0 does not exist.
            AsCharacter = valuestr[0];
            return;
        }
        else if (typestr.IndexOf("F") >= 0 || typestr.IndexOf("E") >= 0)
        {
            // ConvertSeparator runs before parsing, which uses the current culture.
            valuestr = ToolClass.ConvertSeparator(valuestr);
            if (islonginteger) 
            { 
                Double_ = double.Parse(valuestr);
                AsDouble = Math.Round(Double_, 3);
            }
            else 
            {
                Single_ = float.Parse(valuestr); 
                // Values are rounded to three decimals before storing; for example, "12.34567"
                // with type "F" stores 12.346 as a float in bytes 0..3.
                AsSingle = (float)Math.Round(Single_, 3);
            }
            return;
        }
        else if (typestr.IndexOf("I") >= 0)
        {
            // Without L the value must fit in sbyte, -128..127, or Parse throws OverflowException.
            if (islonginteger)
            { AsLongInt = int.Parse(valuestr); }
            else
            { AsShortInt = sbyte.Parse(valuestr); }
            return;
        }
        else if (typestr.IndexOf("U") >= 0)
        {
            if (islonginteger)
            { AsLongUnsignedInt = uint.Parse(valuestr); }
            else
            { AsShortUnsignedInt = byte.Parse(valuestr); }
            return;
        }
        else if (typestr.IndexOf("X") >= 0)
        {
            // A leading '$' is optional, since it is added and then stripped; both "1F" and "$1F"
            // give 31.
            if (valuestr.IndexOf("$") < 0)
            { valuestr = "$" + valuestr.Trim(); }

            // Without L the hex value must fit in one byte, at most FF.
            if (islonginteger)
            { AsLongUnsignedInt = uint.Parse(valuestr.Trim().TrimStart('$'), NumberStyles.HexNumber); }
            else
            { AsShortUnsignedInt = byte.Parse(valuestr.Trim().TrimStart('$'), NumberStyles.HexNumber); }
            return;
        }
        else if (typestr.IndexOf("S") >= 0)
        {
            // Text goes into the buffer, up to 16 chars, with a zero terminator when shorter.
            // SondeValToStr's S branch reads it back.
            for (i = 0; i < valuestr.Length && i < 16; i++)
            { ByteArray[i] = (byte)valuestr[i]; }
            if (valuestr.Length < 16)
            { ByteArray[valuestr.Length] = 0; }
            return;
        }
    }

    // --------------------------------------------------------------------------------------
    public string SondeValToStr(string typestr)
    {
        int i;
        int p;
        bool isdouble;
        bool islonginteger;
        int pf;
        int pe;
        int len;
        string frmstr;
        string valuestr;

        typestr = typestr.ToUpper();

        // The flags are stripped the same way as in StrToSondeVal, so a type string used for
        // parsing formats the value back the same way.
        p = typestr.IndexOf("H");
        isdouble = (p >= 0);
        if (isdouble)
        { typestr = typestr.Remove(p, 1); }

        p = typestr.IndexOf("L");
        islonginteger = (p >= 0);
        if (islonginteger)
        { typestr = typestr.Remove(p, 1); }

        if (typestr.IndexOf("C") >= 0)
        {
            return AsCharacter.ToString();
        }
        else if (typestr.IndexOf("F") >= 0 || typestr.IndexOf("E") >= 0)
        {
            // For a type such as "6.2F", pf is 1 and pe is 3, so the digit between them gives len
            // 2 and the format "0.00". The value 3.14159 then prints as "3.14" with the current
            // culture's separator.
            pf = typestr.IndexOf('.');
            pe = typestr.IndexOf('F');
            if ((pf > 0) && (pe > pf))
            {
                // Parse number of digits after decimal point from format string 'xxx.xF'
                valuestr = typestr.Substring(pf + 1, pe - pf - 1);
                len = int.Parse(valuestr);
                // Ten zeros limit len to 0..10; a larger count makes Substring throw.
                valuestr = "0000000000";
                if (len == 0)
                { frmstr = "0"; }
                else
                {
                    // Return a formatted string with correct number of digits - fixes Sonde Mini issues with 
                    // the decimal point getting removed. Fri Oct 16 14:23:34 BST 2010
                    frmstr = "0." + valuestr.Substring(0, len);
                }
                if (islonginteger)
                { return AsDouble.ToString(frmstr); }
                else
                { return AsSingle.ToString(frmstr); }
            }
            else
            {
                // Without a '.' before an F, as in a plain "E" type, one decimal place is shown.
                if (islonginteger)
                { return AsDouble.ToString("0.0"); }
                else
                { return AsSingle.ToString("0.0"); }
            }
        }
        else if (typestr.IndexOf("I") >= 0)
        {
            if (islonginteger)
            { return AsLongInt.ToString(); }
            else
            { return AsShortInt.ToString(); }
        }
        else if (typestr.IndexOf("U") >= 0)
        {
            if (islonginteger)
            { return AsLongUnsignedInt.ToString(); }
            else
            { return AsShortUnsignedInt.ToString(); }
        }
        else if (typestr.IndexOf("X") >= 0)
        {
            // The stripped upper-case type string is itself the composite format string, so the
            // value appears only through a placeholder such as {0:X2} inside it.
            if (islonginteger)
            { return string.Format(typestr, AsLongUnsignedInt); }
            else
            { return string.Format(typestr, AsShortUnsignedInt); }

        }
        else if (typestr.IndexOf("S") >= 0)
        {
            valuestr = "";
            // Stops at the first zero byte or after 16 bytes, matching how the S branch of
            // StrToSondeVal stores text.
            for (i = 0; i <= 15; i++)
            {
                if (ByteArray[i] == 0)
                { break; }
                valuestr = valuestr + (char)ByteArray[i];
            }
            return valuestr;
        }
        else if (typestr.IndexOf("T") >= 0)
        {
            // A T type, like an unrecognised type, yields an empty string.
            return "";
        }
        else
        {
            return "";
        }
    }
}
