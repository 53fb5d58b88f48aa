/*
 * Adapts the IL2CPP output build for Windows desktop by wrapping an existing build description and
 * extending what the base class produces. Each override first passes through everything the base
 * yields, then appends Windows-only items. Mono sources are narrowed to those listed for the
 * Windows runtime platform, and system libraries are linked. On x64, assembly files are added. A
 * long set of preprocessor defines is also emitted. The architecture held in the base class
 * decides both the assembly files and the architecture define.
 */
using System.Collections.Generic;
using System.Linq;
using NiceIO;
using Unity.IL2CPP.Common;
using Unity.IL2CPP.Building.BuildDescriptions;

namespace Unity.IL2CPP.Building.Platforms
{
    class WindowsDesktopIL2CPPOutputBuildDescription : IL2CPPOutputBuildDescription
    {
        /// <summary>
        /// Platform name is resolved once per instance and used as the key when asking
        /// MonoSourceFileList which Mono files belong to Windows.
        /// </summary>
        readonly string m_RuntimePlatformName = new WindowsDesktopRuntimePlatform().Name;

        public WindowsDesktopIL2CPPOutputBuildDescription(IL2CPPOutputBuildDescription buildDescription) : base(buildDescription)
        {
        }

        /// <summary>
        /// Keeps only base files that pass IsMonoFileForWindows; the check uses the file name
        /// alone, so the folder a file sits in does not change the result.
        /// </summary>
        protected override IEnumerable<NPath> MonoSourceFiles() => base.MonoSourceFiles().Where(IsMonoFileForWindows);

        bool IsMonoFileForWindows(NPath file) => MonoSourceFileList.IsFileFor(m_RuntimePlatformName, file.FileName);

        /// <summary>
        /// Yields exactly the base class's flags; this platform adds no linker flags of its own.
        /// </summary>
        public override IEnumerable<string> AdditionalLinkerFlags
        {
            get
            {
                foreach (var flag in base.AdditionalLinkerFlags)
                    yield return flag;
            }
        }

        protected override IEnumerable<NPath> LibMonoStaticLibraries
        {
            get
            {
                // Base libraries come first, with the Windows system libraries appended after
                // them.
                foreach (var lib in base.LibMonoStaticLibraries)
                    yield return lib;

                yield return new NPath("Mswsock.lib");

                // Used by GCPageAllocator
                yield return new NPath("Mincore.lib");

                yield return new NPath("Psapi.lib");
            }
        }

        public override IEnumerable<NPath> SourceFilesIn(params NPath[] foldersToGlob)
        {
            foreach (var f in base.SourceFilesIn(foldersToGlob))
                yield return f;

            // Assembly sources are added only for x64; x86 and any other architecture get just the
            // base files.
            if (_architecture is x64Architecture)
            {
                // The glob searches each folder recursively with a loose pattern, and the
                // extension check then keeps only exact .asm files, so foo.asm is kept while
                // foo.asmx is dropped.
                foreach (var f in foldersToGlob.SelectMany(d => d.Files("*.asm*", true)).Where(f => f.HasExtension("asm")))
                    yield return f;
            }
        }

        protected override IEnumerable<string> MonoDefines()
        {
            foreach (var d in base.MonoDefines())
                yield return d;

            // Trims what windows.h pulls in.
            yield return "WIN32_LEAN_AND_MEAN";
            yield return "HOST_WIN32=1";
            yield return "TARGET_WIN32=1";

            // At most one architecture define is emitted, for x64 or x86; any other architecture
            // gets neither.
            if (_architecture is x64Architecture)
                yield return "ARCHITECTURE_IS_AMD64=1";
            else if (_architecture is x86Architecture)
                yield return "ARCHITECTURE_IS_X86=1";

            yield return "DISABLE_PORTABILITY=1";

            // Eliminate compiled file dependencies when compiling mono
            yield return "F_SETFD=1";
            yield return "FD_CLOEXEC=1";
            yield return "G_DIR_SEPARATOR_IS_BACKSLASH=1";
            yield return "G_OS_WIN32=1";
            yield return "GPID_IS_VOID_P=1";
            yield return "G_SEARCHPATH_SEPARATOR_IS_SEMICOLON=1";
            yield return "HAVE_CLASSIC_WINAPI_SUPPORT=1";
            yield return "HAVE_CRYPT_RNG=1";
            yield return "HAVE_DECL_INTERLOCKEDADD=1";
            yield return "HAVE_DECL_INTERLOCKEDADD64=1";
            yield return "HAVE_DECL_INTERLOCKEDCOMPAREEXCHANGE64=1";
            yield return "HAVE_DECL_INTERLOCKEDDECREMENT64=1";
            yield return "HAVE_DECL_INTERLOCKEDEXCHANGE64=1";
            yield return "HAVE_DECL_INTERLOCKEDINCREMENT64=1";
            yield return "HAVE_DECL___READFSDWORD=1";
            yield return "HAVE_GETPROCESSID=1";
            yield return "HAVE_GETADDRINFO=1";
            yield return "HAVE_GETNAMEINFO=1";
            yield return "HAVE_GETPROTOBYNAME=1";
            yield return "HAVE_GNUC_PRETTY_FUNCTION";
            yield return "HAVE_ISINF=1";
            yield return "HAVE_INET_PTON=1";
            yield return "HAVE_SIGNAL=1";
            yield return "HAVE_STRUCT_IP_MREQ=1";
            yield return "HAVE_STRUCT_SOCKADDR_IN6=1";
            yield return "HAVE_STRTOK_R=1";
            yield return "HAVE_SYSTEM=1";
            yield return "HAVE_TRUNC=1";
            // UWP support is defined as 0, so a check that only tests whether the name is defined
            // would still see it.
            yield return "HAVE_UWP_WINAPI_SUPPORT=0";
            yield return "MAXPATHLEN=242";
            yield return "MONO_ZERO_LEN_ARRAY=1";
            yield return "PLATFORM_IS_LITTLE_ENDIAN=1";
            yield return "PLATFORM_NO_SYMLINKS=1";
            yield return "PID_T_IS_INT=1";
            // The preprocessor renames every strtok_r call to strtok_s.
            yield return "strtok_r=strtok_s";
            yield return "STDOUT_STDERR_REQUIRES_CAST=1";
            yield return "WNOHANG=1";
            yield return "X_OK=4";
            // These HAVE_*_H entries mark which C headers are taken as present, given as fixed
            // values in the same way as the defines above.
            yield return "HAVE_COMPLEX_H=1";
            yield return "HAVE_DLFCN_H=1";
            yield return "HAVE_INTTYPES_H=1";
            yield return "HAVE_MEMORY_H=1";
            yield return "HAVE_SIGNAL_H=1";
            yield return "HAVE_STDINT_H=1";
            yield return "HAVE_STDLIB_H=1";
            yield return "HAVE_STRINGS_H=1";
            yield return "HAVE_STRING_H=1";
            yield return "HAVE_SYS_STAT_H=1";
            yield return "HAVE_SYS_TYPES_H=1";
            yield return "HAVE_SYS_UTIME_H=1";
            yield return "HAVE_WCHAR_H=1";
            yield return "STDC_HEADERS=1";
        }
    }
}
