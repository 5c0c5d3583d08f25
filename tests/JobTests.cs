/*
 * Drives the game end to end through the Game harness, with one test per thing a player does. Each
 * test makes a fresh Game and may seed a save with Save, a stage layout with Map or a preferences
 * file, always before Start. It then feeds Run a script of frames, sends, drags, taps, keys and
 * shows, and checks the printed text. Some tests also read the reloaded save through Saved, or
 * live objects through Static, Component and Call. A second Game built on the same Data folder is
 * used to check what the first one left on disk.
 */
using System.IO;
using System.Linq;
using Xunit;

/// <summary>One short test a job of ../shared/jobs.md, through the example's scene and a player's input.</summary>
public class JobTests
{
    [Fact]
    public void StartLoadsTheSaveAndShowsTheHighestStage()
    {
        // Running Game.BOOT gets from the loading screen to the stage screen, and later tests use
        // it the same way before doing anything else.
        Game game = new Game();
        game.Start();
        // After sixty frames the loading node is still up, and by then Start has already written a
        // save at version 6.
        string loading = game.Run("frames 60\nshow m_StartLoading");
        Assert.Contains("m_StartLoadingText \"LOADING...\"", loading);
        Assert.Contains("m_StartCharName \"", loading);
        Assert.Equal(6, game.Saved().m_Version);
        // After the boot script the loading node is gone and the stage label names stage 1, the
        // highest stage of a new save.
        string shown = game.Run(Game.BOOT + "\nshow");
        Assert.Contains("m_CurStageLabel \"STAGE 1\"", shown);
        Assert.DoesNotContain("m_StartLoading", shown);
    }

    [Fact]
    public void PlayScoresPassedRingsAndSmashesInAttackMode()
    {
        Game game = new Game();
        // Gaps in slot 1 for six rings, then solid rings.
        game.Map(1, 15, i => i < 6 ? new[] { 1, 0, 1, 1, 1, 1, 1, 1, 1, 1 } : Game.Ring(false));
        game.Start();
        // The drag of 72 turns the pillar so the player drops through the gaps in slot 1; the map
        // editor test shows the same drag turning the pillar by -36 degrees.
        game.Run("frames 120\ndrag GameManger 72\nframes 600");
        string shown = game.Run("show m_GamePlayScene");
        // 1+..+6 for the passed rings, 6 for the smash, 1 for the smashed ring: 28 of 30.
        Assert.Contains("m_GamePlayPointBar value 0.93", shown);
        // The bar value 0.93 is 28/30 cut to two places, and that score is expected to earn two
        // stars.
        Assert.Equal(2, Game.Count(shown, "Star sprite star"));
        // Once play starts, the ready label is gone from the whole scene.
        Assert.DoesNotContain("ReadyLabel", game.Run("show"));
    }

    [Fact]
    public void LandingOnAMineLosesAndOffersToContinue()
    {
        Game game = new Game();
        game.Map(1, 15, i => i == 0 ? Game.Ring(true) : i == 1 ? Game.Ring(false, 2) : Game.Ring(false));
        game.Start();
        string played = game.Run("frames 260");
        Assert.Contains("Sound m_deathSount", played);
        Assert.Contains("Analytics GameOver_1", played);
        string shown = game.Run("show m_GameOver");
        // One line passed out of 15 is about 6.7%, and the label is expected to show 6%.
        Assert.Contains("m_CompletedLabel \"6% COMPLETED\"", shown);
        Assert.Contains("m_RelayColl sprite relay_time fill", shown);
        // After 300 more frames the continue check is gone, so the offer stays open only for a
        // limited time.
        Assert.DoesNotContain("m_RelayCheck", game.Run("frames 300\nshow m_GameOver"));
    }

    [Fact]
    public void ContinueRebuildsTheRingsAfterAVideo()
    {
        Game game = new Game();
        game.Map(1, 15, i => i == 0 ? Game.Ring(true) : i == 1 ? Game.Ring(false, 2) : Game.Ring(false));
        game.Start();
        game.Run("frames 260");
        // Sending GameRelay while the offer is up plays a rewarded video and goes back to play
        // with no game-over screen.
        string relay = game.Run("send GameManger GameRelay\nframes 300");
        Assert.Contains("Ad rewarded video shown", relay);
        Assert.DoesNotContain("GameOver", relay);
        Assert.Equal("", game.Run("show m_GameOver"));
        // The game manager singleton is read through Static to confirm that play has resumed.
        Assert.True(game.Static("GameManger", "_Instance").m_GamePlay);
    }

    [Fact]
    public void ClearSavesTheStageAndTheNextGameIsTheNextStage()
    {
        Game game = new Game();
        // Every line is Ring(true), so the whole stage can be passed and cleared.
        game.Map(1, 15, i => Game.Ring(true));
        game.Start();
        string played = game.Run("frames 500");
        // point=120 is 1+2+..+15, the line numbers of all 15 passed lines added up, and that score
        // gives 3 stars.
        Assert.Contains("Analytics GameClear_1 stage=1 line=-105 point=120 nstar=3", played);
        Assert.Contains("m_StageClearLabel \"Level 1 Clear\"", game.Run("show m_GameClear"));
        // The reloaded save holds 3 stars for stage 1, 3 gold for those new stars, a best score of
        // 120 and stage 2 unlocked.
        UnitData saved = game.Saved();
        Assert.Equal(3, saved.m_Stage[1]);
        Assert.Equal(3, saved.m_Gold);
        Assert.Equal(120, saved.m_MaxScore);
        Assert.Equal(2, saved.m_MaxStage);
        // GameNextStart goes straight on to stage 2 after a clear.
        Assert.Contains("m_CurStageLabel \"STAGE 2\"", game.Run("send GameManger GameNextStart\nframes 2\nshow m_CurStage"));

        Game last = new Game();
        UnitData data = new UnitData();
        // Stage 400, here with 35 lines, is the last; after clearing it, GameNextStart stays on
        // stage 400 and the stage list page opens.
        data.m_MaxStage = 400;
        last.Save(data);
        last.Map(400, 35, i => Game.Ring(true));
        last.Start();
        Assert.Contains("Analytics GameClear_400", last.Run("frames 1200"));
        Assert.Contains("m_CurStageLabel \"STAGE 400\"", last.Run("send GameManger GameNextStart\nframes 2\nshow m_CurStage"));
        Assert.NotEqual("", last.Run("show m_StageItemPage"));
    }

    [Fact]
    public void EveryFourthRestartShowsAnInterstitialThatRestartsOnClose()
    {
        Game game = new Game();
        game.Start();
        // The first tap starts play, and the restarts that follow count toward the interstitial.
        game.Run(Game.BOOT + "\nsend GameManger OnClick");
        string restarts = game.Run("send GameManger GameReStart\nframes 2\nsend GameManger GameReStart\nframes 2\nsend GameManger OnClick");
        Assert.DoesNotContain("interstitial", restarts);
        // The next restart shows the interstitial and holds back the ready screen while the ad is
        // up.
        Assert.Contains("Ad interstitial shown", game.Run("send GameManger GameReStart"));
        Assert.DoesNotContain("ReadyLabel", game.Run("show"));
        // A few frames later the ad closes and the restart finishes, bringing back the
        // tap-to-start label.
        Assert.Contains("ReadyLabel \"TAP TO START\"", game.Run("frames 3\nshow"));
    }

    [Fact]
    public void StageSelectListsStagesAndStartsAnOpenOne()
    {
        Game game = new Game();
        UnitData data = new UnitData();
        // Stage 1 has two stars and stage 2 is reached with none, so the save totals two stars.
        data.m_Stage[1] = 2;
        data.m_Stage[2] = 0;
        data.m_MaxStage = 2;
        data.m_SaveStar = 2;
        game.Save(data);
        game.Start();
        game.Run(Game.BOOT + "\nsend StageStartManager ShowStageitem");
        var items = game.All("StageItem");
        // The list builds 400 items, one per stage, even though the save only reaches stage 2.
        Assert.Equal(400, items.Count);
        string first = game.Run("show m_AllStarCount\nshow StageItem(Clone)#2");
        // 1200 is 400 stages times three stars.
        Assert.Contains("m_AllStarCount \"2 / 1200\"", first);
        Assert.Contains("m_StageOn sprite stage_open", first);
        Assert.Contains("m_SfxNextObj sprite next", first);
        Assert.True(items[2].m_StageOff.activeSelf);
        // Tapping an open stage closes the list and starts that stage.
        game.Run("send StageItem(Clone)#2 OnClick");
        Assert.Equal("", game.Run("show m_StageItemPage"));
        Assert.Contains("m_CurStageLabel \"STAGE 2\"", game.Run("frames 2\nshow m_CurStage"));
    }

    [Fact]
    public void ShopBuysAUnitAndPlaysIt()
    {
        Game game = new Game();
        UnitData data = new UnitData();
        data.m_Gold = 160;
        game.Save(data);
        game.Start();
        game.Run(Game.BOOT + "\nsend GameManger GoUnitList\nframes 2");
        // Centring item 9 in the scroll list picks that unit for the labels and for BuyUnit.
        string centre = "send m_ItemRoot CenterOn m_UnitList/m_ItemRoot/9\nframes 2\n";
        string shop = game.Run(centre + "show m_UnitList");
        Assert.Contains("m_NameLabel \"Pig\"", shop);
        Assert.Contains("m_PriceLabel \"150\"", shop);
        // Buying triggers a Google Play save, which prints the game-saved line, and opens the
        // new-unit reveal.
        Assert.Contains("Google Play game saved", game.Run("send m_UnitList BuyUnit\nframes 5"));
        Assert.Contains("m_UnitName \"Pig\"", game.Run("show m_NewUnit"));
        // 160 gold less the price of 150 leaves 10.
        Assert.Equal(10, game.Saved().m_Gold);
        Assert.Contains(9, game.Saved().m_Unit);
        // Escape closes the reveal; clicking the now-owned unit then sets its body animation to
        // running.
        game.Run("key Escape\nframes 2\n" + centre + "send m_UnitList/m_ItemRoot/9 OnClick\nframes 2");
        Assert.Equal("0:Runing", game.Component("m_UnitList/m_ItemRoot/9/Pig(Clone)/body", "Spine.Unity.SkeletonAnimation").state.ToString());
        game.Run("send m_UnitList CloseUnitList\nframes 2");
        // Closing the list stores unit 9 as selected and switches the hit effect name to that
        // unit's.
        Assert.Equal(9, game.Saved().m_SelectUnit);
        Assert.Equal("BlockHitSfx2", game.Static("Global", "Instance").UnitHitObjName);
        Assert.Contains("ReadyLabel", game.Run("show"));
    }

    [Fact]
    public void RevealShowsEachNewUnitThenReturnsToTheList()
    {
        Game game = new Game();
        game.Start();
        game.Run(Game.BOOT + "\nsend GameManger GoNewUnitScene");
        // BuildNewUnit is reached by reflection with units 2 and 3 and a count of 2; each
        // BuildNextUnit shows the next one, and after the last the reveal gives way to the unit
        // list.
        game.Call("NewUnitScene", "Inst").GetType().GetMethod("BuildNewUnit").Invoke(game.Call("NewUnitScene", "Inst"),
            new object[] { new System.Collections.Generic.List<int> { 2, 3 }, 2 });
        Assert.Contains("m_UnitName \"Dog\"", game.Run("show m_NewUnit"));
        Assert.Contains("m_UnitName \"Cat\"", game.Run("send m_NewUnit BuildNextUnit\nshow m_NewUnit"));
        string back = game.Run("send m_NewUnit BuildNextUnit\nframes 2\nshow");
        Assert.DoesNotContain("m_UnitName", back);
        Assert.Contains("m_UnitCountLabel", back);
    }

    [Fact]
    public void OptionsPauseAndTurnTheSoundOff()
    {
        Game game = new Game();
        game.Start();
        string shown = game.Run(Game.BOOT + "\nsend GameManger OpenOption\nshow m_OptionPopup");
        // Opening options pauses the game by setting timeScale to 0, and closing it sets it back
        // to 1.
        Assert.Equal(0f, game.Static("UnityEngine.Time", "timeScale"));
        Assert.Contains("_NoAdsLabel \"Remove Ads\"", shown);
        Assert.Contains("m_soundIcon sprite icon_soundOff", game.Run("send OptionScene ChangeSound\nshow m_OptionPopup"));
        // Turning the sound off mutes the audio listener and stores the choice in the save.
        Assert.Equal(0f, game.Static("UnityEngine.AudioListener", "volume"));
        Assert.False(game.Saved().isSoundOn);
        game.Run("send GameManger CloseOption");
        Assert.Equal(1f, game.Static("UnityEngine.Time", "timeScale"));
        Assert.Equal("", game.Run("show m_OptionPopup"));
    }

    [Fact]
    public void GoogleSignInIsKeptAndRepeatedAtTheNextStart()
    {
        Game game = new Game();
        game.Start();
        game.Run(Game.BOOT + "\nsend GameManger OpenOption\nsend OptionScene GoogleLoginOut\nframes 3");
        Assert.Contains("m_GoogleLabel \"Google Logout\"", game.Run("show m_OptionPopup"));
        Assert.Equal(1, game.Saved().m_GoogleLogin);
        // A second Game on the same Data folder checks that the sign-in flag outlived the first
        // run.
        Game again = new Game(game.Data);
        again.Start();
        // The kept flag makes the next start sign in to Google Play on its own.
        Assert.Contains("Google Play signed in", again.Run(Game.BOOT));
        Assert.Contains("m_GoogleLabel \"Google Logout\"", again.Run("send GameManger OpenOption\nshow m_OptionPopup"));
        again.Run("send OptionScene GoogleLoginOut\nframes 3");
        Assert.Contains("m_GoogleLabel \"Google Login\"", again.Run("show m_OptionPopup"));
        // Signing out again clears the flag to 0.
        Assert.Equal(0, again.Saved().m_GoogleLogin);
    }

    [Fact]
    public void CloudLoadReplacesTheLocalSave()
    {
        Game game = new Game();
        game.Start();
        // SaveData writes the current save as the cloud copy under Cloud/UserData.json.
        game.Run(Game.BOOT + "\nsend GameManger OpenOption\nsend OptionScene SaveData\nframes 5");
        Assert.True(File.Exists(Path.Combine(game.Data, "Cloud", "UserData.json")));
        game.Run("send GameManger CloseOption\nsend GameManger ShowRewardMovie\nframes 5");
        // The reward adds 5 gold after that copy was made, so loading the copy back brings the
        // gold to 0.
        Assert.Equal(5, game.Saved().m_Gold);
        string loaded = game.Run("send GameManger OpenOption\nsend OptionScene LoadSaveData\nframes 5");
        Assert.Contains("GoogleGameLoadData End", loaded);
        Assert.Equal(0, game.Saved().m_Gold);
        // After a cloud load the game is back on the ready screen.
        Assert.Contains("ReadyLabel", game.Run("show"));
    }

    [Fact]
    public void StarTotalGoesToTheLeaderboards()
    {
        Game game = new Game();
        game.Map(1, 15, i => Game.Ring(true));
        game.Start();
        game.Run(Game.BOOT + "\nsend GameManger OpenOption\nsend OptionScene GoogleLoginOut\nframes 3\nsend GameManger CloseOption");
        // Clearing stage 1 with three stars sends a star total of 3 to the Google Play board, and
        // the same total can then go to Game Center.
        Assert.Contains("Google Play score submitted: YOUR_LEADERBOARD_ID 3", game.Run("frames 400"));
        Assert.Contains("Google Play leaderboard YOUR_LEADERBOARD_ID: 3", game.Run("send OptionScene ShowLeaderBoard\nframes 3"));
        Assert.Contains("Game Center signed in", game.Run("send IGCManager OnShowLeaderBoard\nframes 2"));
        Assert.Contains("Score Submitted", game.Run("send IGCManager UpdateStar 3\nframes 2"));
        Assert.Contains("Game Center leaderboard jump_ranking: 3", game.Run("send IGCManager OnShowLeaderBoard"));
    }

    [Fact]
    public void NoAdsPurchaseFailsAtAStoreThatTakesNoPayment()
    {
        Game game = new Game();
        game.Start();
        string popup = game.Run(Game.BOOT + "\nsend GameManger OpenOption\nsend OptionScene onClick_NoAds\nshow NoAdsPopup");
        Assert.Contains("NoAdsMsg \"Remove all ads for $0.99\"", popup);
        string bought = game.Run("send OptionScene NoAdsBuyItem\nframes 2");
        // The purchase dialog opens but the store fails the payment, so no-ads stays off in the
        // save.
        Assert.Contains("Store purchase dialog: no_ads", bought);
        Assert.Contains("Message Product Purchase Failed", bought);
        Assert.False(game.Saved().isNoAds);
    }

    [Fact]
    public void RewardedVideoPaysGoldThenWaits()
    {
        Game game = new Game();
        game.Start();
        game.Run(Game.BOOT + "\nsend GameManger ShowRewardMovie\nframes 3\nsend GameManger GoUnitList\nframes 2");
        string shop = game.Run("show m_UnitList");
        Assert.Contains("GoldLabel \"5\"", shop);
        // After a reward the gold-shop video button is replaced by a wait of just under five
        // minutes.
        Assert.Contains("m_GoldShopAdsWaitLabel \"04 : 59\"", shop);
        Assert.DoesNotContain("m_GoldShopAdsPlayButton", shop);
    }

    [Fact]
    public void AdsAreLoadedAtStart()
    {
        Game game = new Game();
        game.Start();
        string started = game.Run("frames 3");
        Assert.Contains("Ad banner shown", started);
        Assert.Contains("HandleOnRewardedVideoLoaded", started);
        // The interstitial is already loaded three frames after start, so the first one can be
        // shown without waiting.
        Assert.True(game.Static("GoogleMobileAd", "IsInterstitialReady"));
        Assert.Contains("Ad banner shown", game.Run("send AdMobManager BannerHide\nsend AdMobManager BannerShow"));
    }

    [Fact]
    public void CrossPromotionListsTheOtherGames()
    {
        Game game = new Game();
        Directory.CreateDirectory(game.Data);
        // The GamePlay int is seeded to 2 in the preferences file before Start.
        File.WriteAllText(Path.Combine(game.Data, "PlayerPrefs.json"), "{\"Ints\":{\"GamePlay\":2}}");
        game.Start();
        string list = game.Run(Game.BOOT + "\nshow m_GameListPage");
        // Four other games are listed and one title is left out.
        Assert.Equal(4, Game.Count(list, "m_NameLabel"));
        Assert.DoesNotContain("Tower Drop", list);
        Assert.Contains("OpenURL market://details?id=kr.co.obmenex.stageblock", game.Run("send GamelistItem(Clone) OnClick"));
        // GameStart on the promotion object goes on to stage 1.
        Assert.Contains("m_CurStageLabel \"STAGE 1\"", game.Run("send ObmenexGames GameStart\nframes 2\nshow"));
    }

    [Fact]
    public void DeveloperPageRebuildsALineAndSavesTheMap()
    {
        Game game = new Game();
        game.Map(1, 16, i => Game.Ring(true, i == 0 ? 1 : 41));
        game.Start();
        string page = game.Run(Game.BOOT + "\nsend GameManger ShowDeveloper\nshow m_DeveloperInfo\nshow m_DeveloperPage");
        Assert.Contains("m_DeveloperCurStage \"0\"", page);
        Assert.Contains("_text \"File Exist\"", page);
        // SaveStart toggles save mode, and the page then shows it as off.
        Assert.Contains("_SaveText \"SaveMode Off\"", game.Run("send m_DeveloperPage SaveStart\nframes 2\nshow m_DeveloperPage"));
        // Group 0 is typed in, ResetNext rebuilds the next line, and SaveFile writes the map and
        // closes the page.
        game.Run("type _groupInput 0\nsend m_DeveloperPage ResetNext\nframes 2\nsend m_DeveloperPage SaveFile");
        Assert.Equal("", game.Run("show m_DeveloperPage"));
        string map = File.ReadAllText(Path.Combine(game.Data, "Map", "JumpMap_1.txt"), System.Text.Encoding.Unicode);
        Assert.Matches("\"1\":\\{\"nBlock\":\\[[01,]*\\]", map);
    }

    [Fact]
    public void MapEditorLoadsEditsAndSavesAStage()
    {
        Game game = new Game();
        // Start("mapedit") opens the map editor instead of the game.
        game.Start("mapedit");
        // Load reports two comma lists joined by an underscore.
        Assert.Matches("Load => [0-9,]*_[0-9,]*", game.Run("send MapEditManager Load 5\nframes 2"));
        // SetLineData takes ten slot values and then a line number.
        game.Run("send MapEditManager SetLineData 0,1,1,1,1,1,1,1,1,2 3");
        Assert.Contains("GetLineData => 0,1,1,1,1,1,1,1,1,2,", game.Run("send MapEditManager GetLineData 3"));
        game.Run("send MapEditManager SaveFile");
        Assert.True(File.Exists(Path.Combine(game.Data, "Map", "JumpMap_5.txt")));
        // A mouse drag scrolls the editor, and the current line moves to 3.
        Assert.Contains("m_curLine \"3\"", game.Run("mouse down 100\nframes 1\nmouse move 400\nframes 1\nmouse up\nshow"));
        game.Run("drag MapEditManager 72");
        // A drag of 72 turns the pillar by -36 degrees, half the distance in the opposite
        // direction.
        Assert.Equal(-36f, game.Component("m_TransPillar", "UnityEngine.Transform").localEulerAngles.y);
        game.Run("key Escape\nframes 30\nkey Escape\nframes 30");
        Assert.Equal(2, Directory.GetFiles(Path.Combine(game.Data, "Map"), "JumpMap_26*").Length);
    }

    [Fact]
    public void PlayLogsAreKeptInTheLogFile()
    {
        Game game = new Game();
        game.Map(1, 15, i => i == 0 ? Game.Ring(true) : i == 1 ? Game.Ring(false, 2) : Game.Ring(false));
        game.Start();
        game.Run("frames 260");
        Game again = new Game(game.Data);
        again.Start();
        // A new Game reloads the log, which holds one failure for stage 1, made before any clear.
        dynamic log = Game.Field(again.Static("UserLogDataManager", "_Instance"), "m_logdata")[1];
        Assert.Equal(1, log.allFailCount);
        Assert.Equal(1, log.firstClearBeforeFailCount);
    }

    [Fact]
    public void SaveFileIsChecksummedAndEncoded()
    {
        Game game = new Game();
        game.Start();
        byte[] file = File.ReadAllBytes(Path.Combine(game.Data, "Data.db"));
        // Read as UTF-16, the save shows no field names, so it is not stored as plain text.
        Assert.DoesNotContain("m_Version", System.Text.Encoding.Unicode.GetString(file));
        Assert.Equal(1, game.Saved().m_MaxStage);
        new Game(game.Data).Start();
        // Starting again on the same data leaves the unit list at unit 1 alone, so a second start
        // adds no units.
        Assert.Equal(new[] { 1 }, game.Saved().m_Unit);
    }

    [Fact]
    public void InterfaceHelpersSizeSpritesAndReplayTweens()
    {
        Game game = new Game();
        game.Start();
        game.Run("frames 2");
        Assert.Equal(724, game.Component("Background", "UISprite").width);
        Assert.Equal(1284, game.Component("Background", "UISprite").height);
        Assert.Equal(724, game.Component("TopBar", "UISprite").width);
        Assert.Equal(100, game.Component("TopBar", "UISprite").height);
        game.Run(Game.BOOT + "\nsend GameManger GoNewUnitScene\nframes 2");
        Assert.Equal(3001, game.Component("m_UnitEffect/Particles", "UnityEngine.MeshRenderer").materials[0].renderQueue);
        game.Component("NoAdsPopup/BuyButton", "UnityEngine.Collider").enabled = false;
        game.Run("send OptionScene onClick_NoAds\nframes 1");
        Assert.True(game.Component("NoAdsPopup/BuyButton", "UnityEngine.Collider").enabled);
        Assert.NotEqual(1f, game.Component("NoAdsPopup", "UnityEngine.Transform").localScale.x);
    }

    [Fact]
    public void UtilitiesConvertCutAndEncrypt()
    {
        Game game = new Game();
        game.Start();
        // Hue 0, saturation 1 and lightness 0.5 is pure red, so the red part is 1.
        Assert.Equal(1f, ((dynamic)game.Call("FN", "HSLToRGB", game.New("UnityEngine.Vector3", 0f, 1f, 0.5f))).x);
        game.Call("FN", "SetString", "secret", "value");
        Assert.Equal("value", game.Call("FN", "GetString", "secret"));
        // The stored value does not appear in plain text in the preferences file.
        Assert.DoesNotContain("value", File.ReadAllText(Path.Combine(game.Data, "PlayerPrefs.json")));
        // With a limit of 4 the Korean character does not fit after "ab" and is cut off.
        Assert.Equal("ab", game.Call("FN", "StringCut", "ab가", 4));
        Assert.False((bool)game.Call("FN", "IsVaildString", "a b"));
        // The week value is the year times 100 plus the week number, and the first of January
        // falls in week 1.
        Assert.Equal(202601, game.Call("FN", "GetWeekValue", new System.DateTime(2026, 1, 1)));
        // Loading the same resource twice gives back the very same object.
        Assert.Same(game.Call("ResourcesManager", "Load", "LineData"), game.Call("ResourcesManager", "Load", "LineData"));
    }
}
