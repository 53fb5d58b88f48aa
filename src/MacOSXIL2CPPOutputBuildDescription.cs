/*
 * Specializes an existing IL2CPP output build description for macOS by narrowing and extending
 * what the base class produces. MonoSourceFiles passes each base source file through two filters:
 * one by runtime platform name, and one that keeps only the Mach support file matching the target
 * architecture. AdditionalLinkerFlags and MonoDefines both yield the base values first and then
 * append macOS entries, so they only add to the base results. The inherited architecture and
 * runtime-library fields decide which of the optional entries appear; nothing in this class
 * changes them.
 */
using System.Collections.Generic;
using System.Linq;
using NiceIO;
using Unity.IL2CPP.Building.BuildDescriptions;
using Unity.IL2CPP.Common;

namespace Unity.IL2CPP.Building.Platforms
{
    /// <summary>
    /// Adds no state of its own beyond the cached platform name. The target architecture and
    /// runtime library choice are inherited, and the members here only read them.
    /// </summary>
    internal class MacOSXIL2CPPOutputBuildDescription : IL2CPPOutputBuildDescription
    {
        /// <summary>
        /// Created once per instance, when the instance is constructed, by making a macOS runtime
        /// platform object only to read its Name. IsMonoFileForOSX then compares every file against
        /// this cached string instead of building a new platform object per file.
        /// </summary>
        private readonly string m_RuntimePlatformName = new MacOSXRuntimePlatform().Name;

        /// <summary>
        /// All setup is delegated to the base constructor with the given description, and this
        /// constructor adds nothing. Whatever state the base takes from that argument is what the
        /// overrides below see.
        /// </summary>
        public MacOSXIL2CPPOutputBuildDescription(IL2CPPOutputBuildDescription buildDescription) : base(buildDescription)
        {
        }

        /// <summary>
        /// Both Where calls are lazy, so nothing is filtered until the result is enumerated, and a
        /// file survives only if it passes both checks. For an x64 target, mach-support-amd64.c
        /// passes the architecture check, mach-support-x86.c fails it, and every other name passes,
        /// leaving the platform check to decide.
        /// </summary>
        protected override IEnumerable<NPath> MonoSourceFiles()
        {
            return base.MonoSourceFiles().Where(IsMonoFileForOSX).Where(IsMonoFileForMyArch);
        }

        /// <summary>
        /// Matches on FileName alone, so two files with the same name in different directories get
        /// the same answer. The decision is handed to MonoSourceFileList together with the cached
        /// platform name.
        /// </summary>
        bool IsMonoFileForOSX(NPath file)
        {
            return MonoSourceFileList.IsFileFor(m_RuntimePlatformName, file.FileName);
        }

        /// <summary>
        /// Only the two Mach support files are treated as architecture-specific, matched by exact
        /// file name. Any other architecture-specific file would be kept on every architecture
        /// until a case is added here.
        /// </summary>
        bool IsMonoFileForMyArch(NPath file)
        {
            switch (file.FileName)
            {
                case "mach-support-amd64.c":
                    // The type test is false for any other architecture type, or when the field
                    // is null. So on a target that is neither x64 nor x86, both Mach support files
                    // are dropped.
                    return _architecture is x64Architecture;
                case "mach-support-x86.c":
                    return _architecture is x86Architecture;
                // Any file not named above is treated as architecture-neutral and left to the
                // platform check.
                default:
                    return true;
            }
        }

        /// <summary>
        /// Enumerated lazily, like the other overrides. The base flags always come first and keep
        /// their order, so the macOS additions can only follow them.
        /// </summary>
        public override IEnumerable<string> AdditionalLinkerFlags
        {
            get
            {
                foreach (var flag in base.AdditionalLinkerFlags)
                {
                    yield return flag;
                }

                // When the runtime library is anything other than LibMono, only the base flags are
                // returned.
                if (_runtimeLibrary == RuntimeBuildType.LibMono)
                {
                    yield return "-liconv";

                    // Mono on OSX requires Foundation.
                    yield return "-framework Foundation";
                }
            }
        }

        /// <summary>
        /// Every base define is passed through first, then the macOS set is appended. Duplicates
        /// are not removed, so a name that the base also yields would appear twice in the result.
        /// </summary>
        protected override IEnumerable<string> MonoDefines()
        {
            foreach (var define in base.MonoDefines())
            {
                yield return define;
            }

            // https://github.com/mono/mono/blob/e0512c2a1d898005ec7791642111dcb54a753962/configure.in
            yield return "_XOPEN_SOURCE";
            yield return "_DARWIN_C_SOURCE";
            yield return "TARGET_MACH=1";
            yield return "TARGET_OSX=1";
            // Exactly one architecture define is emitted for x64 or x86, and none for any other
            // architecture. It uses the same type checks as source file selection, so the defines
            // and the kept Mach support file agree.
            if (_architecture is x64Architecture)
                yield return "ARCHITECTURE_IS_AMD64=1";
            else if (_architecture is x86Architecture)
                yield return "ARCHITECTURE_IS_X86=1";
            // From here on, each entry is a fixed string that depends on neither the architecture
            // nor the runtime library, so the rest of the list is identical for every macOS build.
            yield return "G_DIR_SEPARATOR_IS_FORWARDSLASH=1";
            yield return "G_SEARCHPATH_SEPARATOR_IS_COLON=1";
            yield return "GLIBC_BEFORE_2_3_4_SCHED_SETAFFINITY=1";
            yield return "GLIBC_HAS_CPU_COUNT=1";
            yield return "GPID_IS_INT=1";
            yield return "HAVE_DEV_RANDOM=1";
            yield return "HAVE_GNUC_UNUSED=1";
            yield return "HAVE_GNUC_NORETURN=1";
            yield return "HAVE_ARRAY_ELEM_INIT=1";
            yield return "HAVE_BACKTRACE_SYMBOLS=1";
            yield return "HAVE_BLKCNT_T=1";
            yield return "HAVE_BLKSIZE_T=1";
            yield return "HAVE_CLASSIC_WINAPI_SUPPORT=1";
            yield return "HAVE_CONC_GC_AS_DEFAULT=1";
            yield return "HAVE_CONFSTR=1";
            yield return "HAVE_CRYPT_RNG=1";
            yield return "HAVE_DLADDR=1";
            yield return "HAVE_DL_LOADER=1";
            yield return "HAVE_ENDGRENT=1";
            yield return "HAVE_ENDPWENT=1";
            yield return "HAVE_ENDUSERSHELL=1";
            yield return "HAVE_EXECV=1";
            yield return "HAVE_EXECVE=1";
            yield return "HAVE_EXECVP=1";
            yield return "HAVE_FINITE=1";
            yield return "HAVE_FORK=1";
            yield return "HAVE_FSTATAT=1";
            yield return "HAVE_FSTATFS=1";
            yield return "HAVE_FSTATVFS=1";
            yield return "HAVE_FUTIMES=1";
            yield return "HAVE_GETADDRINFO=1";
            yield return "HAVE_GETDOMAINNAME=1";
            yield return "HAVE_GETFSSTAT=1";
            yield return "HAVE_GETGRENT=1";
            yield return "HAVE_GETGRGID_R=1";
            yield return "HAVE_GETGRNAM_R=1";
            yield return "HAVE_GETHOSTBYNAME=1";
            yield return "HAVE_GETHOSTBYNAME2=1";
            yield return "HAVE_GETHOSTID=1";
            yield return "HAVE_GETIFADDRS=1";
            yield return "HAVE_GETLOGIN_R=1";
            yield return "HAVE_GETNAMEINFO=1";
            yield return "HAVE_GETPRIORITY=1";
            yield return "HAVE_GETPROTOBYNAME=1";
            yield return "HAVE_GETPWENT=1";
            yield return "HAVE_GETPWNAM_R=1";
            yield return "HAVE_GETPWUID_R=1";
            yield return "HAVE_GETRLIMIT=1";
            yield return "HAVE_GETRUSAGE=1";
            yield return "HAVE_ICONV=1";
            yield return "HAVE_IF_NAMETOINDEX=1";
            yield return "HAVE_INET_ATON=1";
            yield return "HAVE_INET_NTOP=1";
            yield return "HAVE_INET_PTON=1";
            yield return "HAVE_IPPROTO_IP=1";
            yield return "HAVE_IPPROTO_IPV6=1";
            yield return "HAVE_IPPROTO_TCP=1";
            yield return "HAVE_ISFINITE=1";
            yield return "HAVE_ISINF=1";
            yield return "HAVE_KILL=1";
            yield return "HAVE_KQUEUE=1";
            yield return "HAVE_LARGE_FILE_SUPPORT=1";
            yield return "HAVE_LOCKF=1";
            yield return "HAVE_LUTIMES=1";
            yield return "HAVE_MADVISE=1";
            yield return "HAVE_MINCORE=1";
            yield return "HAVE_MKSTEMP=1";
            yield return "HAVE_MMAP=1";
            yield return "HAVE_MOVING_COLLECTOR=1";
            yield return "HAVE_POLL=1";
            yield return "HAVE_POSIX_MADVISE=1";
            yield return "HAVE_PSIGNAL=1";
            yield return "HAVE_PTHREAD_ATTR_GETSTACK=1";
            yield return "HAVE_PTHREAD_ATTR_GETSTACKSIZE=1";
            yield return "HAVE_PTHREAD_ATTR_SETSTACKSIZE=1";
            yield return "HAVE_PTHREAD_GET_STACKADDR_NP=1";
            yield return "HAVE_PTHREAD_GET_STACKSIZE_NP=1";
            yield return "HAVE_PTHREAD_KILL=1";
            yield return "HAVE_PTHREAD_SETNAME_NP=1";
            yield return "HAVE_READLINKAT=1";
            yield return "HAVE_READV=1";
            yield return "HAVE_SEEKDIR=1";
            yield return "HAVE_SENDFILE=1";
            yield return "HAVE_SETDOMAINNAME=1";
            yield return "HAVE_SETGRENT=1";
            yield return "HAVE_SETGROUPS=1";
            yield return "HAVE_SETHOSTID=1";
            yield return "HAVE_SETHOSTNAME=1";
            yield return "HAVE_SETPGID=1";
            yield return "HAVE_SETPRIORITY=1";
            yield return "HAVE_SETPWENT=1";
            yield return "HAVE_SETUSERSHELL=1";
            yield return "HAVE_SHM_OPEN=1";
            yield return "HAVE_SIGACTION=1";
            yield return "HAVE_SIGNAL=1";
            yield return "HAVE_SIOCGIFCONF=1";
            yield return "HAVE_SOCKADDR_IN6_SIN_LEN=1";
            yield return "HAVE_SOCKADDR_IN_SIN_LEN=1";
            yield return "HAVE_SOCKLEN_T=1";
            yield return "HAVE_STATFS=1";
            yield return "HAVE_STATVFS=1";
            yield return "HAVE_STRERROR_R=1";
            yield return "HAVE_STRUCT_CMSGHDR=1";
            yield return "HAVE_STRUCT_DIRENT_D_RECLEN=1";
            yield return "HAVE_STRUCT_DIRENT_D_TYPE=1";
            yield return "HAVE_STRUCT_FLOCK=1";
            yield return "HAVE_STRUCT_IOVEC=1";
            yield return "HAVE_STRUCT_IP_MREQN=1";
            yield return "HAVE_STRUCT_KINFO_PROC_KP_PROC=1";
            yield return "HAVE_STRUCT_LINGER=1";
            yield return "HAVE_STRUCT_PASSWD_PW_GECOS=1";
            yield return "HAVE_STRUCT_POLLFD=1";
            yield return "HAVE_STRUCT_SOCKADDR=1";
            yield return "HAVE_STRUCT_SOCKADDR_IN=1";
            yield return "HAVE_STRUCT_SOCKADDR_IN6=1";
            yield return "HAVE_STRUCT_SOCKADDR_STORAGE=1";
            yield return "HAVE_STRUCT_SOCKADDR_UN=1";
            yield return "HAVE_STRUCT_STAT=1";
            yield return "HAVE_STRUCT_TIMESPEC=1";
            yield return "HAVE_STRUCT_TIMEVAL=1";
            yield return "HAVE_STRUCT_TIMEZONE=1";
            yield return "HAVE_STRUCT_UTIMBUF=1";
            yield return "HAVE_STRTOK_R=1";
            yield return "HAVE_SUSECONDS_T=1";
            yield return "HAVE_SWAB=1";
            yield return "HAVE_SYSCONF=1";
            yield return "HAVE_SYS_ZLIB=1";
            yield return "HAVE_SYSTEM=1";
            yield return "HAVE_TELLDIR=1";
            yield return "HAVE_TM_GMTOFF=1";
            yield return "HAVE_TRUNC=1";
            yield return "HAVE_TTYNAME_R=1";
            // Set explicitly to 0 rather than left out. A preprocessor #if on the name then
            // evaluates false, while an #ifdef would still see it as defined.
            yield return "HAVE_UWP_WINAPI_SUPPORT=0";
            yield return "HAVE_VISIBILITY_HIDDEN=1";
            yield return "HAVE_VSNPRINTF=1";
            yield return "HAVE_WORKING_SIGALTSTACK=1";
            yield return "HAVE_WRITEV=1";
            yield return "HAVE_ZLIB=1";
            // Emitted as a bare name with no value, like _XOPEN_SOURCE at the top of the list.
            yield return "ICONV_CONST";
            // The escaped quotes are part of the value, so the macro expands to the string literal
            // ".libs/" with its quotes rather than to bare tokens.
            yield return "LT_OBJDIR=\".libs/\"";
            yield return "MAXPATHLEN=242";
            yield return "USE_MONO_INSIDE_RUNTIME=1";
            // Another explicit 0, with the same #if versus #ifdef distinction as the UWP entry
            // above.
            yield return "MONO_ZERO_LEN_ARRAY=0";
            yield return "NEED_LINK_UNLINK=1";
            yield return "PTHREAD_POINTER_ID=1";
            yield return "PLATFORM_IS_LITTLE_ENDIAN=1";
            yield return "HAVE_LIBICONV=1";
            yield return "HAVE_REWINDDIR=1";
            yield return "HAVE_STPCPY=1";
            yield return "HAVE_STRLCPY=1";
            yield return "HAVE_VASPRINTF=1";
            yield return "USE_GCC_ATOMIC_OPS=1";
            yield return "USE_MACH_SEMA=1";
            yield return "G_HAVE_ALLOCA_H=1";
            yield return "HAVE_ALLOCA_H=1";
            yield return "HAVE_ARPA_INET_H=1";
            yield return "HAVE_COMMONCRYPTO_COMMONDIGEST_H=1";
            yield return "HAVE_COMPLEX_H=1";
            yield return "HAVE_CURSES_H=1";
            yield return "HAVE_DIRENT_H=1";
            yield return "HAVE_DLFCN_H=1";
            yield return "HAVE_EXECINFO_H=1";
            yield return "HAVE_FSTAB_H=1";
            yield return "HAVE_GETOPT_H=1";
            yield return "HAVE_GRP_H=1";
            yield return "HAVE_ICONV_H=1";
            yield return "HAVE_INTTYPES_H=1";
            yield return "HAVE_LIBPROC_H=1";
            yield return "HAVE_LOCALCHARSET_H=1";
            yield return "HAVE_MEMORY_H=1";
            yield return "HAVE_NETDB_H=1";
            yield return "HAVE_NETINET_IN_H=1";
            yield return "HAVE_NETINET_TCP_H=1";
            yield return "HAVE_NET_IF_H=1";
            yield return "HAVE_POLL_H=1";
            yield return "HAVE_PTHREAD_H=1";
            yield return "HAVE_PWD_H=1";
            yield return "HAVE_SEMAPHORE_H=1";
            yield return "HAVE_SIGNAL_H=1";
            yield return "HAVE_STDINT_H=1";
            yield return "HAVE_STDLIB_H=1";
            yield return "HAVE_STRINGS_H=1";
            yield return "HAVE_STRING_H=1";
            yield return "HAVE_SYSLOG_H=1";
            yield return "HAVE_SYS_EVENT_H=1";
            yield return "HAVE_SYS_FILIO_H=1";
            yield return "HAVE_SYS_IOCTL_H=1";
            yield return "HAVE_SYS_IPC_H=1";
            yield return "HAVE_SYS_MMAN_H=1";
            yield return "HAVE_SYS_MOUNT_H=1";
            yield return "HAVE_SYS_PARAM_H=1";
            yield return "HAVE_SYS_POLL_H=1";
            yield return "HAVE_SYS_RESOURCE_H=1";
            yield return "HAVE_SYS_SDT_H=1";
            yield return "HAVE_SYS_SELECT_H=1";
            yield return "HAVE_SYS_SOCKET_H=1";
            yield return "HAVE_SYS_SOCKIO_H=1";
            yield return "HAVE_SYS_STAT_H=1";
            yield return "HAVE_SYS_STATVFS_H=1";
            yield return "HAVE_SYS_SYSCALL_H=1";
            yield return "HAVE_SYS_SYSCTL_H=1";
            yield return "HAVE_SYS_TIME_H=1";
            yield return "HAVE_SYS_TYPES_H=1";
            yield return "HAVE_SYS_UIO_H=1";
            yield return "HAVE_SYS_UN_H=1";
            yield return "HAVE_SYS_USER_H=1";
            yield return "HAVE_SYS_UTIME_H=1";
            yield return "HAVE_SYS_UTSNAME_H=1";
            yield return "HAVE_SYS_WAIT_H=1";
            yield return "HAVE_SYS_XATTR_H=1";
            yield return "HAVE_TERMIOS_H=1";
            yield return "HAVE_TERM_H=1";
            yield return "HAVE_UCONTEXT_H=1";
            yield return "HAVE_UNISTD_H=1";
            yield return "HAVE_UNWIND_H=1";
            yield return "HAVE_UTIME_H=1";
            yield return "HAVE_WCHAR_H=1";
            // Every entry in this unconditional run is applied to all macOS builds regardless of
            // architecture. A define that should depend on the architecture belongs in the
            // conditional block near the top instead.
            yield return "STDC_HEADERS=1";
        }
    }
}
