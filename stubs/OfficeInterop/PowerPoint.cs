/*
 * Stand-in for Microsoft.Office.Interop.PowerPoint (the Office host program is not rebuilt): the
 * types and members 001_Elp/src/Norrotia/Config/DirectPrint/PPTPrint.cs calls, without
 * implementation. Creating the application fails as it does where the host cannot be started, so
 * PPTPrint takes its "host missing" or COM failure path.
 */
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpWindowState
    {
        ppWindowMinimized = 2,
    }

    public enum PpAlertLevel
    {
        ppAlertsAll = 2,
    }

    public class Application
    {
        public Application()
        {
            throw new COMException("PowerPoint is not available.");
        }

        public PpWindowState WindowState { get; set; }
        public PpAlertLevel DisplayAlerts { get; set; }
        public Presentations Presentations { get; }

        public void Quit()
        {
        }
    }

    public interface Presentations
    {
        Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow);
    }

    public interface Presentation
    {
        PrintOptions PrintOptions { get; }
        Slides Slides { get; }
        PageSetup PageSetup { get; }
        void PrintOut(int From, int To, string PrintToFile, int Copies);
        void Close();
    }

    public interface PrintOptions
    {
        string ActivePrinter { get; set; }
    }

    public interface Slides
    {
        int Count { get; }
    }

    public interface PageSetup
    {
        float SlideWidth { get; }
        float SlideHeight { get; }
    }
}
