// Stands in for the Windows.Win32 declarations Microsoft.Windows.CsWin32 generates from NativeMethods.txt (not served here; used off Windows only).
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using Windows.Win32.Foundation;
using Windows.Win32.Media.Audio;
using Windows.Win32.UI.Shell;
using Windows.Win32.UI.WindowsAndMessaging;

namespace Windows.Win32
{
    internal static unsafe class PInvoke
    {
        [DllImport("user32.dll", ExactSpelling = true)]
        internal static extern bool SetForegroundWindow(HWND hWnd);

        [DllImport("user32.dll", ExactSpelling = true)]
        internal static extern bool AllowSetForegroundWindow(uint dwProcessId);

        [DllImport("user32.dll", ExactSpelling = true)]
        internal static extern uint GetDpiForWindow(HWND hwnd);

        [DllImport("user32.dll", ExactSpelling = true)]
        internal static extern int GetSystemMetrics(SYSTEM_METRICS_INDEX nIndex);

        [DllImport("user32.dll", ExactSpelling = true)]
        internal static extern bool DestroyIcon(HICON hIcon);

        // The handle is owned by the returned SafeHandle, which closes it with CloseHandle, as CsWin32's does.
        internal static SafeFileHandle LoadImage(SafeHandle? hInst, string name, GDI_IMAGE_TYPE type, int cx, int cy, IMAGE_FLAGS fuLoad)
            => new(LoadImage(hInst?.DangerousGetHandle() ?? 0, name, type, cx, cy, fuLoad), ownsHandle: true);

        [DllImport("user32.dll", EntryPoint = "LoadImageW", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern nint LoadImage(nint hInst, string name, GDI_IMAGE_TYPE type, int cx, int cy, IMAGE_FLAGS fuLoad);

        [DllImport("comctl32.dll", ExactSpelling = true)]
        internal static extern bool SetWindowSubclass(HWND hWnd, SUBCLASSPROC pfnSubclass, nuint uIdSubclass, nuint dwRefData);

        [DllImport("comctl32.dll", ExactSpelling = true)]
        internal static extern bool RemoveWindowSubclass(HWND hWnd, SUBCLASSPROC pfnSubclass, nuint uIdSubclass);

        [DllImport("comctl32.dll", ExactSpelling = true)]
        internal static extern LRESULT DefSubclassProc(HWND hWnd, uint uMsg, WPARAM wParam, LPARAM lParam);

        [DllImport("shell32.dll", ExactSpelling = true)]
        internal static extern void SHChangeNotify(SHCNE_ID wEventId, SHCNF_FLAGS uFlags, void* dwItem1, void* dwItem2);

        internal static bool PlaySound(string pszSound, SafeHandle? hmod, SND_FLAGS fdwSound)
            => PlaySound(pszSound, hmod?.DangerousGetHandle() ?? 0, fdwSound);

        [DllImport("winmm.dll", EntryPoint = "PlaySoundW", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern bool PlaySound(string pszSound, nint hmod, SND_FLAGS fdwSound);
    }
}

namespace Windows.Win32.Foundation
{
    internal readonly struct HWND(nint value)
    {
        internal readonly nint Value = value;
    }

    internal readonly struct WPARAM(nuint value)
    {
        internal readonly nuint Value = value;
    }

    internal readonly struct LPARAM(nint value)
    {
        internal readonly nint Value = value;
    }

    internal readonly struct LRESULT(nint value)
    {
        internal readonly nint Value = value;
    }
}

namespace Windows.Win32.Media.Audio
{
    /// <summary>
    /// Only three sound flags are declared here, where the generated enum carries every SND_ flag
    /// Windows defines.
    /// </summary>
    [Flags]
    internal enum SND_FLAGS : uint
    {
        SND_ASYNC = 0x1,
        SND_NODEFAULT = 0x2,
        SND_ALIAS = 0x10000,
    }
}

namespace Windows.Win32.UI.WindowsAndMessaging
{
    internal readonly struct HICON(nint value)
    {
        internal readonly nint Value = value;
        internal static HICON Null => default;
    }

    /// <summary>
    /// SM_CXSMICON is the one index declared here, where the generated enum lists every system
    /// metric index.
    /// </summary>
    internal enum SYSTEM_METRICS_INDEX
    {
        SM_CXSMICON = 49,
    }

    internal enum GDI_IMAGE_TYPE : uint
    {
        IMAGE_ICON = 1,
    }

    [Flags]
    internal enum IMAGE_FLAGS : uint
    {
        LR_LOADFROMFILE = 0x10,
    }
}

namespace Windows.Win32.UI.Shell
{
    [UnmanagedFunctionPointer(CallingConvention.Winapi)]
    internal delegate LRESULT SUBCLASSPROC(HWND hWnd, uint uMsg, WPARAM wParam, LPARAM lParam, nuint uIdSubclass, nuint dwRefData);

    [Flags]
    internal enum SHCNE_ID : uint
    {
        SHCNE_ASSOCCHANGED = 0x08000000,
    }

    [Flags]
    internal enum SHCNF_FLAGS : uint
    {
        SHCNF_IDLIST = 0x0,
    }

    [ComImport, Guid("56FDF344-FD6D-11d0-958A-006097C9A090")]
    internal class TaskbarList;

    // The whole vtable up to SetOverlayIcon, the methods of ITaskbarList and ITaskbarList2 first.
    [ComImport, Guid("ea1afb91-9e28-4b86-90e9-9e9f8a5eefaf"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal unsafe interface ITaskbarList3
    {
        void HrInit();
        void AddTab(HWND hwnd);
        void DeleteTab(HWND hwnd);
        void ActivateTab(HWND hwnd);
        void SetActiveAlt(HWND hwnd);
        void MarkFullscreenWindow(HWND hwnd, bool fFullscreen);
        void SetProgressValue(HWND hwnd, ulong ullCompleted, ulong ullTotal);
        void SetProgressState(HWND hwnd, int tbpFlags);
        void RegisterTab(HWND hwndTab, HWND hwndMDI);
        void UnregisterTab(HWND hwndTab);
        void SetTabOrder(HWND hwndTab, HWND hwndInsertBefore);
        void SetTabActive(HWND hwndTab, HWND hwndMDI, uint dwReserved);
        void ThumbBarAddButtons(HWND hwnd, uint cButtons, void* pButton);
        void ThumbBarUpdateButtons(HWND hwnd, uint cButtons, void* pButton);
        void ThumbBarSetImageList(HWND hwnd, nint himl);
        void SetOverlayIcon(HWND hwnd, HICON hIcon, char* pszDescription);
    }
}
