using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class HostTests
{
    [Fact]
    public void HostedRoomOfFiveReachesTheRoleReveal()
    {
        Play.Host(5);
        Play.NameAll("Ann", "Bob", "Cat", "Dan", "Eve");
        Assert.Equal("serverStartCanvas", Play.Screen);
        Play.Start();
        Assert.Equal("preRoleRevealCanvas", Play.Screen);
    }
}
