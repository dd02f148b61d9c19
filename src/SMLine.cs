using System.Drawing;
using System.Drawing.Drawing2D;

namespace ShowMouse.DataTypes
{
    /// <summary>
    /// Contains lines graphical properties
    /// </summary>
    public class SMLine
    {
        /// <summary>
        /// Contains width of the line
        /// </summary>
        public float fWidth;
        /// <summary>
        /// Contains color of the line
        /// </summary>
        public Color clColor;
        /// <summary>
        /// Contains line style
        /// </summary>
        public DashStyle dsStyle;

        /// <summary>
        /// Defaults give a thin solid black line until a button sets its own values.
        /// </summary>
        public SMLine() 
        {
            fWidth = 1.0f;
            clColor = Color.Black;
            dsStyle = DashStyle.Solid;
        }
    }
}
