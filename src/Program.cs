/*
 * The program's start. It reads the build asked for from the command line, then either wraps the
 * base IL2CPP output description in the platform's own and prints what it would compile and link,
 * or finds the platform's support class and prints the C++ toolchain it makes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NiceIO;
using Unity.IL2CPP.Building.BuildDescriptions;
using Unity.IL2CPP.Building.Platforms;
using Unity.IL2CPP.Building.ToolChains;
using Unity.IL2CPP.Common;

namespace Unity.IL2CPP.Building.BuildMethods
{
    /// <summary>
    /// Exit codes: 0 when the results are printed; 2 when the request doesn't parse or lacks an
    /// option its path needs; 1 when no support class claims the platform, or when a
    /// NotSupportedException or DirectoryNotFoundException is caught.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The bracketed tail lists the options that only the Android, MacOSX and WindowsDesktop
        /// path reads, and that path requires all three of them.
        /// </summary>
        const string Usage = "usage: --platform=Android|MacOSX|WindowsDesktop|Tizen|iOS --architecture=x86|x64|ARMv7|ARM64"
            + " [--configuration=Debug|Release] [--treat-warnings-as-errors] [--tool-chain-path=DIR]"
            + " [--runtime=None|LibMono --source-dir=DIR --mono-source-dir=DIR (Android, MacOSX, WindowsDesktop)]";

        /// <summary>
        /// Except compares with the default string equality, which is ordinal. Any option key not
        /// spelled exactly as one of these, such as "--Platform", sends the run to the usage text.
        /// </summary>
        static readonly string[] s_OptionNames = { "--platform", "--architecture", "--configuration", "--treat-warnings-as-errors", "--tool-chain-path", "--runtime", "--source-dir", "--mono-source-dir" };

        /// <summary>
        /// Matched by exact Name, so "--platform=android" finds nothing and gives exit code 2.
        /// </summary>
        static readonly RuntimePlatform[] s_Platforms =
        {
            new AndroidRuntimePlatform(), new MacOSXRuntimePlatform(), new WindowsDesktopRuntimePlatform(), new TizenRuntimePlatform(), new iOSRuntimePlatform()
        };

        /// <summary>
        /// Keys are the command-line spellings. The same table is read in reverse when the chosen
        /// architecture is printed.
        /// </summary>
        static readonly Dictionary<string, Architecture> s_Architectures = new Dictionary<string, Architecture>
        {
            { "x86", new x86Architecture() },
            { "x64", new x64Architecture() },
            { "ARMv7", new ARMv7Architecture() },
            { "ARM64", new ARM64Architecture() },
        };

        internal static int Main(string[] args)
        {
            // An option given twice takes its last value.
            var options = new Dictionary<string, string>();
            // Split with a count of 2 keeps any further '=' in the value, so "--source-dir=a=b"
            // gives "a=b". A bare flag such as "--treat-warnings-as-errors" gets "", and a
            // repeated key overwrites the earlier value.
            foreach (var parts in args.Select(arg => arg.Split('=', 2)))
                options[parts[0]] = parts.Length > 1 ? parts[1] : "";
            // GetValueOrDefault gives null when --platform is absent, and no Name is null, so
            // platform is then null.
            var platform = s_Platforms.FirstOrDefault(p => p.Name == options.GetValueOrDefault("--platform"));
            // Debug stays the value unless --configuration is given. Parsing is case-sensitive, so
            // "release" is refused.
            var configuration = BuildConfiguration.Debug;
            // The || chain stops at the first failure, and each later test runs only when the
            // earlier ones pass. Getting past this if therefore means architecture was found.
            if (options.Keys.Except(s_OptionNames).Any() || platform == null
                || !s_Architectures.TryGetValue(options.GetValueOrDefault("--architecture", ""), out var architecture)
                || (options.TryGetValue("--configuration", out var configurationName) && !Enum.TryParse(configurationName, false, out configuration)))
                return PrintUsage();

            // An absent --tool-chain-path becomes a path made from "". The Tizen tests show that
            // it prints as an empty string.
            var buildingOptions = new BuildingOptions
            {
                Architecture = architecture,
                Configuration = configuration,
                TreatWarningsAsErrors = options.ContainsKey("--treat-warnings-as-errors"),
                ToolChainPath = new NPath(options.GetValueOrDefault("--tool-chain-path", ""))
            };

            try
            {
                if (platform is AndroidRuntimePlatform || platform is MacOSXRuntimePlatform || platform is WindowsDesktopRuntimePlatform)
                {
                    // The runtime name is parsed case-sensitively. Both source folders are
                    // required even with None, because the base description takes them either way.
                    if (!Enum.TryParse(options.GetValueOrDefault("--runtime", ""), false, out RuntimeBuildType runtimeLibrary)
                        || !options.TryGetValue("--source-dir", out var sourceDir) || !options.TryGetValue("--mono-source-dir", out var monoSourceDir))
                        return PrintUsage();

                    // The base is built first and then handed to the platform's description, which
                    // takes over its folders, architecture and runtime library.
                    var baseDescription = new IL2CPPOutputBuildDescription(new NPath(sourceDir), new NPath(monoSourceDir), buildingOptions.Architecture, runtimeLibrary);
                    IL2CPPOutputBuildDescription description;
                    if (platform is AndroidRuntimePlatform)
                        description = new AndroidCppRunnerBuildDescription(baseDescription);
                    else if (platform is MacOSXRuntimePlatform)
                        description = new MacOSXIL2CPPOutputBuildDescription(baseDescription);
                    else
                        description = new WindowsDesktopIL2CPPOutputBuildDescription(baseDescription);

                    // SourceFiles walks the folders only as Print enumerates them. A missing
                    // folder therefore throws DirectoryNotFoundException after the "Source files:"
                    // heading is already written, and the handler below turns it into exit code 1.
                    Print("Source files", description.SourceFiles);
                    Print("Defines", description.Defines);
                    Print("Compiler flags", description.AdditionalCompilerFlags);
                    Print("Linker flags", description.AdditionalLinkerFlags);
                    Print("Static libraries", description.StaticLibraries);
                    return 0;
                }

                var platformSupport = PlatformSupport.For(platform);
                if (platformSupport == null)
                {
                    Console.Error.WriteLine($"No platform support claims {platform.Name}.");
                    return 1;
                }

                // The requested architecture is replaced before the toolchain is made. The mapping
                // can throw NotSupportedException, for Tizen with x64 for example, which ends in
                // exit code 1.
                buildingOptions.Architecture = platformSupport.GetSupportedArchitectureOfSameBitness(buildingOptions.Architecture);
                var toolChain = platformSupport.MakeCppToolChain(buildingOptions);
                Print("Toolchain", new[] { toolChain.GetType().Name });
                // The architecture's command-line name is found by comparing types, not instances,
                // so an architecture object the support class made still maps to its key.
                Print("Architecture", new[] { s_Architectures.First(a => a.Value.GetType() == toolChain.Architecture.GetType()).Key });
                Print("Configuration", new[] { toolChain.BuildConfiguration });
                Print("Treat warnings as errors", new[] { toolChain.TreatWarningsAsErrors });
                // Only the Tizen toolchain carries a path, so other toolchains print no such
                // heading.
                if (toolChain is TizenToolChain tizenToolChain)
                    Print("Toolchain path", new[] { tizenToolChain.ToolChainPath });
                return 0;
            }
            catch (Exception e) when (e is NotSupportedException || e is DirectoryNotFoundException)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }

        static int PrintUsage()
        {
            Console.Error.WriteLine(Usage);
            return 2;
        }

        /// <summary>
        /// The heading on a line of its own, then each item indented on a line of its own.
        /// </summary>
        static void Print<T>(string heading, IEnumerable<T> items)
        {
            Console.WriteLine(heading + ":");
            // Concatenation prints each item's ToString: enum names, True or False, and path
            // strings.
            foreach (var item in items)
                Console.WriteLine("  " + item);
        }
    }
}
