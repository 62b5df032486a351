using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Examples;
using Faster.Entity;
using Xunit;

namespace Tests
{
    public class ServicesAndEntitiesTests
    {
        [Fact]
        public void GetComputerStatsRunsThroughTheRemotingHost()
        {
            Hashtable stats = (Hashtable)RemotingHost.Invoke("ServiceLibrary", "ServiceLibrary.ComputerInfoService", "GetComputerStats");
            Assert.Equal(System.Environment.OSVersion.ToString(), stats["os"]);
            Assert.Equal(System.Environment.Version.ToString(), stats["clr"]);
            Assert.EndsWith(" :Hours", (string)stats["uptime"]);
        }

        [Fact]
        public void PlantsCompareByIdAlsoAfterAnXmlRoundTrip()
        {
            PlantInfo plant = new PlantInfo { PlantID = 5, PlantName = "fern", PlantHP = 3 };
            Assert.True(plant.Equals(new PlantInfo { PlantID = 5, PlantHP = 9 }));
            Assert.False(plant.Equals(new PlantInfo { PlantID = 6 }));
            Assert.False(plant.Equals(null));

            XmlSerializer serializer = new XmlSerializer(typeof(PlantInfo));
            StringWriter xml = new StringWriter();
            serializer.Serialize(xml, plant);
            PlantInfo copy = (PlantInfo)serializer.Deserialize(new StringReader(xml.ToString()));
            Assert.Null(copy.PlantName);
            Assert.Contains(copy, new List<PlantInfo> { new PlantInfo { PlantID = 1 }, plant });
        }

        [Fact]
        public void UsersCompareByUserId()
        {
            UserInfo user = new UserInfo { UserID = 3000000000L, UserName = "a" };
            Assert.True(user.Equals(new UserInfo { UserID = 3000000000L, UserName = "b" }));
            Assert.False(user.Equals(new UserInfo { UserID = 3 }));
            Assert.False(user.Equals(null));
        }
    }
}
