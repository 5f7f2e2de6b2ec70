using System.Drawing;

namespace IxreZa.Properties
{
    /// <summary>
    /// The button images of the main window. The art is missing, so each is a blank placeholder
    /// with a grey frame, so that buttons showing only their image can still be seen.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap info { get { return Blank(); } }
        internal static Bitmap Find { get { return Blank(); } }
        internal static Bitmap MTBtaxa1 { get { return Blank(); } }
        internal static Bitmap DatabaseTools { get { return Blank(); } }
        internal static Bitmap MTB { get { return Blank(); } }
        internal static Bitmap Color { get { return Blank(); } }
        internal static Bitmap Legend { get { return Blank(); } }
        internal static Bitmap TaxonListEditor { get { return Blank(); } }
        internal static Bitmap References { get { return Blank(); } }

        private static Bitmap Blank()
        {
            Bitmap Image = new Bitmap(16, 16);
            using (Graphics G = Graphics.FromImage(Image))
            {
                G.DrawRectangle(Pens.Gray, 0, 0, 15, 15);
            }
            return Image;
        }
    }
}
