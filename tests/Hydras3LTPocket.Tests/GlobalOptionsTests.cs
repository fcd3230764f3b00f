/*
 * Tests the parts of TGlobalOptions and nearby classes that the rest of the program relies on.
 * These are refusing empty or malformed keys, looking up strings with arguments filled in, falling
 * back on translation, converting the sonde's 8-bit texts to and from Unicode, carrying saved
 * options through the registry to a new TSelvenorSonde, and the result an InputBox gives. One test
 * scans the src tree for every literal name passed to GetResString and looks each one up in the
 * Strings resource.
 */
using System.Collections;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Hydras3LTPocket;
using Microsoft.Win32;
using Xunit;

public class GlobalOptionsTests
{
    /// <summary>
    /// CallerFilePath is filled in at compile time with this source file's path, so the src tree is
    /// found from the test sources and not from the build output.
    /// </summary>
    static string ThisFile([CallerFilePath] string path = "") => path;

    [Theory]
    [InlineData(null)]
    [InlineData("")]
    [InlineData("   ")]
    [InlineData("H3LT-0001")]
    [InlineData(".c2lnbmF0dXJl")]
    [InlineData("H3LT-0001.not base64!")]
    [InlineData("H3LT-0001.c2lnbmF0dXJl")]
    public void KeyOkRefusesWrongAndEmptyKeys(string key)
    {
        Assert.False(KeyCode.Key_OK(key));
    }

    [Fact]
    public void GetResStringFillsArgumentsAndTranslateTextFallsBack()
    {
        TGlobalOptions options = new TSelvenorSonde().globalOptions;
        Assert.Equal("You need login level 2 for this.", options.GetResString("NeedLevel", "2", ""));
        Assert.Equal("Temp", options.TranslateText("TEMP"));
        Assert.Equal("Conductivity", options.TranslateText("Conductivity"));
    }

    [Fact]
    public void StringTableHoldsEveryNameTheCodeUses()
    {
        ResourceManager strings = new ResourceManager("Hydras3LTPocket.Strings", typeof(TGlobalOptions).Assembly);
        // The path goes from tests/Hydras3LTPocket.Tests up two levels to the root, then down into
        // src.
        string src = Path.Combine(Path.GetDirectoryName(ThisFile()), "..", "..", "src");
        int count = 0;
        foreach (string file in Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories))
        {
            // Only a string literal as the first argument is matched, so calls that pass a name in
            // a variable are not checked.
            foreach (Match m in Regex.Matches(File.ReadAllText(file), "GetResString\\(\\s*\"([^\"]*)\""))
            {
                Assert.True(strings.GetString(m.Groups[1].Value) != null, m.Groups[1].Value + " in " + file);
                count++;
            }
        }
        // Requiring more than 100 matches makes a wrong path or a regex that finds nothing fail,
        // instead of passing with nothing checked.
        Assert.True(count > 100);
    }

    [Theory]
    [InlineData("\u00f8C", "\u00b0C")]
    [InlineData("\u00e6S/cm", "\u00b5S/cm")]
    [InlineData("Site \u0081\u0094", "Site \u00fc\u00f6")]
    public void EightBitTextsRoundTrip(string sondeText, string shown)
    {
        TGlobalOptions options = new TGlobalOptions();
        // Both directions are checked, so a character that maps only one way makes the test fail.
        Assert.Equal(shown, options.EightBitToUnicode(sondeText));
        Assert.Equal(sondeText, options.UnicodeToEightBit(shown));
    }

    [Fact]
    public void SavedOptionsReachTheNextSonde()
    {
        bool existed = Registry.CurrentUser.OpenSubKey("Software\\Hydras3LTPocket") != null;
        TGlobalOptions old = new TGlobalOptions();
        TGlobalOptions options = new TGlobalOptions();
        options.COM_Nr = 7;
        options.HL_date_order = 1;
        options.HL_date_separator = 3;
        options.HL_year_digits = 2;
        options.log_file_format = 2;
        try
        {
            options.WriteOptionsToRegistry();
            TSelvenorSonde sonde = new TSelvenorSonde();
            Assert.Equal(7, sonde.globalOptions.COM_Nr);
            Assert.Equal(2, sonde.globalOptions.log_file_format);
            // The assert expects date order 1, separator 3 and two year digits to come out as
            // yy.MM.dd on the new sonde.
            Assert.Equal("yy.MM.dd", sonde.GetSelvenorDateFormat());
        }
        finally
        {
            // The finally block writes old back if the key existed before the test, and otherwise
            // deletes the key, so the user's registry is left as it was found.
            if (existed)
                old.WriteOptionsToRegistry();
            else
                Registry.CurrentUser.DeleteSubKeyTree("Software\\Hydras3LTPocket");
        }
    }

    // Callers treat "" as cancel (LogConfigurator's saveTemplate tests only for "").
    [Fact]
    public void InputBoxGivesChoiceOnOkAndEmptyOnCancel()
    {
        InputBox box = new InputBox("Template name:", "", new ArrayList { "A", "B" }, false);
        Assert.Equal("", box.Result);
        // okButton_Click is private, so it is invoked by reflection with a null sender and null
        // arguments. Before the call Result is empty, as on cancel. After it, Result holds A, the
        // first entry in the list, because nothing else was chosen.
        typeof(InputBox).GetMethod("okButton_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { null, null });
        Assert.Equal("A", box.Result);
        box.Dispose();
    }
}
