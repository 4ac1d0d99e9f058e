using System.Runtime.InteropServices;

namespace MappingTools.Helper
{
    /// <summary>
    /// The ref bool is marshaled as a four-byte Win32 BOOL by default, so attrSize must be four. A
    /// failure comes back as a nonzero HRESULT rather than as an exception.
    /// </summary>
    public static class WindowsFunctions
    {
        /// <summary>
        /// Ändert die Titelfarbe der GUI - ohne ware die Titelspalte immer weiß auch bei eingestelltem Dunklem Design.
        /// </summary>
        /// <param name="hwnd">HWND</param>
        /// <param name="attr">DWMWINDOWATTRIBUTE</param>
        /// <param name="attrValue">Dunkles Design</param>
        /// <param name="attrSize">Größe des Pointers</param>
        /// <returns>HRESULT (0 bei Erfolg)</returns>
        [DllImport("dwmapi.dll", EntryPoint = "DwmSetWindowAttribute")]
        public static extern int DwmSetWindowAttribute(nint hwnd, int attr, ref bool attrValue, int attrSize);
    }
}
