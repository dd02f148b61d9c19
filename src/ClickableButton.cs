using System.Drawing;
using System.Drawing.Drawing2D;

namespace ShowMouse.DataTypes
{
    /// <summary>
    /// ClickableButton class
    /// </summary>
    public class ClickableButton
    {
       /// <summary>
       /// Contains lines graphics properties
       /// </summary>
        public SMLine smlLineData;
       /// <summary>
       /// Contains shape graphics properties
       /// </summary>
        public SMShape smsDrawingShape;
       /// <summary>
       /// Contains boolean value which describes, wether button is pressed
       /// </summary>
        public bool bActive;
       /// <summary>
       /// Contains button name
       /// </summary>
        public string sButtonName;
        

        /// <summary>
        /// Line and shape stay null here and must be set before the button is drawn.
        /// </summary>
        public ClickableButton()
        {
            bActive = true;
            smlLineData = null;
            smsDrawingShape = null;
        }

        public ClickableButton(SMLine sml, SMShape sms, bool bActive, string sButtonName)
        {
            this.bActive = bActive;
            smlLineData = sml;
            smsDrawingShape = sms;
            this.sButtonName = sButtonName;
        }
    }

     /// <summary>
    /// Structure for two clickable buttons
    /// </summary>
    public class Buttons
    {
        /// <summary>
        /// Contains left button
        /// </summary>
        public ClickableButton LeftButton;
        /// <summary>
        /// Contains right button
        /// </summary>
        public ClickableButton RightButton;

        /// <summary>
        /// Both buttons use a 40 pixel square at 25 ms per step; only the line colour, width and
        /// dash style differ.
        /// </summary>
        public Buttons()
        {
            LeftButton = new ClickableButton();
            LeftButton.smlLineData = new SMLine();
            LeftButton.smlLineData.clColor = Color.Red;
            // This 11 pixel width is wider than the smallest 10 pixel frame, so that frame is
            // mostly filled by the pen.
            LeftButton.smlLineData.fWidth = 11.0f;
            LeftButton.smlLineData.dsStyle = DashStyle.Solid;
            LeftButton.smsDrawingShape = new SMSquare(25, 40);
            LeftButton.sButtonName = "LeftButton";

            RightButton = new ClickableButton();
            RightButton.smlLineData = new SMLine();
            RightButton.smlLineData.clColor = Color.Green;
            RightButton.smlLineData.fWidth = 3.0f;
            RightButton.smlLineData.dsStyle = DashStyle.DashDotDot;
            RightButton.smsDrawingShape = new SMSquare(25, 40);
            RightButton.sButtonName = "RightButton";
        }

        public ClickableButton GetLeftButton()
        {
            return LeftButton;
        }

        public ClickableButton GetRightButton()
        {
            return RightButton;
        }
    }
}
