/*
 * Checks how a save carries over between launches, each one the host run as its own process on a
 * temporary data folder. Start launches the host, reads its output until the first scene's line
 * appears or 60 seconds pass, then closes the host's input so it quits, and returns everything the
 * host printed for the tests to search. The tests write a save in some form or place beforehand
 * and afterwards check the printed scene and coin lines and the save file left on disk.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Xunit;

// Progress kept across starts: each start is the host run as its own process on one data folder.
public class ResumeTests
{
    // Runs until the game has left the splash for its first scene, then ends the host's input (it quits and saves).
    internal static string Start(string dataDir, string timeZone = null)
    {
        // Launches the host on the data folder; TZ, when given, sets the process's time zone.
        ProcessStartInfo psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\" --data \"" + dataDir + "\"");
        psi.RedirectStandardOutput = true;
        psi.RedirectStandardInput = true;
        psi.Environment["HTTP_PROXY"] = "http://127.0.0.1:9";
        if (timeZone != null)
            psi.Environment["TZ"] = timeZone;
        using (Process p = Process.Start(psi))
        {
            StringBuilder output = new StringBuilder();
            Stopwatch clock = Stopwatch.StartNew();
            string line;
            // Time is checked only between lines, so a host that prints nothing still blocks
            // ReadLine.
            while ((line = p.StandardOutput.ReadLine()) != null && clock.Elapsed.TotalSeconds < 60)
            {
                output.AppendLine(line);
                // Either scene ends the wait: a finished tutorial goes to GridScene, an unfinished
                // one to ComicScene.
                if (line == "[host] active scene: GridScene" || line == "[host] active scene: ComicScene")
                    break;
            }
            p.StandardInput.Close();
            // The rest of the output is read before waiting, so a full pipe cannot block the host
            // from exiting.
            output.Append(p.StandardOutput.ReadToEnd());
            p.WaitForExit();
            // A nonzero exit code fails the test.
            Assert.Equal(0, p.ExitCode);
            return output.ToString();
        }
    }

    /// <summary>
    /// A player past the tutorial with the given coins and the other PlayerData fields at their
    /// defaults.
    /// </summary>
    static PlayerData FinishedTutorial(int coins)
    {
        PlayerData player = new PlayerData();
        player.tutorialDone = true;
        player.inGameCurrency["COIN"] = coins;
        return player;
    }

    static string NewFolder()
    {
        // The data folder sits one level under a unique folder and is not created here; its parent
        // can hold other folders next to it.
        return Path.Combine(Path.GetTempPath(), "game-resume-" + Guid.NewGuid().ToString("N"), "data");
    }

    [Fact]
    public void ASaveLeftInThePhonesFilesFolderIsCopiedInAndResumedOnTheGrid()
    {
        string data = NewFolder();
        // The phone's files folder is a sibling of the data folder under the same unique parent.
        string phone = Path.Combine(Path.GetDirectoryName(data), "android", "files");
        Directory.CreateDirectory(phone);
        BinarySerializer.WriteToBinaryFile(Path.Combine(phone, "heolcr.srm"), FinishedTutorial(4321));

        string output = Start(data);

        Assert.Contains("active scene: GridScene", output);
        Assert.Contains("COIN=4321", output);
        // The save is now also in the data folder, tutorial still done.
        Assert.True(BinarySerializer.ReadFromBinaryFile<PlayerData>(Path.Combine(data, "heolcr.srm")).tutorialDone);
    }

    [Fact]
    public void AnOldJsonSaveIsReadRewrittenAsBinaryAndKeptOnTheNextStart()
    {
        string data = NewFolder();
        Directory.CreateDirectory(data);
        string save = Path.Combine(data, "heolcr.srm");
        // The save is written as JSON text instead of binary.
        File.WriteAllText(save, JsonConvert.SerializeObject(FinishedTutorial(77)));

        Assert.Contains("COIN=77", Start(data, "Etc/GMT-2"));
        // A first character other than '{' shows the file is no longer JSON.
        Assert.NotEqual('{', File.ReadAllText(save)[0]);
        string second = Start(data, "Etc/GMT-1"); // the phone's clock stepped back an hour: daylight saving ended
        Assert.Contains("save file in " + data + ": found", second);
        Assert.Contains("active scene: GridScene", second);
        Assert.Contains("COIN=77", second);
        // Stepping the clock back between starts must not mark the player as cheating.
        Assert.False(BinarySerializer.ReadFromBinaryFile<PlayerData>(save).isCheating);
    }

    [Fact]
    public void AnUnfinishedTutorialStartsOverWithAFreshPlayerInTheComic()
    {
        string data = NewFolder();
        Directory.CreateDirectory(data);
        PlayerData player = FinishedTutorial(500);
        // The same save with the tutorial unfinished.
        player.tutorialDone = false;
        BinarySerializer.WriteToBinaryFile(Path.Combine(data, "heolcr.srm"), player);

        string output = Start(data);

        Assert.Contains("active scene: ComicScene", output);
        // The 500 coins are not shown: the player starts over.
        Assert.DoesNotContain("COIN=500", output);
    }
}
