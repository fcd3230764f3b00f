// Stand-in for the .NET Compact Framework's Microsoft.WindowsCE.Forms assembly, which exists
// only on Windows CE devices. InputPanel is the handheld's soft keyboard; a desktop has a real
// keyboard, so showing or hiding the panel only records the wish.
namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel
    {
        public InputPanel()
        {
        }

        public bool Enabled { get; set; }
    }
}
