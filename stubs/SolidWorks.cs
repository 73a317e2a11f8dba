// Stand-in for the SolidWorks interop assemblies (SolidWorks.Interop.sldworks and .swconst):
// SolidWorks is a CAD system and is not rebuilt here. Only the interfaces, members and enums the program calls;
// on a machine with SolidWorks its interop assemblies take this file's place.
namespace SolidWorks.Interop.sldworks
{
    public delegate int MouseNotifyHandler(int X, int Y, int WParam);

    public interface SldWorks
    {
        object ActiveDoc { get; }

        object GetMathUtility();
    }

    public interface ModelDoc2
    {
        object SelectionManager { get; }

        object ActiveView { get; }

        int GetType();

        string GetTitle();

        object InsertNote(string Text);
    }

    public interface SelectionMgr
    {
        int GetSelectedObjectCount();

        int GetSelectedObjectType3(int Index, int Mark);

        object GetSelectedObject6(int Index, int Mark);
    }

    public interface Note
    {
        string GetText();

        object GetAnnotation();
    }

    public interface Annotation
    {
        bool SetPosition(double X, double Y, double Z);

        object GetTextFormat(int Index);

        bool SetTextFormat(int Index, bool UseDoc, object TextFormat);
    }

    public interface TextFormat
    {
        int CharHeightInPts { get; set; }

        // metres
        double LineSpacing { get; set; }
    }

    public interface ModelView
    {
        object Transform { get; }

        object GetMouse();
    }

    public interface Mouse
    {
        event MouseNotifyHandler MouseMoveNotify;

        event MouseNotifyHandler MouseLBtnDownNotify;
    }

    public interface MathPoint
    {
        object ArrayData { get; }

        object MultiplyTransform(object Transform);
    }

    public interface IMathUtility
    {
        object CreatePoint(object ArrayDataIn);
    }

    public interface IMathTransform
    {
        object Inverse();
    }
}

namespace SolidWorks.Interop.swconst
{
    public enum swDocumentTypes_e
    {
        swDocDRAWING = 3
    }

    public enum swSelectType_e
    {
        swSelNOTES = 15
    }
}
