namespace Com.TalmeRex.Launcher.WinX.Utility
{
    /// <summary>
    /// Page ids of the Personalize window's ribbon. A boxed id is the input of
    /// CreateNewWindowAsync("Personalize", ...) and selects the page to open, so the numbers are
    /// the ones callers also pass as plain ints: 8 opens Apps, 9 Windows, 12 Pages, 14 Colors,
    /// 17 Notifications, 18 Search and 19 File Explorer.
    /// </summary>
    public static class RibbonButtonIds
    {
        public const int Global = 1;
        public const int Personalization = 2;
        public const int Background = 3;
        public const int Desktop = 4;
        public const int Start_Panel = 5;
        public const int TaskBar = 6;
        public const int FoldableDevice = 7;
        public const int Apps = 8;
        public const int Windows = 9;
        public const int Gestures = 10;
        public const int Keyboard = 11;
        public const int Pages = 12;
        public const int Launcher = 13;
        public const int Colors = 14;
        public const int Premium = 15;
        public const int Ultimate = 16;
        public const int Notifications = 17;
        public const int Search = 18;
        public const int File_Explorer = 19;
    }
}
