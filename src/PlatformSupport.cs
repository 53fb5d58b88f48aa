/*
 * What a platform gives the build: whether it claims a runtime platform, the C++ toolchain it
 * makes, and the architecture it builds for in place of a requested one.
 */
using System.Linq;
using Unity.IL2CPP.Common;
using Unity.IL2CPP.Building.ToolChains;

namespace Unity.IL2CPP.Building.Platforms
{
    abstract class PlatformSupport
    {
        static readonly PlatformSupport[] s_AllSupports = { new TizenPlatformSupport(), new iOSPlatformSupport() };

        /// <summary>
        /// The support class that claims the platform, or null when none does.
        /// </summary>
        public static PlatformSupport For(RuntimePlatform platform)
        {
            return s_AllSupports.FirstOrDefault(support => support.Supports(platform));
        }

        public abstract bool Supports(RuntimePlatform platform);

        public abstract CppToolChain MakeCppToolChain(Architecture architecture, BuildConfiguration buildConfiguration, bool treatWarningsAsErrors);

        public abstract CppToolChain MakeCppToolChain(BuildingOptions buildingOptions);

        public abstract Architecture GetSupportedArchitectureOfSameBitness(Architecture architecture);
    }
}
