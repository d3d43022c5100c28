using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Reads the player's own window for the QA run: caption and frame style bits, foreground state
/// and the window rect against its monitor. Only the Windows player can see them; elsewhere the
/// snapshot is marked unavailable and carries the screen's mode alone.
/// </summary>
public static class EnergyWindowDiagnostics
{
    [Serializable] public sealed class Snapshot
    {
        public bool available, caption, thickFrame, matchesMonitor, foreground, coversMonitorTop, coversMonitorBottom;
        public string mode;
    }

    const int StyleIndex = -16;
    const long CaptionBits = 0x00C00000, ThickFrameBit = 0x00040000;
    const uint NearestMonitor = 2;

    [StructLayout(LayoutKind.Sequential)] struct NativeRect { public int left, top, right, bottom; }
    [StructLayout(LayoutKind.Sequential)] struct MonitorInfo { public int size; public NativeRect monitor, work; public uint flags; }

    [DllImport("user32.dll")] static extern IntPtr GetActiveWindow();
    [DllImport("user32.dll")] static extern IntPtr GetForegroundWindow();
    [DllImport("user32.dll", EntryPoint = "GetWindowLongPtrW")] static extern IntPtr GetWindowLongPtr(IntPtr window, int index);
    [DllImport("user32.dll")] static extern bool GetWindowRect(IntPtr window, out NativeRect rect);
    [DllImport("user32.dll")] static extern IntPtr MonitorFromWindow(IntPtr window, uint flags);
    [DllImport("user32.dll")] static extern bool GetMonitorInfoW(IntPtr monitor, ref MonitorInfo info);

    public static Snapshot Read()
    {
        Snapshot snapshot = new Snapshot { mode = Screen.fullScreenMode.ToString() };
        if (Application.platform != RuntimePlatform.WindowsPlayer) return snapshot;
        IntPtr window = GetActiveWindow();
        MonitorInfo info = new MonitorInfo { size = Marshal.SizeOf<MonitorInfo>() };
        if (window == IntPtr.Zero || !GetWindowRect(window, out NativeRect rect) ||
            !GetMonitorInfoW(MonitorFromWindow(window, NearestMonitor), ref info)) return snapshot;
        long style = GetWindowLongPtr(window, StyleIndex).ToInt64();
        NativeRect screen = info.monitor;
        snapshot.available = true;
        // WS_CAPTION is two bits (border and dialog frame); a caption needs both.
        snapshot.caption = (style & CaptionBits) == CaptionBits;
        snapshot.thickFrame = (style & ThickFrameBit) != 0;
        snapshot.foreground = GetForegroundWindow() == window;
        snapshot.matchesMonitor = rect.left == screen.left && rect.top == screen.top && rect.right == screen.right && rect.bottom == screen.bottom;
        snapshot.coversMonitorTop = rect.top <= screen.top;
        snapshot.coversMonitorBottom = rect.bottom >= screen.bottom;
        return snapshot;
    }
}
