/*
 * Stand-in for the NiceIO library's NPath, which no package registry here serves. It holds only the
 * members this program calls, each doing the real work on the file system through System.IO.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NiceIO
{
    /// <summary>
    /// A file or folder path, kept as the string it was made from.
    /// </summary>
    public class NPath
    {
        readonly string m_Path;

        public NPath(string path)
        {
            m_Path = path;
        }

        public NPath Combine(string append)
        {
            return new NPath(Path.Combine(m_Path, append));
        }

        public string FileName => Path.GetFileName(m_Path);

        /// <summary>
        /// The files in this folder whose names match the wildcard pattern (* and ?), and with
        /// recurse those in every folder below it too. A missing folder throws when enumerated.
        /// </summary>
        public IEnumerable<NPath> Files(string filter, bool recurse)
        {
            var option = recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            return Directory.EnumerateFiles(m_Path, filter, option).Select(f => new NPath(f));
        }

        /// <summary>
        /// True only when the last extension is exactly the one given, with or without its dot:
        /// foo.asm has the extension asm, foo.asmx does not.
        /// </summary>
        public bool HasExtension(string extension)
        {
            return string.Equals(Path.GetExtension(m_Path), "." + extension.TrimStart('.'), StringComparison.Ordinal);
        }

        public override string ToString()
        {
            return m_Path;
        }
    }
}
