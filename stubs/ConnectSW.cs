// Stand-in for MD_SW_ConnectSW, the SolidWorks connection library, which no package registry serves.
// It connects to nothing: iSwApp stays null, so the SolidWorks jobs stop at their "no SolidWorks" branch.
using SolidWorks.Interop.sldworks;

namespace MD_SW_ConnectSW
{
    public static class ConnectSW
    {
        public static SldWorks iSwApp;
    }
}
