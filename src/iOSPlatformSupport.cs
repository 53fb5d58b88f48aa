/*
 * Chooses the Clang toolchain and ARM architecture for iOS, claiming only the iOS runtime
 * platform; both factories build an iOSClangToolChain, the options overload reading its three
 * values from BuildingOptions.
 */
using NiceIO;
using Unity.IL2CPP.Common;
using Unity.IL2CPP.Building.ToolChains;

namespace Unity.IL2CPP.Building.Platforms
{
    class iOSPlatformSupport : PlatformSupport
    {
        public override bool Supports(RuntimePlatform platform)
        {
            return platform is iOSRuntimePlatform;
        }

        public override CppToolChain MakeCppToolChain(Architecture architecture, BuildConfiguration buildConfiguration, bool treatWarningsAsErrors)
        {
            return new iOSClangToolChain(architecture, buildConfiguration, treatWarningsAsErrors);
        }

        public override CppToolChain MakeCppToolChain(BuildingOptions buildingOptions)
        {
            return new iOSClangToolChain(buildingOptions.Architecture, buildingOptions.Configuration, buildingOptions.TreatWarningsAsErrors);
        }

        public override Architecture GetSupportedArchitectureOfSameBitness(Architecture architecture)
        {
            // Never throws: 64 bits maps to ARM64, and every other bit count falls back to ARMv7.
            if (architecture.Bits == 64)
                return new ARM64Architecture();

            return new ARMv7Architecture();
        }
    }
}
