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

        [Theory]
        [InlineData("2.9.0.0", "2.10.0.0")]
        [InlineData("1.65535.0.0", "2.0.0.0")]
        [InlineData("2.1.0.0", "2.1.0.1")]
        public void LaterVersionConvertsToALargerNumber(string older, string newer)
        {
            var install = new InstallPackage();
            Assert.True(install.ConvertVersion(older) < install.ConvertVersion(newer));
        }
    }
}
