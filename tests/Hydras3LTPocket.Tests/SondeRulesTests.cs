/*
 * Tests TSelvenorSonde's formatting rules without a sonde: date patterns built from the global
 * options, conversion between text and the value's byte buffer for each data format, and the
 * choice among handles of the same quantity by preferred unit. Each test first sets the thread
 * culture, because number and date formatting follow it.
 */
using System;
using System.Globalization;
using System.Threading;
using Hydras3LTPocket;
using Xunit;

public class SondeRulesTests
{
    static TSelvenorSonde Sonde(string culture)
    {
        Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
        return new TSelvenorSonde();
    }

    // System order/separator come from de-DE ("dd.MM.yyyy", "."); an unknown order falls back
    // to yyyy/MM/dd and an unknown separator to "/".
    [Theory]
    [InlineData(0, 0, 4, "dd.MM.yyyy", "05.12.2023")]
    [InlineData(0, 2, 2, "dd/MM/yyyy", "05/12/2023")]
    [InlineData(1, 2, 4, "yyyy/MM/dd", "2023/12/05")]
    [InlineData(2, 3, 4, "dd.MM.yyyy", "05.12.2023")]
    [InlineData(3, 1, 2, "MMddyy", "120523")]
    [InlineData(2, 7, 2, "dd/MM/yy", "05/12/23")]
    [InlineData(9, 3, 2, "yyyy.MM.dd", "2023.12.05")]
    public void DateFormatFollowsOrderSeparatorAndYearDigits(int order, int sep, int digits, string format, string text)
    {
        // The rows show that order 0 keeps the system pattern with its four-digit year even when
        // digits is 2; separator 1 adds none, 2 adds "/" and 3 adds ".".
        TSelvenorSonde sonde = Sonde("de-DE");
        sonde.globalOptions.HL_date_order = order;
        sonde.globalOptions.HL_date_separator = sep;
        sonde.globalOptions.HL_year_digits = digits;
        Assert.Equal(format, sonde.GetSelvenorDateFormat());
        Assert.Equal(text, sonde.FormatSelvenorDateString(new DateTime(2023, 12, 5, 14, 5, 9)));
    }

    /// <summary>
    /// Bytes are little-endian: 70000 is 0x011170, giving 70,11,01,00; -5 as one signed byte is
    /// 0xFB; "F" stores 3.142 and shows one decimal; "$" marks hex input; "5.2F" accepts a comma as
    /// the decimal separator.
    /// </summary>
    [Theory]
    [InlineData("C", "A", new byte[] { 65 }, "A")]
    [InlineData("U", "200", new byte[] { 200 }, "200")]
    [InlineData("LU", "70000", new byte[] { 0x70, 0x11, 0x01, 0 }, "70000")]
    [InlineData("I", "-5", new byte[] { 0xFB }, "-5")]
    [InlineData("LI", "-2", new byte[] { 0xFE, 0xFF, 0xFF, 0xFF }, "-2")]
    [InlineData("{0:X}", "$1F", new byte[] { 0x1F }, "1F")]
    [InlineData("S", "AB12", new byte[] { 65, 66, 49, 50, 0 }, "AB12")]
    [InlineData("5.2F", "1,5", new byte[] { 0, 0, 0xC0, 0x3F }, "1.50")]
    [InlineData("F", "3.14159", new byte[] { 0x87, 0x16, 0x49, 0x40 }, "3.1")]
    [InlineData("LF", "2.5", new byte[] { 0, 0, 0, 0, 0, 0, 4, 0x40 }, "2.5")]
    [InlineData("T", "9", new byte[] { 0 }, "")]
    public void SondeValueBytesAndTextPerDataFormat(string format, string input, byte[] bytes, string shown)
    {
        Sonde("en-US");
        TSondeValue v = new TSondeValue();
        // A marker at the last byte shows that StrToSondeVal clears the buffer up to that index
        // before writing.
        v.ByteArray[15] = 7;
        v.StrToSondeVal(input, format);
        Assert.Equal(bytes, new ArraySegment<byte>(v.ByteArray, 0, bytes.Length));
        Assert.Equal(0, v.ByteArray[15]);
        Assert.Equal(shown, v.SondeValToStr(format));
    }

    [Fact]
    public void FloatFollowsCultureSeparatorAndRoundsToThreeDecimals()
    {
        Sonde("de-DE");
        TSondeValue v = new TSondeValue();
        // The value is stored rounded to three decimals, so 3.14159 becomes 3.142; under de-DE it
        // displays with a comma.
        v.StrToSondeVal("3.14159", "6.4F");
        Assert.Equal(3.142f, v.AsSingle);
        Assert.Equal("3,1420", v.SondeValToStr("6.4F"));
        // Text that does not parse throws FormatException for an integer format.
        Assert.Throws<FormatException>(() => v.StrToSondeVal("abc", "U"));
    }

    // Temperature 1..3 and battery 21/22 (1) vs 51/52 (2) follow their preference (0 = all);
    // depth handles 18..20 and 25..33 cycle units 1,2,3; other handles always pass.
    [Theory]
    [InlineData(0, 0, 0, new ushort[] { 1, 2, 3, 18, 19, 21, 51, 26, 5 }, new ushort[0])]
    [InlineData(2, 1, 2, new ushort[] { 2, 51, 52, 18, 25, 31, 5, 45 }, new ushort[] { 1, 3, 21, 22, 19, 20, 26, 33 })]
    [InlineData(3, 3, 1, new ushort[] { 3, 21, 20, 27, 33 }, new ushort[] { 1, 2, 51, 18, 28 })]
    public void PreferredUnitChoosesAmongSameQuantityHandles(int temp, int depth, int battery, ushort[] shown, ushort[] hidden)
    {
        // Depth unit for handles 25..33 is (h-25)%3+1. For example, 27 gives 3 and is shown under
        // preference 3, while 28 gives 1 and is hidden.
        TSelvenorSonde sonde = Sonde("en-US");
        sonde.globalOptions.preferred_temp_unit = temp;
        sonde.globalOptions.preferred_depth_unit = depth;
        sonde.globalOptions.preferred_battery_unit = battery;
        foreach (ushort h in shown)
            Assert.True(sonde.IsPreferredUnit(h), "handle " + h);
        foreach (ushort h in hidden)
            Assert.False(sonde.IsPreferredUnit(h), "handle " + h);
    }
}
