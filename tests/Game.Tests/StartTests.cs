/*
 * Checks that the game is at the home screen, the coin label shows the player's coins, and a
 * positive user id and data file exist.
 */
using System.IO;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void Start_LoadsData_LogsIn_AndShowsHome()
    {
        Assert.True(AtHome(), Screen());
        Assert.Contains("UI/ViewTitle/coin/value \"" + Player.Coin + "\"", Screen());
        Assert.True(DataHelper.LoadInt("TallaRen_USERID") > 0);
        Assert.True(File.Exists(Path.Combine(GameFixture.DataDir, "tallaren.json")));
    }
}
