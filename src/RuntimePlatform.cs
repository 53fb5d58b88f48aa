/*
 * The runtime platforms a build can target. Each is known by its Name, which is also the key the
 * Mono source file list and the command line use for it.
 */
namespace Unity.IL2CPP.Common
{
    abstract class RuntimePlatform
    {
        public abstract string Name { get; }
    }

    class AndroidRuntimePlatform : RuntimePlatform
    {
        public override string Name => "Android";
    }

    class MacOSXRuntimePlatform : RuntimePlatform
    {
        public override string Name => "MacOSX";
    }

    class WindowsDesktopRuntimePlatform : RuntimePlatform
    {
        public override string Name => "WindowsDesktop";
    }

    class TizenRuntimePlatform : RuntimePlatform
    {
        public override string Name => "Tizen";
    }

    class iOSRuntimePlatform : RuntimePlatform
    {
        public override string Name => "iOS";
    }
}
