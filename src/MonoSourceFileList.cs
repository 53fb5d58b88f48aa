/*
 * The Mono runtime source files that belong to some platforms only, after Mono's own source tree.
 * Each entry names a file and the RuntimePlatform names it is compiled for; a file that is not
 * listed is compiled for every platform.
 */
using System.Collections.Generic;
using System.Linq;
using Unity.IL2CPP.Common;

namespace Unity.IL2CPP.Building.BuildDescriptions
{
    static class MonoSourceFileList
    {
        static readonly string Android = new AndroidRuntimePlatform().Name;
        static readonly string MacOSX = new MacOSXRuntimePlatform().Name;
        static readonly string WindowsDesktop = new WindowsDesktopRuntimePlatform().Name;
        static readonly string Tizen = new TizenRuntimePlatform().Name;
        static readonly string iOS = new iOSRuntimePlatform().Name;

        static readonly Dictionary<string, string[]> s_PlatformsOfFile = new Dictionary<string, string[]>
        {
            // Mach kernel support, for Darwin.
            { "mach-support.c", new[] { MacOSX } },
            { "mach-support-amd64.c", new[] { MacOSX } },
            { "mach-support-x86.c", new[] { MacOSX } },
            // Processor feature detection, for the platforms that run on that processor.
            { "mono-hwcap-x86.c", new[] { Android, MacOSX, WindowsDesktop } },
            { "mono-hwcap-arm.c", new[] { Android, Tizen, iOS } },
            // Threads on the Windows API, and their POSIX twin for everything else.
            { "mono-threads-windows.c", new[] { WindowsDesktop } },
            { "mono-threads-posix.c", new[] { Android, MacOSX, Tizen, iOS } },
        };

        public static bool IsFileFor(string platformName, string fileName)
        {
            return !s_PlatformsOfFile.TryGetValue(fileName, out var platforms) || platforms.Contains(platformName);
        }
    }
}
