/*
 * Describes how to compile the C++ that IL2CPP generated, and with the LibMono runtime library the
 * Mono runtime's own sources beside it. Platform descriptions wrap one of these through the copy
 * constructor and override its hooks; the public results below are what the rest of the program
 * reads, and every hook reaches them.
 */
using System.Collections.Generic;
using System.Linq;
using NiceIO;
using Unity.IL2CPP.Common;

namespace Unity.IL2CPP.Building.BuildDescriptions
{
    enum RuntimeBuildType
    {
        /// <summary>
        /// No Mono runtime is built with the generated code.
        /// </summary>
        None,
        LibMono
    }

    class IL2CPPOutputBuildDescription
    {
        readonly NPath _sourceDirectory;
        protected readonly Architecture _architecture;
        protected readonly RuntimeBuildType _runtimeLibrary;

        protected NPath MonoSourceDir { get; }

        public IL2CPPOutputBuildDescription(NPath sourceDirectory, NPath monoSourceDir, Architecture architecture, RuntimeBuildType runtimeLibrary)
        {
            _sourceDirectory = sourceDirectory;
            MonoSourceDir = monoSourceDir;
            _architecture = architecture;
            _runtimeLibrary = runtimeLibrary;
        }

        /// <summary>
        /// Takes over everything the given description was made with.
        /// </summary>
        protected IL2CPPOutputBuildDescription(IL2CPPOutputBuildDescription buildDescription)
            : this(buildDescription._sourceDirectory, buildDescription.MonoSourceDir, buildDescription._architecture, buildDescription._runtimeLibrary)
        {
        }

        /// <summary>
        /// The generated sources, then the Mono ones when the runtime library is LibMono.
        /// </summary>
        public IEnumerable<NPath> SourceFiles
        {
            get
            {
                var sourceFiles = SourceFilesIn(_sourceDirectory);
                return _runtimeLibrary == RuntimeBuildType.LibMono ? sourceFiles.Concat(MonoSourceFiles()) : sourceFiles;
            }
        }

        /// <summary>
        /// The preprocessor defines; only a LibMono build has any, those of the Mono sources.
        /// </summary>
        public IEnumerable<string> Defines => _runtimeLibrary == RuntimeBuildType.LibMono ? MonoDefines() : Enumerable.Empty<string>();

        public IEnumerable<NPath> StaticLibraries => _runtimeLibrary == RuntimeBuildType.LibMono ? LibMonoStaticLibraries : Enumerable.Empty<NPath>();

        public virtual IEnumerable<string> AdditionalCompilerFlags => Enumerable.Empty<string>();

        public virtual IEnumerable<string> AdditionalLinkerFlags => Enumerable.Empty<string>();

        protected virtual IEnumerable<NPath> LibMonoStaticLibraries => Enumerable.Empty<NPath>();

        /// <summary>
        /// The C and C++ files in the given folders and every folder below them.
        /// </summary>
        public virtual IEnumerable<NPath> SourceFilesIn(params NPath[] foldersToGlob)
        {
            return foldersToGlob.SelectMany(folder => folder.Files("*", true)).Where(f => f.HasExtension("c") || f.HasExtension("cpp"));
        }

        /// <summary>
        /// The sources of the Mono runtime's own folders; platforms filter these and add to them.
        /// </summary>
        protected virtual IEnumerable<NPath> MonoSourceFiles()
        {
            return SourceFilesIn(new[] { "mono/eglib", "mono/metadata", "mono/mini", "mono/sgen", "mono/utils" }.Select(MonoSourceDir.Combine).ToArray());
        }

        protected virtual IEnumerable<string> MonoDefines()
        {
            return Enumerable.Empty<string>();
        }
    }
}
