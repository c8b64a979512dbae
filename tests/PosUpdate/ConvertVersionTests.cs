/*
 * Checks that ConvertVersion packs four version parts into one 64-bit number, 16 bits per part.
 */
using PosUpdate;
using Xunit;

namespace Tests.PosUpdate
{
    public class ConvertVersionTests
    {
        [Fact]
        public void EachFieldTakesSixteenBits()
        {
            Assert.Equal(0x0001000200030004UL, new InstallPackage().ConvertVersion("1.2.3.4"));
        }

    }
}
