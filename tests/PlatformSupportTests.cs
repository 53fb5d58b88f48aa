/*
 * Checks the two platform support classes as found through PlatformSupport.For: the toolchain each
 * one makes, from shared options or from explicit values, and how each maps an architecture to a
 * supported one of the same bit width. One shared options object asks for x86, Release, warnings
 * as errors and a toolchain path. The last test shows that a platform built through a description
 * gets no support class.
 */
using System;
using NiceIO;
using Unity.IL2CPP.Building.Platforms;
using Unity.IL2CPP.Building.ToolChains;
using Unity.IL2CPP.Common;
using Xunit;

namespace Unity.IL2CPP.Building.Tests
{
    /// <summary>
    /// Finds each support class the way the program's start does, through PlatformSupport.For.
    /// </summary>
    public class PlatformSupportTests
    {
        /// <summary>
        /// Static and shared by every test here, and no test sets its properties, so each test sees
        /// the same values.
        /// </summary>
        static readonly BuildingOptions s_Options = new BuildingOptions
        {
            Architecture = new x86Architecture(),
            Configuration = BuildConfiguration.Release,
            TreatWarningsAsErrors = true,
            ToolChainPath = new NPath("/opt/tizen-sdk")
        };

        [Fact]
        public void TizenMakesItsToolChainAndMapsOnly32BitToARMv7()
        {
            var support = PlatformSupport.For(new TizenRuntimePlatform());

            Assert.IsType<TizenPlatformSupport>(support);
            Assert.False(support.Supports(new iOSRuntimePlatform()));
            var toolChain = Assert.IsType<TizenToolChain>(support.MakeCppToolChain(s_Options));
            Assert.Equal("/opt/tizen-sdk", toolChain.ToolChainPath.ToString());
            Assert.Equal(BuildConfiguration.Release, toolChain.BuildConfiguration);
            Assert.True(toolChain.TreatWarningsAsErrors);
            // The options overload keeps the requested x86 unchanged. Mapping is a separate step,
            // which Program takes before making the toolchain.
            Assert.IsType<x86Architecture>(toolChain.Architecture);
            var explicitToolChain = Assert.IsType<TizenToolChain>(support.MakeCppToolChain(new ARMv7Architecture(), BuildConfiguration.Debug, false));
            // The explicit overload takes no path, so the toolchain holds an empty one.
            Assert.Equal("", explicitToolChain.ToolChainPath.ToString());

            Assert.IsType<ARMv7Architecture>(support.GetSupportedArchitectureOfSameBitness(new x86Architecture()));
            var refusal = Assert.Throws<NotSupportedException>(() => support.GetSupportedArchitectureOfSameBitness(new x64Architecture()));
            // Program prints this exact text, and ProgramTests checks that standard error ends
            // with it.
            Assert.Equal("Tizen doesn't support 64-bit architecture.", refusal.Message);
        }

        [Fact]
        public void iOSMakesAClangToolChainAndMaps64BitToARM64()
        {
            var support = PlatformSupport.For(new iOSRuntimePlatform());

            Assert.IsType<iOSPlatformSupport>(support);
            Assert.False(support.Supports(new TizenRuntimePlatform()));
            var toolChain = Assert.IsType<iOSClangToolChain>(support.MakeCppToolChain(s_Options));
            Assert.Equal(BuildConfiguration.Release, toolChain.BuildConfiguration);
            Assert.True(toolChain.TreatWarningsAsErrors);

            Assert.IsType<ARM64Architecture>(support.GetSupportedArchitectureOfSameBitness(new x64Architecture()));
            // iOS maps both widths: 64-bit to ARM64 and 32-bit to ARMv7.
            Assert.IsType<ARMv7Architecture>(support.GetSupportedArchitectureOfSameBitness(new x86Architecture()));
        }

        [Fact]
        public void NoSupportClaimsAPlatformThatHasABuildDescription()
        {
            // Android goes through a build description instead, so the lookup gives null.
            Assert.Null(PlatformSupport.For(new AndroidRuntimePlatform()));
        }
    }
}
