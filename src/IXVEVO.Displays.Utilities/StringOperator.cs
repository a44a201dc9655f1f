using System.IO;

namespace IXVEVO.Displays.Utilities
{
    /// <summary>
    /// StringOperator class provides the string operations shared by the displays' libraries.
    /// </summary>
    public static class StringOperator
    {
        public static string CreatePath(string filePath, string fileName)
        {
            // If fileName is rooted, Path.Combine returns it alone and filePath is dropped.
            return Path.Combine(filePath, fileName);
        }
    }
}
