using Sticky.Utils;
using Uncle;
using Xunit;

namespace Scripts.Tests
{
    public class ServicesTests : EngineTest
    {
        [Fact]
        public void LocatorBuildsEachServiceOnceThroughItsFactory()
        {
            var configuration = Get<ConfigurationService>();

            Assert.Same(configuration, Get<ConfigurationService>());
            Assert.Equal("LASERCUTTER", configuration.GetConfiguration<UncleConfiguration>().LaserCutterCode);
        }
    }
}
