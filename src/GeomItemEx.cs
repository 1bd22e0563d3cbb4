using System.Runtime.InteropServices;

namespace ElreLia
{
    /// <summary>
    /// Kind of a line or arc item, as GetType of LineItemEx and ArcItemEx reports it.
    /// </summary>
    [ComVisible(true)]
    public enum GEOMITEM_TYPE_EX
    {
        GEOMITEM_EX_LINE,
        GEOMITEM_EX_ARC
    }

    /// <summary>
    /// Base of LineItemEx and ArcItemEx. Each keeps its own holder and GetType.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class GeomItemEx
    {
    }
}
