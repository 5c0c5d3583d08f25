/*
 * Pins down the rules behind the player jobs: star thresholds and gold, save damage and version
 * upgrades, log limits, CSV parsing, map editor reports, cloud conflicts, shortfalls and locked
 * stages, no-ads, the leaderboard queue and the promotion popup. Most tests boot a Game and reach
 * private state through Static, Field or the two reflection helpers. The two table tests instead
 * write files under the test output's Resources folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// Looks up only instance methods, public or not, so a static or missing name makes GetMethod
    /// return null and the call throw.
    /// </summary>
    static dynamic Invoke(object target, string method, params object[] args)
    {
        return target.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic
            | System.Reflection.BindingFlags.Public).Invoke(target, args);
    }

    /// <summary>
    /// Writes an instance field, public or not, so a test can set game state directly without
    /// playing.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic
            | System.Reflection.BindingFlags.Public).SetValue(target, value);
    }

    [Fact]
    public void StarsFollowTheThresholdsAndGoldOnlyTheImprovement()
    {
        Game game = new Game();
        game.Start();
        game.Run(Game.BOOT);
        object gm = game.Static("GameManger", "_Instance");
        // The thresholds are 15, 23 and 30: 14 earns none, 15 and 22 one, 23 two and 30 three.
        int[] stars = new[] { 14, 15, 22, 23, 30 }.Select(score =>
        {
            Set(gm, "m_GameScore", score);
            return (int)Invoke(gm, "GetStarCount");
        }).ToArray();
        Assert.Equal(new[] { 0, 1, 1, 2, 3 }, stars);

        // Saving 1, then 3, then 2 stars for stage 1 pays 1 gold and then 2, nothing for the lower
        // 2, so 3 in all, and the stage keeps its best of 3.
        game.Run("send SaveDataManager SaveStageData 1 1\nsend SaveDataManager SaveStageData 1 3\nsend SaveDataManager SaveStageData 1 2");
        dynamic saved = game.Static("SaveDataManager", "m_UnitData");
        Assert.Equal(3, (int)saved.m_Gold);
        Assert.Equal(3, (int)saved.m_SaveStar);
        Assert.Equal(3, (int)saved.m_Stage[1]);
        Assert.Equal(0, (int)saved.m_Stage[2]);
    }

    [Fact]
    public void DamagedOrTamperedSaveStartsAfresh()
    {
        Game damaged = new Game();
        // Sixty-four bytes that are not a save make the game treat the player as new.
        File.WriteAllBytes(Path.Combine(damaged.Data, "Data.db"), Enumerable.Range(0, 64).Select(i => (byte)i).ToArray());
        damaged.Start();
        Assert.True(damaged.Static("SaveDataManager", "m_isFirstPlay"));

        Game truncated = new Game();
        // Files only 10 bytes long, both the save and the log, also lead to a fresh start.
        File.WriteAllBytes(Path.Combine(truncated.Data, "Data.db"), new byte[10]);
        File.WriteAllBytes(Path.Combine(truncated.Data, "LogData.db"), new byte[10]);
        truncated.Start();
        Assert.True(truncated.Static("SaveDataManager", "m_isFirstPlay"));

        Game tampered = new Game();
        UnitData data = new UnitData();
        data.m_Gold = 100;
        tampered.Save(data);
        byte[] file = File.ReadAllBytes(Path.Combine(tampered.Data, "Data.db"));
        // One flipped bit in the save fails the check, so the game starts from a new save with 0
        // gold.
        file[40] ^= 1;
        File.WriteAllBytes(Path.Combine(tampered.Data, "Data.db"), file);
        tampered.Start();
        Assert.Equal(0, tampered.Saved().m_Gold);
    }

    [Fact]
    public void OlderSavesAreUpgradedStepByStep()
    {
        // Versions 1, 4 and 5 all end at 6: version 1 is reset outright, while 4 and 5 keep gold
        // and stages and gain unit 15. Only 4 sets the star total to 3+2=5, and no-ads ends up off
        // in all three.
        foreach (int version in new[] { 1, 4, 5 })
        {
            Game game = new Game();
            UnitData data = new UnitData();
            data.m_Version = version;
            data.m_MaxStage = 3;
            data.m_Stage = new Dictionary<int, int> { { 1, 3 }, { 2, 2 }, { 3, 0 } };
            data.m_Gold = 50;
            data.isSoundOn = false;
            data.isNoAds = true;
            game.Save(data);
            game.Start();
            UnitData saved = game.Saved();
            Assert.Equal(6, saved.m_Version);
            Assert.False(saved.isNoAds);
            Assert.Equal(version == 1 ? 0 : 50, saved.m_Gold);
            Assert.Equal(version == 1, saved.isSoundOn);
            Assert.Equal(version == 1 ? 0 : version == 4 ? 5 : 0, saved.m_SaveStar);
            Assert.Equal(version == 1 ? 0 : 3, saved.m_Stage[1]);
            Assert.Equal(version > 1, saved.m_Unit.Contains(15));
        }
    }

    [Fact]
    public void LogKeepsTenClearRecordsAndCountsFailsBeforeTheFirstClear()
    {
        Game game = new Game();
        game.Start();
        string fail = "send UserLogDataManager SaveFailLog 2\n";
        // Two fails, twelve clears and one fail for stage 2: three fails, two of them before the
        // first clear, twelve clears counted, and only ten clear records kept.
        game.Run(fail + fail + string.Concat(Enumerable.Repeat("send UserLogDataManager SaveClearLog 2 1.5 100\n", 12)) + fail.Trim());
        Game again = new Game(game.Data);
        again.Start();
        dynamic log = Game.Field(again.Static("UserLogDataManager", "_Instance"), "m_logdata")[2];
        Assert.Equal(3, log.allFailCount);
        Assert.Equal(2, log.firstClearBeforeFailCount);
        Assert.Equal(12, log.allClearCount);
        Assert.Equal(10, log.cleardata.Count);
    }

    [Fact]
    public void CsvCellsAreNumbersOrTextAndBlankRowsAreSkipped()
    {
        string dir = Path.Combine(AppContext.BaseDirectory, "Resources", "test");
        Directory.CreateDirectory(dir);
        // Row one gives an int, a float and unquoted text; the empty line and the row with an
        // empty first cell are both dropped, leaving two rows.
        File.WriteAllText(Path.Combine(dir, "Cells.csv"), "a,b,c\n1,2.5,\"text\"\n\n,skipped,x\n-3,x1,4\n");
        List<Dictionary<string, object>> rows = CSVReader.Read("test/Cells");
        Assert.Equal(2, rows.Count);
        Assert.Equal(1, rows[0]["a"]);
        Assert.Equal(2.5f, rows[0]["b"]);
        Assert.Equal("text", rows[0]["c"]);
        Assert.Equal(-3, rows[1]["a"]);
        Assert.Equal("x1", rows[1]["b"]);
        // ReadAsset gives the same number of rows as Read.
        Assert.Equal(rows.Count, CSVReader.ReadAsset("test/Cells").Count);
    }

    [Fact]
    public void UnreadableStageCellsReadAsEmptySlots()
    {
        string table = Path.Combine(AppContext.BaseDirectory, "Resources", "table", "StageData.csv");
        string original = File.ReadAllText(table);
        try
        {
            // A stage 80 row with x and ? in its first and last slots is appended, and finally
            // writes the table back even if an assert fails.
            File.WriteAllText(table, original + "80,x,1,1,1,1,1,1,1,1,?\n");
            Game game = new Game();
            game.Start();
            int[] row = ((List<int[]>)Game.Field(game.Static("GameManger", "_Instance"), "m_Mapdata"))[80];
            // Both cells that do not parse become 0.
            Assert.Equal(new[] { 0, 1, 1, 1, 1, 1, 1, 1, 1, 0 }, row);
        }
        finally
        {
            File.WriteAllText(table, original);
        }
    }

    [Fact]
    public void MapEditorReportsBlankAndObstacleLinesAndTakesTileChanges()
    {
        Game game = new Game();
        // Column 0 empty on lines 0 to 3; a mine in column 5 of line 6 under two empty lines.
        game.Map(1, 15, i => i < 4 ? Game.Ring(true) : i == 4 || i == 5 ? new[] { 1, 1, 1, 1, 1, 0, 1, 1, 1, 1 }
            : i == 6 ? new[] { 1, 1, 1, 1, 1, 2, 1, 1, 1, 1 } : Game.Ring(false));
        game.Start("mapedit");
        Assert.Contains("Load => 4,_7,", game.Run("send MapEditManager Load 1\nframes 1"));
        // Lines 0 to 6 hold 64 tiles, so the 65th is line 7's first.
        Assert.Contains("GetLineData => 12,1,1,", game.Run("set EditTile(Clone)#65 TileData Block_12\nframes 1\nsend MapEditManager GetLineData 7"));
        Assert.Contains("ResetLine => _", game.Run("send MapEditManager ResetLine 0 0"));
    }

    [Fact]
    public void CloudConflictKeepsTheNewerCopyAndTheLocalOneOnATie()
    {
        Game game = new Game();
        game.Start();
        game.Run("frames 2");
        // The server copy wins when it is newer, and on equal timestamps the local copy is kept.
        foreach ((long local, long server, string kept) in new[] { (1000L, 1200L, "server"), (1200L, 1200L, "local") })
        {
            dynamic a = game.New("GP_Snapshot"), b = game.New("GP_Snapshot");
            a.meta.Title = b.meta.Title = "UserData";
            a.stringData = "local";
            b.stringData = "server";
            a.meta.LastModifiedTimestamp = local;
            b.meta.LastModifiedTimestamp = server;
            ((Delegate)game.Static("GooglePlaySavedGamesManager", "ActionConflict")).DynamicInvoke(game.New("GP_SnapshotConflict", (object)a, (object)b));
            Assert.Contains("\"stringData\":\"" + kept + "\"", File.ReadAllText(Path.Combine(game.Data, "Cloud", "UserData.json")));
        }
    }

    [Fact]
    public void ShortGoldBuysNothingAndALockedStageDoesNotStart()
    {
        Game game = new Game();
        game.Start();
        // With no gold, unit 2's price of 5 is shown in red, and buying changes neither the count
        // nor the save.
        game.Run(Game.BOOT + "\nsend GameManger GoUnitList\nframes 2\nsend m_ItemRoot CenterOn m_UnitList/m_ItemRoot/2\nframes 2");
        string buy = game.Run("send m_UnitList BuyUnit\nframes 2\nshow m_UnitList");
        Assert.Contains("m_UnitCountLabel \"1/16\"", buy);
        Assert.DoesNotContain("game saved", buy);
        Assert.Contains("m_PriceLabel \"5\" RGBA(1.000, 0.000, 0.000, 1.000)", buy);

        game.Run("send GameManger CloseUnitList\nsend StageStartManager ShowStageitem");
        // Stage 2 is locked on a new save, so clicking it leaves the list open and the selected
        // stage at 1.
        Assert.Contains("m_AllStarCount", game.Run("send StageItem(Clone)#2 OnClick\nshow m_StageItemPage"));
        Assert.Equal(1, game.Static("Global", "Instance").m_SelectStage);
    }

    [Fact]
    public void BoughtNoAdsTurnsAdsOffUntilConsumed()
    {
        Game game = new Game();
        game.Start();
        // Marking no_ads as bought before boot turns no-ads on in the save.
        game.Call("AndroidInAppPurchaseManager", "MarkBought", "no_ads");
        game.Run(Game.BOOT);
        Assert.True(game.Saved().isNoAds);
        Assert.DoesNotContain("_Btn_NoAds", game.Run("send GameManger OpenOption\nshow m_OptionPopup\nsend GameManger CloseOption"));
        string restart = "send GameManger GameReStart\nframes 2\n";
        // Four restarts show no interstitial while no-ads is on.
        Assert.DoesNotContain("interstitial", game.Run(restart + restart + restart + restart));
        // F1 consumes the purchase, which turns no-ads off and brings back the button.
        game.Run("key F1\nframes 3");
        Assert.False(game.Saved().isNoAds);
        Assert.Contains("_Btn_NoAds", game.Run("send GameManger OpenOption\nshow m_OptionPopup"));
    }

    [Fact]
    public void LeaderboardSendsTheLatestQueuedTotalOnce()
    {
        Game game = new Game();
        game.Start();
        game.Run(Game.BOOT + "\nsend OptionScene GoogleLoginOut\nframes 3");
        // Three totals are queued at once: 12 goes out, 14 is replaced before it is sent, and 15
        // goes out exactly once.
        string sent = game.Run("send GPSManager UpdateStar 12\nsend GPSManager UpdateStar 14\nsend GPSManager UpdateStar 15\nframes 30");
        Assert.Equal(1, Game.Count(sent, "YOUR_LEADERBOARD_ID 12"));
        Assert.Equal(0, Game.Count(sent, "YOUR_LEADERBOARD_ID 14"));
        Assert.Equal(1, Game.Count(sent, "YOUR_LEADERBOARD_ID 15"));
    }

    [Fact]
    public void PromotionPopupMarksInstalledGames()
    {
        Game game = new Game();
        UnitData data = new UnitData();
        data.m_MaxScore = 500;
        game.Save(data);
        // The game is started with a best score of 500 and a GamePlay count of 1.
        File.WriteAllText(Path.Combine(game.Data, "PlayerPrefs.json"), "{\"Ints\":{\"GamePlay\":1}}");
        game.Start();
        string popup = game.Run("install kr.co.obmenex.stageblock\nframes 5\nshow ObmenexPopup");
        // Only the game marked as installed shows the Installed sprite; the other two show
        // Install.
        Assert.Equal(new[] { "Installed1", "Install2", "Install3" }, popup.Split('\n').Where(l => l.Contains(" sprite ")).Select(l => l.Split(' ')[0]));
        Assert.Contains("OpenURL market://details?id=com.BRARIMEX_CR2.cfg", game.Run("send ObmenexPopup GoCrushRunner"));
    }
}
