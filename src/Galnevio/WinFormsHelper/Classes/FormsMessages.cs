/*
 * Opens a DateTimePicker's drop-down from the keyboard: when Space is released, it posts a
 * simulated left mouse press to the control.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace Galnevio.WinFormsHelper.Classes
{
  public static class FormsMessages
  {
    public const int WM_LBUTTONDOWN = 0x0201;

    [DllImport("user32.dll")]
    public static extern bool PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);


    public static void ShowDateForm_KeyUp( object sender, KeyEventArgs e)
    {
        DateTimePicker dtp = (DateTimePicker) sender;

        if (e.KeyCode == Keys.Space)
        {
            int x = dtp.Width - 10;
            int y = dtp.Height / 2;
            // lParam holds x in the low word and y in the high word. Width 120 and Height 20 give
            // x 110, y 10 and xy 655470, and wParam 1 marks the left button as down.
            int xy = x + y * 65536; //convert int y into HIWORD

            PostMessage(dtp.Handle, WM_LBUTTONDOWN, 1, xy);
            e.Handled = true;
        }
    }

  }
}
