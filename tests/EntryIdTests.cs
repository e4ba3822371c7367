/*
 * Checks that MapiBinaryPropValToString turns bytes into uppercase hex, and turns null or non-byte
 * input into an empty string.
 */
using teldeRa;
using Xunit;

namespace teldeRa.Tests
{
    public class EntryIdTests
    {
        [Fact]
        public void BinaryEntryIdBecomesUpperHexAndBadValuesBecomeEmpty()
        {
            // Each byte gives two digits with its leading zero kept, so 0x0A becomes 0A and three
            // bytes make six characters.
            Assert.Equal("000AFF", MAPIFunctions.MapiBinaryPropValToString(new byte[] { 0x00, 0x0A, 0xFF }));
            Assert.Equal(string.Empty, MAPIFunctions.MapiBinaryPropValToString(null));
            Assert.Equal(string.Empty, MAPIFunctions.MapiBinaryPropValToString("not bytes"));
        }
    }
}
