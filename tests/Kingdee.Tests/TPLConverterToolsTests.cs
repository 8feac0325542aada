/*
 * Checks that XmlStrConvert turns &, <, >, ' and " into XML entities and returns an empty string
 * for null.
 */
using Kingdee.ECP.KODataConverter;
using Xunit;

namespace Kingdee.Tests
{
    public class TPLConverterToolsTests
    {
        [Fact]
        public void XmlStrConvert_EscapesMarkupForTheWarehouseXml()
        {
            Assert.Equal("A&amp;B &lt;x&gt; &apos;q&apos; &quot;d&quot;", TPLConverterTools.XmlStrConvert("A&B <x> 'q' \"d\""));
            Assert.Equal(string.Empty, TPLConverterTools.XmlStrConvert(null));
        }
    }
}
