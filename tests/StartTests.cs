/*
 * Boots a new game and checks that it reaches ready, goes to the comic scene first, loads the data
 * model, starts in English and writes a save file under the data folder. Spending is refused for a
 * currency id that does not exist and for one unit more than the balance, leaving coins unchanged.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewGameBootsThroughTheSplashIntoTheComicAndSaves()
    {
        GameWorld.Boot();
        Assert.True(Singleton<InitializationManager>.Instance.IsReady());
        Assert.Equal("ComicScene", GameWorld.FirstScene);
        Assert.NotNull(Singleton<DAO>.Instance.GetDatamodel());
        Assert.Equal("English", LocalizationManager.Instance.GetCurrentLanguage());
        Assert.True(File.Exists(Path.Combine(GameWorld.DataDir, "heolcr.srm")));
    }

    [Fact]
    public void SpendingRefusesAnUnknownCurrencyAndAShortBalance()
    {
        PlayerManager pm = GameWorld.Player;
        int coins = pm.GetInGameCurrencyAmount("COIN");
        Assert.False(pm.SpendInGameCurrency("NO_SUCH_CURRENCY", 1));
        Assert.False(pm.SpendInGameCurrency("COIN", coins + 1));
        Assert.Equal(coins, pm.GetInGameCurrencyAmount("COIN"));
    }
}
