/*
 * Stand-in for Microsoft.Office.Core (the Office host program is not rebuilt): the one value
 * 001_Elp/src/Norrotia/Config/DirectPrint/PPTPrint.cs passes.
 */
namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoFalse = 0,
    }
}
