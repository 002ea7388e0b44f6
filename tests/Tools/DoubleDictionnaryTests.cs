using Tools.Collection;
using Xunit;

namespace Tests.Tools
{
    public class DoubleDictionnaryTests
    {
        [Fact]
        public void Placeholder() { Assert.True(true); }
    }
}
