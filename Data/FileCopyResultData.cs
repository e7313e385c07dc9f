/*
 * Pairs the outcome state of a file action with the file name finally used.
 */
using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.Data;
public class FileCopyResultData
{
    public FileActionState FileActionState { get; set; }
    public string FinalFileName { get; set; }
}
