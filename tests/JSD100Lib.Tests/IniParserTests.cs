/*
 * Reads Data/BiampDefault.ini, relative to the working directory, through IniParser's typed
 * getters, which look up a key within a named section. A file that cannot be opened fails in the
 * constructor with JSDIOException.
 */
using System.Collections.Generic;
using System.IO;
using JSD100Lib.Model;
using Xunit;

namespace JSD100Lib.Tests
{
    public class IniParserTests
    {
        private static readonly string LibraryFile = Path.Combine("Data", "BiampDefault.ini");

        [Fact]
        public void ReadsEachKeyFromItsOwnSection()
        {
            IniParser parser = new IniParser(LibraryFile);

            Assert.Equal(2, parser.GetIntSetting("Model", "Bands"));
            Assert.Equal(0.707, parser.GetDoubleSetting("HP Filter", "HPQ"));
            Assert.Equal(500, parser.GetIntSetting("Low Band", "LPFreq"));
            Assert.Equal(-1.5, parser.GetDoubleSetting("Low Band", "Gain"));
            Assert.Equal(-6.0, parser.GetDoubleSetting("High Band", "Gain"));
            // The section and key are given here in lower case yet still match, so lookup ignores
            // case.
            Assert.Equal(1.25, parser.GetDoubleSetting("high band", "delay"));
            // A key that is not found throws KeyNotFoundException rather than returning a default.
            Assert.Throws<KeyNotFoundException>(() => parser.GetIntSetting("Low Band", "HEQFreq"));
        }

        [Fact]
        public void AFileThatCannotBeOpenedIsReported()
        {
            JSDIOException ex = Assert.Throws<JSDIOException>(() => new IniParser(Path.Combine("Data", "Missing.ini")));
            Assert.Equal("Could Not Open Library File.", ex.Message);
        }
    }
}
