using System;

namespace DateTimePickerControl
{
    /// <summary>
    /// Date and time picker for the handheld forms. The desktop framework's own picker does the
    /// work; this class gives it the control's own Format type.
    /// </summary>
    public class DateTimePicker : System.Windows.Forms.DateTimePicker
    {
        public new DateTimePickerFormat Format
        {
            get { return base.Format == System.Windows.Forms.DateTimePickerFormat.Long ? DateTimePickerFormat.Long : DateTimePickerFormat.Short; }
            set { base.Format = value == DateTimePickerFormat.Long ? System.Windows.Forms.DateTimePickerFormat.Long : System.Windows.Forms.DateTimePickerFormat.Short; }
        }
    }
}
