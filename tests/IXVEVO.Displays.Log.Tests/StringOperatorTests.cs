/*
 * Checks that CreatePath joins a folder and a file name with the platform's directory separator.
 */
using System.IO;
using IXVEVO.Displays.Utilities;
using Xunit;

namespace IXVEVO.Displays.Log.Tests
{
    public class StringOperatorTests
    {
        [Fact]
        public void CreatePath_JoinsTheFolderAndTheFileName()
        {
            Assert.Equal("logs" + Path.DirectorySeparatorChar + "app.log", StringOperator.CreatePath("logs", "app.log"));
        }
    }
}
