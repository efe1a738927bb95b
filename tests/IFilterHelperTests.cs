namespace JalveVex.Gears.Tests
{
    using System;
    using System.IO;
    using Xunit;

    /// <summary>
    /// Tests the public <see cref="JalveVex.Gears.IFilterHelper"/> surface.
    /// </summary>
    public class IFilterHelperTests
    {
        /// <summary>
        /// No input without an extension is reported as supported.
        /// </summary>
        [Fact]
        public void IsSupportedAnswersFalseWithoutExtension()
        {
            Assert.False(IFilterHelper.IsSupported((string)null));
            Assert.False(IFilterHelper.IsSupported(""));
            Assert.False(IFilterHelper.IsSupported(new FileInfo(Path.Combine(Path.GetTempPath(), "README"))));
        }

        /// <summary>
        /// Every GetText overload returns null for a file that no filter takes.
        /// </summary>
        [Fact]
        public void GetTextReturnsNullForUnfilteredFile()
        {
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".nofilter");
            File.WriteAllText(fileName, "some text");
            try
            {
                FileInfo fileInfo = new FileInfo(fileName);
                Assert.Null(IFilterHelper.GetText(fileName));
                Assert.Null(IFilterHelper.GetText(fileName, ".nofilter"));
                Assert.Null(IFilterHelper.GetText(fileInfo));
                Assert.Null(IFilterHelper.GetText(fileInfo, ".nofilter"));
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        /// <summary>
        /// An invalid path throws instead of returning null.
        /// </summary>
        [Fact]
        public void GetTextThrowsForInvalidPath()
        {
            Assert.Throws<ArgumentException>(() => IFilterHelper.GetText("bad\0name.txt"));
        }
    }
}
