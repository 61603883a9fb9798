// Stand-in for the Eremex icon set (assembly Eremex.Avalonia.Icons, not served here): every icon that the
// Calculator names, each a blank 16x16 placeholder image.
using Avalonia;
using Avalonia.Media;

namespace Eremex.AvaloniaUI.Icons
{
    internal static class Placeholder
    {
        /// <summary>
        /// Each access builds a new blank 16x16 rectangle, so every icon looks alike here, unlike
        /// the Eremex set, whose icons are drawn images.
        /// </summary>
        public static IImage Blank => new DrawingImage(new GeometryDrawing { Geometry = new RectangleGeometry(new Rect(0, 0, 16, 16)) });
    }

    public static class Basic
    {
        public static IImage Folder_Open => Placeholder.Blank;
        public static IImage Save => Placeholder.Blank;
        public static IImage Save_All => Placeholder.Blank;
        public static IImage Docs_Export => Placeholder.Blank;
        public static IImage Doc_PDF => Placeholder.Blank;
        public static IImage Doc_Excel => Placeholder.Blank;
        public static IImage Info => Placeholder.Blank;
        public static IImage Copy => Placeholder.Blank;
        public static IImage Paste => Placeholder.Blank;
        public static IImage Add => Placeholder.Blank;
        public static IImage Reduce => Placeholder.Blank;
    }

    public static class Models
    {
        public static IImage Aktivnye_komponenty___operacionnyj_usilitel => Placeholder.Blank;
    }

    public static class CAM
    {
        public static IImage Reverse => Placeholder.Blank;
    }

    public static class Office
    {
        public static IImage Line_Numbering => Placeholder.Blank;
    }
}

namespace Eremex.AvaloniaUI.Icons.Other
{
    public static class _12
    {
        public static IImage Search => Placeholder.Blank;
        public static IImage Close => Placeholder.Blank;
        public static IImage Add => Placeholder.Blank;
        public static IImage Minimize_Window => Placeholder.Blank;
        public static IImage Edit => Placeholder.Blank;
        public static IImage Arrow_Up => Placeholder.Blank;
        public static IImage Arrow_Down => Placeholder.Blank;
    }
}
