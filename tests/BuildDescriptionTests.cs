/*
 * Checks the three platform build descriptions over a temporary tree of empty source files: which
 * files each one keeps for an architecture, and which flags, defines and libraries it adds. xUnit
 * makes a new instance for each test, so each test gets a fresh tree from the constructor and
 * deletes it in Dispose. The helpers build the base description over the tree's gen and mono
 * folders and reduce its sources to sorted file names.
 */
using System;
using System.IO;
using System.Linq;
using NiceIO;
using Unity.IL2CPP.Building.BuildDescriptions;
using Unity.IL2CPP.Building.Platforms;
using Unity.IL2CPP.Common;
using Xunit;

namespace Unity.IL2CPP.Building.Tests
{
    /// <summary>
    /// Each test wraps a base description over a folder of empty files, as the program's start does.
    /// </summary>
    public class BuildDescriptionTests : IDisposable
    {
        /// <summary>
        /// A random name under the temp folder gives each instance a tree of its own.
        /// </summary>
        readonly string m_Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public BuildDescriptionTests()
        {
            // complex.c lies outside the five folders the base globs, so it appears only when a
            // platform adds it. win64.asm and notes.asmx test exact extension matching.
            foreach (var file in new[] { "gen/Bulk_0.cpp", "mono/support/libm/complex.c", "mono/mono/eglib/gstr.c", "mono/mono/metadata/object.c",
                "mono/mono/mini/mini.c", "mono/mono/sgen/sgen-gc.c", "mono/mono/utils/mono-hwcap-x86.c", "mono/mono/utils/mono-hwcap-arm.c",
                "mono/mono/utils/mach-support-amd64.c", "mono/mono/utils/mach-support-x86.c", "mono/mono/utils/mono-threads-windows.c",
                "mono/mono/utils/mono-threads-posix.c", "mono/mono/utils/win64.asm", "mono/mono/utils/notes.asmx" })
            {
                var path = Path.Combine(m_Root, file);
                // CreateDirectory makes every missing parent and does nothing for a folder that
                // exists.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, "");
            }
        }

        public void Dispose()
        {
            Directory.Delete(m_Root, true);
        }

        IL2CPPOutputBuildDescription Base(Architecture architecture, RuntimeBuildType runtimeLibrary)
        {
            // The Mono folder is the tree's mono folder, so the base's "mono/eglib" resolves to
            // mono/mono/eglib.
            return new IL2CPPOutputBuildDescription(new NPath(Path.Combine(m_Root, "gen")), new NPath(Path.Combine(m_Root, "mono")), architecture, runtimeLibrary);
        }

        static string[] FileNames(IL2CPPOutputBuildDescription description)
        {
            // Ordinal order puts uppercase first, so "Bulk_0.cpp" leads every expected list ahead
            // of "complex.c".
            return description.SourceFiles.Select(f => f.FileName).OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void AndroidKeepsLibmAndTheHwcapOfItsArchitectureAndAddsArmFlags()
        {
            var description = new AndroidCppRunnerBuildDescription(Base(new ARMv7Architecture(), RuntimeBuildType.LibMono));

            // On ARMv7 the x86 hwcap, the Windows threads and both mach files are dropped, while
            // libm's complex.c is added.
            Assert.Equal(new[] { "Bulk_0.cpp", "complex.c", "gstr.c", "mini.c", "mono-hwcap-arm.c", "mono-threads-posix.c", "object.c", "sgen-gc.c" }, FileNames(description));
            Assert.Equal(new[] { "-march=armv7-a", "-mfloat-abi=softfp", "-mfpu=vfp" }, description.AdditionalCompilerFlags);
            var defines = description.Defines.ToList();
            // Only the first four defines and the last one are pinned; the ones between are left
            // open.
            Assert.Equal(new[] { "ARCHETECTURE_IS_ARMv7=1", "ARM_FPU_VFP=1", "HAVE_ARMV6=1", "G_DIR_SEPARATOR_IS_FORWARDSLASH=1" }, defines.Take(4));
            Assert.Equal("STDC_HEADERS=1", defines.Last());
        }

        [Fact]
        public void AndroidOnX86KeepsOnlyTheX86HwcapAndNoArmFlags()
        {
            var description = new AndroidCppRunnerBuildDescription(Base(new x86Architecture(), RuntimeBuildType.LibMono));

            Assert.Contains("mono-hwcap-x86.c", FileNames(description));
            Assert.DoesNotContain("mono-hwcap-arm.c", FileNames(description));
            Assert.Empty(description.AdditionalCompilerFlags);
            Assert.Equal("ARCHETECTURE_IS_X86=1", description.Defines.First());
        }

        [Fact]
        public void MacOSXKeepsTheMachSupportOfItsArchitectureAndLinksIconvOnlyWithLibMono()
        {
            var description = new MacOSXIL2CPPOutputBuildDescription(Base(new x64Architecture(), RuntimeBuildType.LibMono));

            // x64 keeps mach-support-amd64.c and drops mach-support-x86.c. Unlike Android, no
            // complex.c appears.
            Assert.Equal(new[] { "Bulk_0.cpp", "gstr.c", "mach-support-amd64.c", "mini.c", "mono-hwcap-x86.c", "mono-threads-posix.c", "object.c", "sgen-gc.c" }, FileNames(description));
            Assert.Equal(new[] { "-liconv", "-framework Foundation" }, description.AdditionalLinkerFlags);
            Assert.Equal(new[] { "_XOPEN_SOURCE", "_DARWIN_C_SOURCE", "TARGET_MACH=1", "TARGET_OSX=1", "ARCHITECTURE_IS_AMD64=1" }, description.Defines.Take(5));

            // With None no Mono sources are added, leaving only the generated file, and no linker
            // flags are added either.
            var withoutMono = new MacOSXIL2CPPOutputBuildDescription(Base(new x86Architecture(), RuntimeBuildType.None));
            Assert.Empty(withoutMono.AdditionalLinkerFlags);
            Assert.Equal(new[] { "Bulk_0.cpp" }, FileNames(withoutMono));
        }

        [Fact]
        public void MacOSXOnX86KeepsTheX86MachSupport()
        {
            var description = new MacOSXIL2CPPOutputBuildDescription(Base(new x86Architecture(), RuntimeBuildType.LibMono));

            Assert.Contains("mach-support-x86.c", FileNames(description));
            Assert.DoesNotContain("mach-support-amd64.c", FileNames(description));
            Assert.Contains("ARCHITECTURE_IS_X86=1", description.Defines);
        }

        [Fact]
        public void WindowsDesktopAddsAsmFilesOnX64AndItsSystemLibraries()
        {
            var description = new WindowsDesktopIL2CPPOutputBuildDescription(Base(new x64Architecture(), RuntimeBuildType.LibMono));

            // win64.asm is kept on x64, but notes.asmx is not, since its extension is asmx rather
            // than asm.
            Assert.Equal(new[] { "Bulk_0.cpp", "gstr.c", "mini.c", "mono-hwcap-x86.c", "mono-threads-windows.c", "object.c", "sgen-gc.c", "win64.asm" }, FileNames(description));
            // The libraries are bare names without folders, compared through ToString.
            Assert.Equal(new[] { "Mswsock.lib", "Mincore.lib", "Psapi.lib" }, description.StaticLibraries.Select(l => l.ToString()));
            Assert.Empty(description.AdditionalLinkerFlags);
            Assert.Equal(new[] { "WIN32_LEAN_AND_MEAN", "HOST_WIN32=1", "TARGET_WIN32=1", "ARCHITECTURE_IS_AMD64=1" }, description.Defines.Take(4));

            var onX86 = new WindowsDesktopIL2CPPOutputBuildDescription(Base(new x86Architecture(), RuntimeBuildType.LibMono));
            // The same tree on x86 leaves out the assembly file.
            Assert.DoesNotContain("win64.asm", FileNames(onX86));
        }
    }
}
