/*
 * Defines two format choices as a public enum: Long (0) and Short (1).
 */
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace DateTimePickerControl
{
 	public enum DateTimePickerFormat 
	{
		Long= 0,
		Short
	}
}
