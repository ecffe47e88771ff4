/*
 * Returns ..\ repeated once for each separator, either slash kind, that pathB has beyond pathA:
 * twice for a/b against a/b/c/d, and empty when pathB has no more.
 */
using System.Linq;

namespace VallaTo.Common
{
    public static class PELRIVIKFileSystemHelper
    {
        public static string GetPathRelativePathTo(string pathA, string pathB)
        {
            var result = string.Empty;
            var pathADelimiters = pathA.Count(c => c=='/' || c=='\\');
            var pathBDelimiters = pathB.Count(c => c=='/' || c=='\\');

            for(var i=0; i<pathBDelimiters-pathADelimiters; i++)
            {
                result += @"..\";
            }

            return result;
        }
    }
}
