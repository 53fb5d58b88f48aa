/*
 * Builds the compile description for an Android native test runner by wrapping an existing IL2CPP
 * output description and overriding three of its hooks. Each override starts from the base result
 * and then filters it or adds to it. Runtime source files are first narrowed to those the shared
 * source list marks for Android, then to those that fit the target processor held in the inherited
 * `_architecture`. The same processor check adds ARMv7 compiler flags, and it prefixes a long
 * fixed list of preprocessor defines with processor-specific ones.
 */
using System.Collections.Generic;
using System.Linq;
using NiceIO;
using Unity.IL2CPP.Building.BuildDescriptions;
using Unity.IL2CPP.Building.BuildMethods;
using Unity.IL2CPP.Common;

namespace Unity.IL2CPP.Building.Platforms
{
    /// <summary>
    /// Holds no build state of its own apart from the cached platform name. Everything else comes
    /// from the base description passed to the constructor.
    /// </summary>
    internal class AndroidCppRunnerBuildDescription : IL2CPPOutputBuildDescription
    {
        /// <summary>
        /// Computed once per instance from a new AndroidRuntimePlatform. It is used only as the
        /// platform key when asking the shared source list whether a file belongs to Android.
        /// </summary>
        private readonly string m_RuntimePlatformName = new AndroidRuntimePlatform().Name;

        /// <summary>
        /// Hands the given description to the base constructor. All settings the overrides read,
        /// such as `_architecture`, come from there.
        /// </summary>
        public AndroidCppRunnerBuildDescription(IL2CPPOutputBuildDescription buildDescription) : base(buildDescription)
        {
        }

        /// <summary>
        /// The result is a lazy LINQ chain, so nothing is listed or filtered until a caller
        /// enumerates it. Each enumeration runs the chain again.
        /// </summary>
        protected override IEnumerable<NPath> MonoSourceFiles()
        {
            // The libm support files are appended before both filters run. This way they pass the
            // same Android and processor checks as the base files. Moving the Concat after the
            // Where calls would let every libm file through unchecked.
            return base.MonoSourceFiles()
                .Concat(SourceFilesIn(MonoSourceDir.Combine("support/libm")))
                .Where(IsMonoFileForAndroid)
                .Where(IsMonoFileForMyArch);
        }

        /// <summary>
        /// Only the bare file name is passed, not the path. Two files with the same name in
        /// different directories therefore get the same answer.
        /// </summary>
        private bool IsMonoFileForAndroid(NPath file)
        {
            return MonoSourceFileList.IsFileFor(m_RuntimePlatformName, file.FileName);
        }

        /// <summary>
        /// Only two file names depend on the processor. The match is an exact, case-sensitive
        /// string comparison on the file name.
        /// </summary>
        private bool IsMonoFileForMyArch(NPath file)
        {
            switch (file.FileName)
            {
                // For an ARMv7 build this returns false, so mono-hwcap-x86.c is dropped. An
                // architecture that is neither x86 nor ARMv7 drops both hwcap files.
                case "mono-hwcap-x86.c":
                    return _architecture is x86Architecture;
                case "mono-hwcap-arm.c":
                    return _architecture is ARMv7Architecture;
            }

            // Every other file passes. This filter can remove at most the two names above and
            // never adds anything.
            return true;
        }

        /// <summary>
        /// An iterator property, so the flags are produced again each time it is read. Base flags
        /// always come first, in their original order.
        /// </summary>
        public override IEnumerable<string> AdditionalCompilerFlags
        {
            get
            {
                foreach (var flag in base.AdditionalCompilerFlags)
                    yield return flag;

                // Other architectures get only the base flags. For ARMv7 the flags select the
                // armv7-a instruction set and the softfp float ABI. With softfp, floating-point
                // values are passed in integer registers while the VFP unit still does the
                // arithmetic.
                if (_architecture is ARMv7Architecture)
                {
                    yield return "-march=armv7-a";
                    yield return "-mfloat-abi=softfp";
                    yield return "-mfpu=vfp";
                }
            }
        }

        /// <summary>
        /// Each entry is a NAME=VALUE string. Base defines come first, then the processor-specific
        /// ones, then the fixed list.
        /// </summary>
        protected override IEnumerable<string> MonoDefines()
        {
            foreach (var define in base.MonoDefines())
                yield return define;

            // x86 is tested before ARMv7, and the two branches exclude each other. An architecture
            // matching neither gets no processor define at all, only the common list below.
            if (_architecture is x86Architecture)
                yield return "ARCHETECTURE_IS_X86=1";
            else if (_architecture is ARMv7Architecture)
            {
                yield return "ARCHETECTURE_IS_ARMv7=1";
                // Pairs with the -mfpu=vfp flag added in AdditionalCompilerFlags for the same
                // architecture. Keep the two in step when changing the ARM target.
                yield return "ARM_FPU_VFP=1";
                yield return "HAVE_ARMV6=1";
            }

            // Everything from here on is emitted for every architecture. A value of 1 marks the
            // named function, type or behaviour as present for the runtime's C sources.
            yield return "G_DIR_SEPARATOR_IS_FORWARDSLASH=1";
            yield return "G_HAVE_ISO_VARARGS=1";
            yield return "GLIBC_BEFORE_2_3_4_SCHED_SETAFFINITY=1";
            yield return "GLIBC_HAS_CPU_COUNT=1";
            yield return "GPID_IS_INT=1";
            yield return "G_SEARCHPATH_SEPARATOR_IS_COLON=1";
            yield return "HAVE_ARRAY_ELEM_INIT=1";
            yield return "HAVE_BLKCNT_T=1";
            yield return "HAVE_BLKSIZE_T=1";
            // Set to 1 here while HAVE_UWP_WINAPI_SUPPORT further down is set to 0. Changing one
            // does not change the other.
            yield return "HAVE_CLASSIC_WINAPI_SUPPORT=1";
            yield return "HAVE_CLOCK_NANOSLEEP=1";
            yield return "HAVE_CRYPT_RNG=1";
            yield return "HAVE_DEV_RANDOM=1";
            yield return "HAVE_DLADDR=1";
            yield return "HAVE_DL_LOADER=1";
            yield return "HAVE_EPOLL=1";
            yield return "HAVE_EPOLL_CTL=1";
            yield return "HAVE_EXECV=1";
            yield return "HAVE_EXECVE=1";
            yield return "HAVE_EXECVP=1";
            yield return "HAVE_FINITE=1";
            yield return "HAVE_FORK=1";
            yield return "HAVE_FSTATAT=1";
            yield return "HAVE_FSTATFS=1";
            yield return "HAVE_GETADDRINFO=1";
            yield return "HAVE_GETHOSTBYNAME=1";
            yield return "HAVE_GETHOSTBYNAME2=1";
            yield return "HAVE_GETNAMEINFO=1";
            yield return "HAVE_GETPRIORITY=1";
            yield return "HAVE_GETPROTOBYNAME=1";
            yield return "HAVE_GETRESUID=1";
            yield return "HAVE_GETRLIMIT=1";
            yield return "HAVE_GETRUSAGE=1";
            yield return "HAVE_GNUC_NORETURN=1";
            yield return "HAVE_GNUC_UNUSED=1";
            yield return "HAVE_IF_NAMETOINDEX=1";
            yield return "HAVE_INET_ATON=1";
            yield return "HAVE_INET_NTOP=1";
            yield return "HAVE_INET_PTON=1";
            yield return "HAVE_IPPROTO_IP=1";
            yield return "HAVE_IPPROTO_IPV6=1";
            yield return "HAVE_IPPROTO_TCP=1";
            yield return "HAVE_IP_MTU_DISCOVER=1";
            yield return "HAVE_IP_PKTINFO=1";
            yield return "HAVE_IP_PMTUDISC_DO=1";
            yield return "HAVE_ISFINITE=1";
            yield return "HAVE_ISINF=1";
            yield return "HAVE_KILL=1";
            yield return "HAVE_LARGE_FILE_SUPPORT=1";
            yield return "HAVE_MADVISE=1";
            yield return "HAVE_MINCORE=1";
            yield return "HAVE_MKSTEMP=1";
            yield return "HAVE_MMAP=1";
            yield return "HAVE_MOVING_COLLECTOR=1";
            yield return "HAVE_MREMAP=1";
            yield return "HAVE_MSG_NOSIGNAL=1";
            yield return "HAVE_POLL=1";
            yield return "HAVE_PRCTL=1";
            yield return "HAVE_PTHREAD_ATTR_GETSTACK=1";
            yield return "HAVE_PTHREAD_ATTR_GETSTACKSIZE=1";
            yield return "HAVE_PTHREAD_ATTR_SETSTACKSIZE=1";
            yield return "HAVE_PTHREAD_GETATTR_NP=1";
            yield return "HAVE_PTHREAD_KILL=1";
            yield return "HAVE_PTHREAD_MUTEX_TIMEDLOCK=1";
            yield return "HAVE_PTHREAD_SETNAME_NP=1";
            yield return "HAVE_READV=1";
            yield return "HAVE_REWINDDIR=1";
            yield return "HAVE_SENDFILE=1";
            yield return "HAVE_SETGROUPS=1";
            yield return "HAVE_SETPGID=1";
            yield return "HAVE_SETPRIORITY=1";
            yield return "HAVE_SETRESUID=1";
            yield return "HAVE_SIGNAL=1";
            yield return "HAVE_SIOCGIFCONF=1";
            yield return "HAVE_SOCKLEN_T=1";
            yield return "HAVE_SOL_IP=1";
            yield return "HAVE_SOL_IPV6=1";
            yield return "HAVE_SOL_TCP=1";
            yield return "HAVE_STATFS=1";
            yield return "HAVE_STRLCPY=1";
            yield return "HAVE_STRNDUP=1";
            yield return "HAVE_STRTOK_R=1";
            yield return "HAVE_STRERROR_R=1";
            yield return "HAVE_STRUCT_CMSGHDR=1";
            yield return "HAVE_STRUCT_DIRENT_D_OFF=1";
            yield return "HAVE_STRUCT_DIRENT_D_RECLEN=1";
            yield return "HAVE_STRUCT_DIRENT_D_TYPE=1";
            yield return "HAVE_STRUCT_FLOCK=1";
            yield return "HAVE_STRUCT_IOVEC=1";
            yield return "HAVE_STRUCT_IP_MREQN=1";
            yield return "HAVE_STRUCT_LINGER=1";
            yield return "HAVE_STRUCT_POLLFD=1";
            yield return "HAVE_STRUCT_SOCKADDR=1";
            yield return "HAVE_STRUCT_SOCKADDR_IN=1";
            yield return "HAVE_STRUCT_SOCKADDR_IN6=1";
            yield return "HAVE_STRUCT_SOCKADDR_STORAGE=1";
            yield return "HAVE_STRUCT_SOCKADDR_UN=1";
            yield return "HAVE_STRUCT_STAT=1";
            yield return "HAVE_STRUCT_STATFS_F_FLAGS=1";
            yield return "HAVE_STRUCT_TIMESPEC=1";
            yield return "HAVE_STRUCT_TIMEVAL=1";
            yield return "HAVE_STRUCT_TIMEZONE=1";
            yield return "HAVE_STRUCT_UTIMBUF=1";
            yield return "HAVE_SUSECONDS_T=1";
            yield return "HAVE_SYSCONF=1";
            yield return "HAVE_SYSTEM=1";
            yield return "HAVE_SYS_ZLIB=1";
            yield return "HAVE_TM_GMTOFF=1";
            yield return "HAVE_TRUNC=1";
            yield return "HAVE_TTYNAME_R=1";
            // Defined explicitly as 0 rather than left out. A plain #ifdef test still sees this
            // name as defined, and only a test of its value sees it as off.
            yield return "HAVE_UWP_WINAPI_SUPPORT=0";
            yield return "HAVE_VISIBILITY_HIDDEN=1";
            yield return "HAVE_VSNPRINTF=1";
            yield return "HAVE_WRITEV=1";
            yield return "HAVE_ZLIB=1";
            // The escaped quotes are kept in the value, so the macro expands to a C string literal
            // rather than a bare token.
            yield return "LT_OBJDIR=\".libs/\"";
            yield return "MONO_XEN_OPT=1";
            // Like HAVE_UWP_WINAPI_SUPPORT, this is defined with value 0, not omitted. Code that
            // checks only whether the name exists will still see it.
            yield return "MONO_ZERO_LEN_ARRAY=0";
            // Hexadecimal values are passed through as text. The C compiler, not this code, reads
            // them as numbers.
            yield return "PAGE_SIZE=0x1000";
            yield return "_POSIX_PATH_MAX=256";
            yield return "PLATFORM_IS_LITTLE_ENDIAN=1";
            // The value is another macro name, not a number. The preprocessor replaces S_IWRITE
            // with S_IWUSR, so S_IWUSR must be defined by a header the C sources include.
            yield return "S_IWRITE=S_IWUSR";
            yield return "USE_GCC_ATOMIC_OPS=1";
            // From here the entries name system headers. A value of 1 tells the C sources that the
            // corresponding header can be included.
            yield return "HAVE_DLFCN_H=1";
            yield return "HAVE_GETOPT_H=1";
            yield return "HAVE_INTTYPES_H=1";
            yield return "HAVE_MEMORY_H=1";
            yield return "HAVE_PWD_H=1";
            yield return "HAVE_STDINT_H=1";
            yield return "HAVE_STDLIB_H=1";
            yield return "HAVE_STRINGS_H=1";
            yield return "HAVE_STRING_H=1";
            yield return "HAVE_SYS_RESOURCE_H=1";
            yield return "HAVE_SYS_SELECT_H=1";
            yield return "HAVE_SYS_STAT_H=1";
            yield return "HAVE_SYS_TIME_H=1";
            yield return "HAVE_SYS_TYPES_H=1";
            yield return "HAVE_SYS_WAIT_H=1";
            yield return "HAVE_UNISTD_H=1";
            yield return "HAVE_ALLOCA_H=1";
            yield return "HAVE_ARPA_INET_H=1";
            yield return "HAVE_ASM_SIGCONTEXT_H=1";
            yield return "HAVE_DIRENT_H=1";
            yield return "HAVE_DLFCN_H=1";
            yield return "HAVE_ELF_H=1";
            yield return "HAVE_GRP_H=1";
            yield return "HAVE_INTTYPES_H=1";
            yield return "HAVE_LINK_H=1";
            yield return "HAVE_LINUX_MAGIC_H=1";
            yield return "HAVE_LINUX_NETLINK_H=1";
            yield return "HAVE_LINUX_RTC_H=1";
            yield return "HAVE_LINUX_RTNETLINK_H=1";
            yield return "HAVE_MEMORY_H=1";
            yield return "HAVE_NETDB_H=1";
            yield return "HAVE_NETINET_IN_H=1";
            yield return "HAVE_NETINET_TCP_H=1";
            yield return "HAVE_NET_IF_H=1";
            yield return "HAVE_PATHCONF_H=1";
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
            yield return "HAVE_SYS_EPOLL_H=1";
            yield return "HAVE_SYS_INOTIFY_H=1";
            yield return "HAVE_SYS_IOCTL_H=1";
            yield return "HAVE_SYS_IPC_H=1";
            yield return "HAVE_SYS_MMAN_H=1";
            yield return "HAVE_SYS_MOUNT_H=1";
            yield return "HAVE_SYS_PARAM_H=1";
            yield return "HAVE_SYS_POLL_H=1";
            yield return "HAVE_SYS_PRCTL_H=1";
            yield return "HAVE_SYS_RESOURCE_H=1";
            yield return "HAVE_SYS_SELECT_H=1";
            yield return "HAVE_SYS_SENDFILE_H=1";
            yield return "HAVE_SYS_SOCKET_H=1";
            yield return "HAVE_SYS_STATFS_H=1";
            yield return "HAVE_SYS_STAT_H=1";
            yield return "HAVE_SYS_SYSCALL_H=1";
            yield return "HAVE_SYS_TIME_H=1";
            yield return "HAVE_SYS_TYPES_H=1";
            yield return "HAVE_SYS_UIO_H=1";
            yield return "HAVE_SYS_UN_H=1";
            yield return "HAVE_SYS_USER_H=1";
            yield return "HAVE_SYS_UTIME_H=1";
            yield return "HAVE_SYS_UTSNAME_H=1";
            yield return "HAVE_SYS_WAIT_H=1";
            yield return "HAVE_TERMIOS_H=1";
            yield return "HAVE_UCONTEXT_H=1";
            yield return "HAVE_UNISTD_H=1";
            yield return "HAVE_UNWIND_H=1";
            yield return "HAVE_USR_INCLUDE_MALLOC_H=1";
            yield return "HAVE_UTIME_H=1";
            yield return "HAVE_WCHAR_H=1";
            // The last entry yielded. Anything added after it still comes after all
            // processor-specific and base defines.
            yield return "STDC_HEADERS=1";
        }
    }
}
