using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests {
    [Fact]
    public void Job01_LaunchShowsMainMenu() {
        using (GameHost game = new GameHost()) {
            game.Wait(1f);
            string[] buttons = Object.FindObjectsOfType<tk2dUIItem>().Where(i => i.IsTouchable).Select(i => i.name).ToArray();
            Assert.Contains("PlayButton", buttons);
            Assert.Contains("SettingsButton", buttons);
            Assert.Contains("LeaderboardButton", buttons);
            Assert.Contains("AchievementsButton", buttons);
        }
    }
}
