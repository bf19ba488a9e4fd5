using DrabeTia.Resources;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DrabeTia.Tests
{
    // The default configs that the chips panel and the watch-list groups fall back to are served from the embedded files.
    public class ResourcesTests
    {
        [Fact]
        public void DefaultConfigs_ReadEmbeddedFiles()
        {
            var chips = JObject.Parse(DefaultConfigs.Chips);
            Assert.Equal(6, ((JArray)chips["NearCosts"]).Count);
            Assert.Equal(6, ((JArray)chips["FarCosts"]).Count);
            Assert.True((bool)JObject.Parse(DefaultConfigs.SelfBlock)["AddNewItemToTop"]);
            Assert.False(string.IsNullOrWhiteSpace(Documents.JetonTip));
        }
    }
}
