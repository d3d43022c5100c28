// Plain stand-in for the Unity engine (not Unity's code): a 1920x1080 monitor whose mode and size change at the end of the frame.
namespace UnityEngine
{
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        const int MonitorWidth = 1920, MonitorHeight = 1080;
        static FullScreenMode mode = FullScreenMode.FullScreenWindow, pendingMode = FullScreenMode.FullScreenWindow;
        static int currentWidth = MonitorWidth, currentHeight = MonitorHeight, pendingWidth = MonitorWidth, pendingHeight = MonitorHeight;

        public static int width => currentWidth;
        public static int height => currentHeight;
        /// <summary>
        /// Fixed at 1920x1080 here; Unity reports the monitor's actual desktop resolution.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = MonitorWidth, height = MonitorHeight };
        public static FullScreenMode fullScreenMode { get => mode; set => pendingMode = value; }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            pendingWidth = width; pendingHeight = height; pendingMode = fullscreenMode;
        }

        internal static void ApplyPending() { mode = pendingMode; currentWidth = pendingWidth; currentHeight = pendingHeight; }
        internal static void ResetState()
        {
            mode = pendingMode = FullScreenMode.FullScreenWindow;
            currentWidth = pendingWidth = MonitorWidth; currentHeight = pendingHeight = MonitorHeight;
        }
    }
}
