using System.Drawing;

namespace TeldaNex.Utilities
{
    public class ImageUtils
    {
        /// <summary>
        /// Draws the update mark over the bottom right corner of the image.
        /// </summary>
        public static void AddUpdateImage(ref Image image, Image updateMark)
        {
            Bitmap result = new Bitmap(image);
            using (Graphics graphics = Graphics.FromImage(result))
            {
                int width = System.Math.Min(updateMark.Width, result.Width / 2);
                int height = System.Math.Min(updateMark.Height, result.Height / 2);
                graphics.DrawImage(updateMark, result.Width - width, result.Height - height, width, height);
            }
            image = result;
        }
    }
}
