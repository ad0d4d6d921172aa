using System;
using System.Drawing;
using Gallavia.Exceptions;
using Gallavia.Speechmap;

namespace Gallavia.FittingSimulator
{
    public partial class Speechmap : ISpeechmap
    {
        /// <summary>
        /// Draws the simulated screen for the mode and side and sends it through onScreenCapture.
        /// GDI+ is only there on Windows; elsewhere the failure arrives through onApplicationException.
        /// </summary>
        private void getScreen(IMode mode, ISide side)
        {
            try
            {
                Bitmap screen = new Bitmap(640, 480);
                using (Graphics graphics = Graphics.FromImage(screen))
                using (Font font = new Font(FontFamily.GenericSansSerif, 16))
                {
                    graphics.Clear(Color.White);
                    graphics.DrawString(String.Format("{0} - {1}", mode.title, side.title), font, Brushes.Black, 10, 10);
                }
                ScreenCapture(screen);
            }
            catch (Exception e)
            {
                ApplicationException(new Gallavia.Exceptions.ApplicationException(ErrorEnum.UnknownException, "Speechmap.getScreenCapture", "getScreenCapture", e.Message, e));
            }
        }
    }
}
