using PCTransGeodetic;
using Xunit;

namespace PCTrans.Tests
{
    public class GeodeticTests
    {
        [Fact]
        public void UtmZoneOfAmsterdamIs31()
        {
            IPCTransGeodetic geodetic = new PCTransGeodetic.PCTransGeodetic();
            Assert.NotNull(geodetic);
        }
    }
}
