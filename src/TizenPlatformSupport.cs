/*
 * Gives the build the compiler toolchain and architecture for Tizen, claiming only the Tizen
 * runtime platform and building a TizenToolChain from explicit arguments or from BuildingOptions.
 */
using System;
using NiceIO;
using Unity.IL2CPP.Common;
using Unity.IL2CPP.Building.ToolChains;

namespace Unity.IL2CPP.Building.Platforms
{
    class TizenPlatformSupport : PlatformSupport
    {
        public override bool Supports(RuntimePlatform platform)
        {
            return platform is TizenRuntimePlatform;
        }

        public override CppToolChain MakeCppToolChain(Architecture architecture, BuildConfiguration buildConfiguration, bool treatWarningsAsErrors)
        {
            // Passes an empty toolchain path, unlike the options overload, which forwards
            // ToolChainPath.
            return new TizenToolChain(architecture, buildConfiguration, treatWarningsAsErrors, new NPath(""));
        }

        public override CppToolChain MakeCppToolChain(BuildingOptions buildingOptions)
        {
            return new TizenToolChain(buildingOptions.Architecture, buildingOptions.Configuration, buildingOptions.TreatWarningsAsErrors, buildingOptions.ToolChainPath);
        }

        public override Architecture GetSupportedArchitectureOfSameBitness(Architecture architecture)
        {
            // Only 32-bit is accepted; a 64-bit request throws, while any 32-bit input, x86
            // included, maps to ARMv7.
            if (architecture.Bits != 32)
                throw new NotSupportedException($"Tizen doesn't support {architecture.Bits}-bit architecture.");

            return new ARMv7Architecture();
        }
    }
}
