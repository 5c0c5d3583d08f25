// The engine's part that a scene file and the prefabs hold: the game's scene and the map editor's
// scene built in code, every field wired, and the prefabs as blank placeholders (no art).
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

static class Scene
{
    /// <summary>
    /// Unity's built-in UI layer is number 5. Setting a layer does not pass to children, so only
    /// the objects given this value below are on it. NGUITools.FindCameraForLayer(5) therefore
    /// finds UICamera and not m_MainCamera, which stays on layer 0.
    /// </summary>
    const int UI_LAYER = 5;

    /// <summary>
    /// Parents the new object before applying active. A child made active under an inactive parent,
    /// such as m_PlayStage under m_GamePlayScene, stays inactive in the hierarchy until the parent
    /// is shown.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.parent = parent.transform;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Each component gets an object of its own, named after the field it fills. Callers reach that
    /// object through the returned component's gameObject.
    /// </summary>
    static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component
    {
        return Obj(name, parent, active).AddComponent<T>();
    }

    static UILabel Label(string name, GameObject parent, string text = "")
    {
        UILabel label = Add<UILabel>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>
    /// TrimStart removes every leading 'm' and '_', not only the prefix. So "m_StageBtn" gives the
    /// sprite "btn_StageBtn", "_Btn_NoAds" gives "btn_Btn_NoAds" and "Installed1" gives
    /// "btn_Installed1". The collider is not under a LineData object, so Program.Contact never
    /// lands the unit on a button.
    /// </summary>
    static GameObject Button(string name, GameObject parent, bool active = true)
    {
        GameObject go = Obj(name, parent, active);
        go.AddComponent<UISprite>().spriteName = "btn_" + name.TrimStart('m', '_');
        go.AddComponent<Collider>();
        return go;
    }

    /// <summary>
    /// Calls make once for each index from 0 to count - 1, in order. A count of 0 gives an empty
    /// array without calling make.
    /// </summary>
    static T[] Array<T>(int count, Func<int, T> make)
    {
        T[] items = new T[count];
        for (int i = 0; i < count; i++)
            items[i] = make(i);
        return items;
    }

    // A star: the SfxTweenReset on the object, its sprite and tween on a child.
    static SfxTweenReset Star(string name, GameObject parent, float wait)
    {
        SfxTweenReset star = Add<SfxTweenReset>(name, parent);
        star.m_WatTime = wait;
        GameObject sprite = Obj("Star", star.gameObject);
        sprite.AddComponent<UISprite>().spriteName = "star";
        TweenScale tween = sprite.AddComponent<TweenScale>();
        tween.from = Vector3.zero;
        tween.duration = 0.3f;
        star.m_TeenerScaleEvent = new[] { tween };
        return star;
    }

    /// <summary>
    /// Three renderers named Cylinder0 to Cylinder2 under parent, with their transforms returned in
    /// that order.
    /// </summary>
    static Transform[] Cylinders(GameObject parent)
    {
        return Array(3, i => Add<MeshRenderer>("Cylinder" + i, parent).transform);
    }

    /// <summary>
    /// Static, so prefab registration happens once per process. Calling Game and MapEdit in the
    /// same run does not register a name twice.
    /// </summary>
    static bool s_Prefabs;

    /// <summary>The prefabs the scripts load from Resources, registered once.</summary>
    static void Prefabs()
    {
        if (s_Prefabs)
            return;
        s_Prefabs = true;
        // Program.Contact accepts only a collider whose grandparent has LineData. A block's
        // collider sits on its child piece, so a block counts only when it is placed directly
        // under an object holding LineData.
        Host.AddPrefab("LineData", Add<LineData>("LineData").gameObject);
        foreach (int code in new[] { 1, 2, 11, 12, 21, 22, 31, 32, 41, 100 })
        {
            GameObject block = Obj("Block_" + code);
            // The code picks the piece's name: 100 gives "finish", a code ending in 2 gives "mine"
            // (12 % 10 == 2), and the rest give "block" (41 % 10 == 1).
            GameObject piece = Obj(code == 100 ? "finish" : code % 10 == 2 ? "mine" : "block", block);
            piece.AddComponent<MeshRenderer>();
            piece.AddComponent<Collider>();
            Host.AddPrefab(block.name, block);
        }
        // With _time at 1, RemoveObjectTime hands each effect back to FN's pool one second after
        // it is enabled.
        foreach (string effect in new[] { "LineClear", "AttackClear", "BlockHitSfx1", "Deathsfx1", "BlockHitSfx2", "Deathsfx2" })
        {
            RemoveObjectTime remove = Add<RemoveObjectTime>(effect);
            remove._time = 1f;
            Host.AddPrefab(effect, remove.gameObject);
        }
        // One prefab for each row of the unit table, registered as "unit/" plus the row's obj
        // cell. A row with no "obj" key throws KeyNotFoundException from the dictionary indexer.
        foreach (Dictionary<string, object> row in CSVReader.Read("table/Unitdata"))
        {
            string obj = row["obj"].ToString();
            Unit unit = Add<Unit>(obj);
            unit.m_Trans = unit.transform;
            unit.m_rigidbody = unit.gameObject.AddComponent<Rigidbody>();
            unit.m_TweenScle = unit.gameObject.AddComponent<TweenScale>();
            // The landing squash goes from (0.7, 0.25, 0.7) back to full scale in 0.2 s. It is
            // disabled so that it runs only once it is enabled, since a disabled tween gets no
            // Update.
            unit.m_TweenScle.from = new Vector3(0.7f, 0.25f, 0.7f);
            unit.m_TweenScle.duration = 0.2f;
            unit.m_TweenScle.enabled = false;
            GameObject body = Obj("body", unit.gameObject);
            body.AddComponent<MeshRenderer>();
            unit.m_SpineAnimation = body.AddComponent<SkeletonAnimation>();
            unit.m_UnitTrans = body.transform;
            unit.m_Trail = Add<TrailRenderer>("trail", unit.gameObject);
            // The attack effect starts hidden.
            unit.m_SfxAttack = Obj("attack", unit.gameObject, false);
            Host.AddPrefab("unit/" + obj, unit.gameObject);
        }
    }

    /// <summary>The game's scene; its roots, which the caller loads.</summary>
    public static List<GameObject> Game()
    {
        // Reset to false just before each scene method returns, so Building is true only while the
        // scene is being built.
        Host.Building = true;
        Prefabs();
        List<GameObject> roots = new List<GameObject>();

        // The world: camera rig, tower, unit root, background cylinders.
        GameObject rig = Obj("m_TransCamera");
        Camera camera = Add<Camera>("m_MainCamera", rig);
        AudioListener listener = camera.gameObject.AddComponent<AudioListener>();
        GameObject pillar = Obj("m_TransPillar");
        GameObject unitRoot = Obj("m_TransUnitRoot");
        GameObject cylinder = Obj("m_CylinderObj");
        GameObject sky = Obj("m_SkyBoxObj");
        AudioSource death = Add<AudioSource>("m_deathSount");
        // Only objects in roots are handed back. The item templates and prefabs made below without
        // a parent are never added, so they are not among the loaded roots.
        roots.AddRange(new[] { rig, pillar, unitRoot, cylinder, sky, death.gameObject });

        // The interface, under a root scaled as NGUI's (the scale is set once all is in place).
        GameObject ui = Obj("UIRoot");
        ui.layer = UI_LAYER;
        roots.Add(ui);
        Add<Camera>("UICamera", ui).gameObject.layer = UI_LAYER;
        UISpriteFullScreen background = Add<UISpriteFullScreen>("Background", ui);
        background.gameObject.layer = UI_LAYER;
        background.gameObject.AddComponent<UISprite>().spriteName = "background";
        UISpriteFullWidthScreen topBar = Add<UISpriteFullWidthScreen>("TopBar", ui);
        topBar.gameObject.layer = UI_LAYER;
        topBar.gameObject.AddComponent<UISprite>().spriteName = "top_bar";

        GameManger gm = Add<GameManger>("GameManger", ui);
        gm.m_MainCamera = camera;
        gm.m_TransMainCamera = camera.transform;
        gm.m_TransCamera = rig.transform;
        gm.m_TransPillar = pillar.transform;
        gm.m_TransUnitRoot = unitRoot.transform;
        gm.m_CylinderObj = cylinder;
        gm.Cylinder = Cylinders(cylinder);
        gm.m_SkyBoxObj = sky;
        gm.m_audio = listener;
        gm.m_deathSount = death;
        gm.m_MsgGameReady = Obj("m_MsgGameReady", ui);
        Label("ReadyLabel", gm.m_MsgGameReady, "TAP TO START");
        // Starts hidden, so its label, bar and stars are inactive in the hierarchy although each
        // is active itself. Program.Show skips them until this object is shown.
        gm.m_GamePlayScene = Obj("m_GamePlayScene", ui, false);
        gm.m_PlayStage = Label("m_PlayStage", gm.m_GamePlayScene);
        gm.m_GamePlayPointBar = Add<UISlider>("m_GamePlayPointBar", gm.m_GamePlayScene);
        // The play stars have no wait. The result stars below wait 0.3, 0.6 and 0.9 s, so they pop
        // one after another.
        gm.m_tsStarObject = Array(3, i => Star("m_tsStarObject" + i, gm.m_GamePlayScene, 0f));
        gm.m_TransAddPoint = Obj("m_TransAddPoint", gm.m_GamePlayScene).transform;
        gm.m_AddPointObj = Obj("m_AddPointObj", gm.m_GamePlayScene, false);
        gm.m_CurStage = Obj("m_CurStage", ui);
        gm.m_CurStageLabel = Label("m_CurStageLabel", gm.m_CurStage);
        gm.m_StageBtn = Button("m_StageBtn", ui);
        gm.m_ShopBtn = Button("m_ShopBtn", ui);
        gm.m_OptionBtn = Button("m_OptionBtn", ui);
        gm.m_IOSSountBtn = Button("m_IOSSountBtn", ui);

        // Game over, with the offer to continue, and the clear result.
        gm.m_GameOver = Obj("m_GameOver", ui, false);
        gm.m_CompletedLabel = Label("m_CompletedLabel", gm.m_GameOver);
        gm.m_RelayCheck = Button("m_RelayCheck", gm.m_GameOver);
        gm.m_RelayColl = Add<UISprite>("m_RelayColl", gm.m_RelayCheck);
        gm.m_RelayColl.spriteName = "relay_time";
        // No field holds the restart button, or the next, buy and cancel buttons below. They can
        // be reached only by name.
        Button("RestartButton", gm.m_GameOver);
        gm.m_GameClear = Obj("m_GameClear", ui, false);
        gm.m_StageClearLabel = Label("m_StageClearLabel", gm.m_GameClear);
        gm.m_taresultStarObject = Array(3, i => Star("m_taresultStarObject" + i, gm.m_GameClear, 0.3f * (i + 1)));
        Button("NextButton", gm.m_GameClear);

        // Options, the no-ads popup, the loading overlays.
        OptionScene option = Add<OptionScene>("OptionScene", ui);
        gm.m_OptionPopup = Obj("m_OptionPopup", ui, false);
        option.m_GoogleLabel = Label("m_GoogleLabel", gm.m_OptionPopup);
        option.m_soundIcon = Add<UISprite>("m_soundIcon", gm.m_OptionPopup);
        option._Btn_NoAds = Button("_Btn_NoAds", gm.m_OptionPopup);
        option._NoAdsLabel = Label("_NoAdsLabel", option._Btn_NoAds);
        gm.m_OptionPopupIOS = Obj("m_OptionPopupIOS", ui, false);
        option.m_SoundIconIOS = Add<UISprite>("m_SoundIconIOS", gm.m_OptionPopupIOS);
        option._NoAdsLabelOS = Label("_NoAdsLabelOS", gm.m_OptionPopupIOS);
        option.NoAdsPopup = Obj("NoAdsPopup", ui, false);
        option.NoAdsMsg = Label("NoAdsMsg", option.NoAdsPopup);
        option.NoAdsPopup.AddComponent<ColliderData>();
        // The popup scales from half size to full in 0.2 s. Because its object starts inactive,
        // the tween gets no Update until the popup is shown.
        TweenScale popup = option.NoAdsPopup.AddComponent<TweenScale>();
        popup.from = new Vector3(0.5f, 0.5f, 0.5f);
        popup.duration = 0.2f;
        Button("BuyButton", option.NoAdsPopup);
        Button("CancelButton", option.NoAdsPopup);
        option.m_Loading = Obj("m_Loading", ui, false);
        option.m_LoadingText = Label("m_LoadingText", option.m_Loading);
        option.m_LoadingCircle = Add<UISprite>("m_LoadingCircle", option.m_Loading).gameObject;
        option.m_StartLoading = Obj("m_StartLoading", ui, false);
        option.m_StartLoadingText = Label("m_StartLoadingText", option.m_StartLoading);
        // The field holds the UILocalize, and the label it updates is on the same object. With its
        // key still empty it leaves the label's text as it is.
        option.m_StartCharName = Label("m_StartCharName", option.m_StartLoading).gameObject.AddComponent<UILocalize>();
        option.m_StartCharRoot = Obj("m_StartCharRoot", option.m_StartLoading);

        // The unit shop and the new unit reveal, with their item template.
        UnitListItem itemTemplate = Add<UnitListItem>("UnitListItem");
        itemTemplate.m_target = Add<UIWidget>("m_target", itemTemplate.gameObject);
        gm.m_UnitList = Obj("m_UnitList", ui, false);
        UnitListScene shop = gm.m_UnitList.AddComponent<UnitListScene>();
        shop.m_UnitCountLabel = Label("m_UnitCountLabel", gm.m_UnitList);
        shop.m_NameLabel = Label("m_NameLabel", gm.m_UnitList);
        shop.m_PriceLabel = Label("m_PriceLabel", gm.m_UnitList);
        shop.m_GaneStartOn = Button("m_GaneStartOn", gm.m_UnitList);
        shop.m_GaneStartOff = Button("m_GaneStartOff", gm.m_UnitList);
        // The centring component's object is named m_ItemRoot and is also the shop's item root.
        // Items placed there are the children it centres on when it is enabled.
        shop.m_CenteronChild = Add<UICenterOnChild>("m_ItemRoot", gm.m_UnitList);
        shop.m_ItemRoot = shop.m_CenteronChild.transform;
        shop.m_ItemObject = itemTemplate.gameObject;
        // The gold label has no field; the UIUpdateGoldLabel on it is its only link.
        Label("GoldLabel", gm.m_UnitList).gameObject.AddComponent<UIUpdateGoldLabel>();
        GoldAddADSCheck goldAds = Add<GoldAddADSCheck>("GoldAddADSCheck", gm.m_UnitList);
        goldAds.m_GoldShopAdsPlayButton = Button("m_GoldShopAdsPlayButton", goldAds.gameObject);
        goldAds.m_GoldShopAdsWaitButton = Button("m_GoldShopAdsWaitButton", goldAds.gameObject);
        goldAds.m_GoldShopAdsWaitLabel = Label("m_GoldShopAdsWaitLabel", goldAds.m_GoldShopAdsWaitButton);

        gm.m_NewUnit = Obj("m_NewUnit", ui, false);
        NewUnitScene reveal = gm.m_NewUnit.AddComponent<NewUnitScene>();
        reveal.m_EffectWidget = Add<UIWidget>("m_EffectWidget", gm.m_NewUnit);
        // Sized to the screen as it is when the scene is built; later changes to the screen do not
        // reach it.
        reveal.m_EffectWidget.width = Screen.width;
        reveal.m_EffectWidget.height = Screen.height;
        UISfxParticleRender effect = Add<UISfxParticleRender>("m_UnitEffect", gm.m_NewUnit);
        effect.m_target = reveal.m_EffectWidget;
        Add<MeshRenderer>("Particles", effect.gameObject);
        reveal.m_UnitEffect = effect.gameObject;
        reveal.m_UnitName = Label("m_UnitName", gm.m_NewUnit).gameObject.AddComponent<UILocalize>();
        reveal.m_ItemRoot = Obj("m_ItemRoot", gm.m_NewUnit).transform;
        reveal.m_ItemObject = itemTemplate.gameObject;

        // Stage select, with its item template.
        StageItem stageItem = Add<StageItem>("StageItem");
        stageItem.m_ItemTitleLabel = Label("m_ItemTitleLabel", stageItem.gameObject);
        stageItem.m_StageOff = Add<UISprite>("m_StageOff", stageItem.gameObject).gameObject;
        stageItem.m_StageOff.GetComponent<UISprite>().spriteName = "stage_lock";
        stageItem.m_StageOn = Add<UISprite>("m_StageOn", stageItem.gameObject).gameObject;
        stageItem.m_StageOn.GetComponent<UISprite>().spriteName = "stage_open";
        stageItem.m_StartObj = Array(3, i => Add<UISprite>("m_StartObj" + i, stageItem.m_StageOn).gameObject);
        foreach (GameObject star in stageItem.m_StartObj)
            star.GetComponent<UISprite>().spriteName = "star";
        stageItem.m_SfxNextObj = Add<UISprite>("m_SfxNextObj", stageItem.m_StageOn).gameObject;
        stageItem.m_SfxNextObj.GetComponent<UISprite>().spriteName = "next";
        StageStartManager stages = Add<StageStartManager>("StageStartManager", ui);
        stages.m_StageItemPage = Obj("m_StageItemPage", ui);
        stages.m_AllStarCount = Label("m_AllStarCount", stages.m_StageItemPage);
        stages.m_StagePanel = Add<UIPanel>("m_StagePanel", stages.m_StageItemPage);
        stages.m_StagePanel.gameObject.AddComponent<UIScrollView>();
        stages.m_StagePanel.gameObject.AddComponent<UIScrollBar>();
        stages.m_StageItem = stageItem.gameObject;

        // Cross-promotion: the game list and the popup.
        GamelistItem gameItem = Add<GamelistItem>("GamelistItem");
        // The shop's m_NameLabel is also named m_NameLabel but sits under the hidden m_UnitList.
        // Program.Find prefers an active object, so "m_NameLabel" alone reaches this template's
        // label.
        gameItem.m_NameLabel = Label("m_NameLabel", gameItem.gameObject);
        gameItem.m_Icon = Add<UISprite>("m_Icon", gameItem.gameObject);
        ObmenexGames games = Add<ObmenexGames>("ObmenexGames", ui);
        games.m_GameListPage = Obj("m_GameListPage", ui);
        games.m_GameListPanel = Add<UIPanel>("m_GameListPanel", games.m_GameListPage);
        games.m_GameListItemScrollView = games.m_GameListPanel.gameObject.AddComponent<UIScrollView>();
        games.m_GameListItemScrollBar = games.m_GameListPanel.gameObject.AddComponent<UIScrollBar>();
        games.m_GameListItem = gameItem.gameObject;
        ObmenexPopup promo = Add<ObmenexPopup>("ObmenexPopup", ui);
        // Each pair holds the hidden "Installed" button first and the "Install" button second.
        GameObject[] AppCheck(int n)
        {
            return new[] { Button("Installed" + n, promo.gameObject, false), Button("Install" + n, promo.gameObject, false) };
        }
        promo.m_AppCheck1 = AppCheck(1);
        promo.m_AppCheck2 = AppCheck(2);
        promo.m_AppCheck3 = AppCheck(3);

        // The developer page.
        gm.m_DeveloperInfo = Obj("m_DeveloperInfo", ui);
        gm.m_DeveloperCurStage = Label("m_DeveloperCurStage", gm.m_DeveloperInfo);
        gm.m_DeveloperPage = Obj("m_DeveloperPage", ui);
        DeveloperPage dev = gm.m_DeveloperPage.AddComponent<DeveloperPage>();
        dev._text = Label("_text", dev.gameObject);
        dev._SaveText = Label("_SaveText", dev.gameObject);
        dev._stageText = Label("_stageText", dev.gameObject);
        // The group caption starts as "Group". The other developer labels start empty.
        dev._groupText = Label("_groupText", dev.gameObject, "Group");
        dev._groupInput = Add<UIInput>("_groupInput", dev.gameObject);
        dev.savefileBtn = Button("savefileBtn", dev.gameObject);
        dev.resetcur = Button("resetcur", dev.gameObject);
        dev.resetnext = Button("resetnext", dev.gameObject);
        dev.allReset = Button("allReset", dev.gameObject);

        // The managers.
        foreach (Type manager in new[] { typeof(GPSManager), typeof(SaveDataManager), typeof(UserLogDataManager), typeof(DataManager),
            typeof(BilingManager), typeof(IGCManager) })
            roots.Add(Obj(manager.Name).AddComponent(manager).gameObject);
        AdMobManager ads = Add<AdMobManager>("AdMobManager");
        ads.m_CIBanner = Obj("m_CIBanner", ads.gameObject);
        roots.Add(ads.gameObject);
        LoadMapData map = Add<LoadMapData>("LoadMapData");
        map.m_devPage = dev;
        roots.Add(map.gameObject);
        // Applied once every child is in place. A child's world offset is its local offset times
        // this scale, so 640 local units span one world unit.
        ui.transform.localScale = new Vector3(1f / 640f, 1f / 640f, 1f / 640f);
        Host.Building = false;
        return roots;
    }

    /// <summary>The map editor's scene; its roots, which the caller loads.</summary>
    public static List<GameObject> MapEdit()
    {
        // Prefabs does nothing here if Game already ran in this process.
        Host.Building = true;
        Prefabs();
        EditTileData tile = Add<EditTileData>("EditTile");
        MapEditManager editor = Add<MapEditManager>("MapEditManager");
        GameObject rig = Obj("m_TransCamera");
        editor.m_TransCamera = rig.transform;
        editor.m_MainCamera = Add<Camera>("m_MainCamera", rig);
        editor.m_TransMainCamera = editor.m_MainCamera.transform;
        GameObject pillar = Obj("m_TransPillar");
        editor.m_TransPillar = pillar.transform;
        editor.m_BlockRoot = Obj("m_BlockRoot", pillar);
        editor.m_EditBlock = tile.gameObject;
        GameObject cylinder = Obj("Cylinder");
        editor.Cylinder = Cylinders(cylinder);
        editor.m_curLine = Label("m_curLine", editor.gameObject);
        GameObject map = Add<LoadMapData>("LoadMapData").gameObject;
        Host.Building = false;
        // The EditTile template is not a root. The editor's label is a child of the editor object,
        // so it comes along with it.
        return new List<GameObject> { editor.gameObject, rig, pillar, cylinder, map };
    }
}
