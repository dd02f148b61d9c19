using System;
using System.Windows.Forms;
using ShowMouse.DataTypes;

namespace ShowMouse
{
    /// <summary>
    /// Starts ShowMouse
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Opens the main window; a left or right button going down in it draws that button's
        /// shape round the pointer
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Buttons bsButtons = new Buttons();
            Form frmMain = new Form();
            frmMain.Text = "ShowMouse";
            frmMain.MouseDown += (oSender, meArgs) =>
            {
                ClickableButton cbButton = meArgs.Button == MouseButtons.Left ? bsButtons.GetLeftButton()
                    : meArgs.Button == MouseButtons.Right ? bsButtons.GetRightButton() : null;
                if (cbButton != null)
                {
                    cbButton.smsDrawingShape.Draw(cbButton.smlLineData, frmMain.PointToScreen(meArgs.Location), IntPtr.Zero);
                }
            };
            Application.Run(frmMain);
        }
    }
}
