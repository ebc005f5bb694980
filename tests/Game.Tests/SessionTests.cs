using UnityEngine;
using Xunit;

public class SessionTests : GameTest
{
    [Fact]
    public void GuestLoginRunsTheDataChainToTheLobby()
    {
        GuestLoginToLobby();

        AccountManager account = AccountManager.Instance;
        var user = Server.UserByToken(account.token);
        Assert.NotNull(user);
        Assert.Equal(user.coins, account.credit);
        Assert.Equal(user.level, account.level);
        Assert.True(SlotMachineManager.Instance.numberOfMachines > 0);
    }
}
