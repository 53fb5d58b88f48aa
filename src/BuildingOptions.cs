/*
 * What a build is asked for on the command line: the target architecture, the configuration,
 * whether warnings fail the build, and where the platform's toolchain lies.
 */
using NiceIO;
using Unity.IL2CPP.Common;

namespace Unity.IL2CPP.Building
{
    enum BuildConfiguration
    {
        Debug,
        Release
    }

    class BuildingOptions
    {
        public Architecture Architecture { get; set; }
        public BuildConfiguration Configuration { get; set; }
        public bool TreatWarningsAsErrors { get; set; }
        public NPath ToolChainPath { get; set; }
    }
}
