using System.IO;
using System.Reflection;

namespace AcRenameBlockBySELVETIX.AssemblyInfo
{
    /// <summary>
    /// What the plug-in's assembly says of itself.
    /// </summary>
    public class AssemblyInfo
    {
        private readonly Assembly _Assembly = typeof(AssemblyInfo).Assembly;

        public string Title
        {
            get { return _Assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? _Assembly.GetName().Name; }
        }

        /// <summary>
        /// The folder that holds the assembly, with its trailing separator.
        /// </summary>
        public string Folder
        {
            get { return Path.GetDirectoryName(_Assembly.Location) + Path.DirectorySeparatorChar; }
        }

        /// <summary>
        /// The assembly's file name without its extension.
        /// </summary>
        public string FileBaseName
        {
            get { return Path.GetFileNameWithoutExtension(_Assembly.Location); }
        }
    }
}
