/*
 * The C++ toolchains a platform support class makes. They hold what they were made with and run
 * no compiler themselves.
 */
using NiceIO;
using Unity.IL2CPP.Common;

namespace Unity.IL2CPP.Building.ToolChains
{
    abstract class CppToolChain
    {
        public Architecture Architecture { get; }
        public BuildConfiguration BuildConfiguration { get; }
        public bool TreatWarningsAsErrors { get; }

        protected CppToolChain(Architecture architecture, BuildConfiguration buildConfiguration, bool treatWarningsAsErrors)
        {
            Architecture = architecture;
            BuildConfiguration = buildConfiguration;
            TreatWarningsAsErrors = treatWarningsAsErrors;
        }
    }

    class TizenToolChain : CppToolChain
    {
        /// <summary>
        /// The Tizen SDK's toolchain folder; empty when none was given.
        /// </summary>
        public NPath ToolChainPath { get; }

        public TizenToolChain(Architecture architecture, BuildConfiguration buildConfiguration, bool treatWarningsAsErrors, NPath toolChainPath) : base(architecture, buildConfiguration, treatWarningsAsErrors)
        {
            ToolChainPath = toolChainPath;
        }
    }

    class iOSClangToolChain : CppToolChain
    {
        public iOSClangToolChain(Architecture architecture, BuildConfiguration buildConfiguration, bool treatWarningsAsErrors) : base(architecture, buildConfiguration, treatWarningsAsErrors)
        {
        }
    }
}
