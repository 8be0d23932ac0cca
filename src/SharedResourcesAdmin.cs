/*
 * Each image is created once, when the class is first used, and every caller gets the same Bitmap
 * instance, so a caller must not dispose it or draw on it. A Bitmap made from a width and height
 * alone is 32-bit ARGB with every pixel transparent, so these images draw nothing. MainForm's
 * navigation buttons use three of them.
 */
using System.Drawing;

namespace TeltaTia
{
    /// <summary>
    /// The images the screens name. They are blank placeholders of the size their names give
    /// (16x16 unless the name says 32x32).
    /// </summary>
    internal static class SharedResourcesAdmin
    {
        public static Bitmap AsService16x16 { get; } = new Bitmap(16, 16);
        public static Bitmap DownloadArrow16x16 { get; } = new Bitmap(16, 16);
        /// <summary>
        /// The only 32x32 image. All the others, including those without a size in the name, are
        /// 16x16.
        /// </summary>
        public static Bitmap DownloadArrow32x32 { get; } = new Bitmap(32, 32);
        public static Bitmap ErrorRed { get; } = new Bitmap(16, 16);
        public static Bitmap License16x16 { get; } = new Bitmap(16, 16);
        public static Bitmap MsServices16x16 { get; } = new Bitmap(16, 16);
        public static Bitmap NotAllowedAction { get; } = new Bitmap(16, 16);
        public static Bitmap OpenFolderAction { get; } = new Bitmap(16, 16);
        public static Bitmap PauseActionGreen { get; } = new Bitmap(16, 16);
        public static Bitmap PauseServiceAction { get; } = new Bitmap(16, 16);
        public static Bitmap ProgressWait { get; } = new Bitmap(16, 16);
        public static Bitmap StartServiceAction { get; } = new Bitmap(16, 16);
        public static Bitmap StartServiceGreenAction { get; } = new Bitmap(16, 16);
        public static Bitmap StopServiceAction { get; } = new Bitmap(16, 16);
        public static Bitmap StopServiceRedAction { get; } = new Bitmap(16, 16);
        public static Bitmap SuccessGreen16x16 { get; } = new Bitmap(16, 16);
        public static Bitmap TextBlock { get; } = new Bitmap(16, 16);
        public static Bitmap WarningYellow16x16 { get; } = new Bitmap(16, 16);
    }
}
