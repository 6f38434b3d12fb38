using System.Linq;

namespace Aves.Net.Tools.SDK.Core
{
    public static class PathsUtils
    {
        /// <summary>
        /// Unisce le parti con il separatore di Windows, senza raddoppiarlo
        /// </summary>
        public static string CombineWinPath(params string[] paths)
        {
            return paths[0].TrimEnd('\\', '/') + string.Concat(paths.Skip(1).Select(path => "\\" + path.Trim('\\', '/')));
        }
    }
}
