using FluorineFx.Mapping;
using Xunit;

namespace Tests
{
    [RpcObject("remote.Order")]
    public class LocalOrder { }

    public class Unmarked { }

    public class AttributedTypeMapperTests
    {
        [Fact]
        public void RequestsMapLocalToRemoteAndResponsesBack()
        {
            AttributedTypeMapper.RegisterRequestType<LocalOrder>();
            AttributedTypeMapper.RegisterResponseType<LocalOrder>();
            Assert.Equal("remote.Order", AttributedTypeMapper.MapRequestType(typeof(LocalOrder).FullName));
            Assert.Equal(typeof(LocalOrder).FullName, AttributedTypeMapper.MapResponseType("remote.Order"));
        }

        [Fact]
        public void UnregisteredAndUnmarkedNamesPassThrough()
        {
            AttributedTypeMapper.RegisterRequestType<Unmarked>();
            Assert.Equal(typeof(Unmarked).FullName, AttributedTypeMapper.MapRequestType(typeof(Unmarked).FullName));
            Assert.Equal("never.Registered", AttributedTypeMapper.MapResponseType("never.Registered"));
        }

        [Fact]
        public void FlexArrayCollectionIsPreloaded()
        {
            Assert.Equal("FluorineFx.AMF3.ArrayCollection", AttributedTypeMapper.MapResponseType("flex.messaging.io.ArrayCollection"));
        }
    }
}
