/*
 * Holds the string pieces that ViewProfile joins into registry names: a field name plus X, Y,
 * Width or Height, stored under Software\ in the current user's hive.
 */
namespace Galnevio.WinFormsHelper.Classes
{
    public class Names
    {
        public static string Bounds = "Bounds";
        public static string Column = "Column";
        public static string Splitter = "Splitter";
        public static string ToolStrip = "ToolStrip";
        public static string Order = "Order";
        public static string WindowState = "WindowState";

        public static string X = "X";
        public static string Y = "Y";
        public static string Width = "Width";
        public static string Height = "Height";


        public static string Software = @"Software\";
    }
}
