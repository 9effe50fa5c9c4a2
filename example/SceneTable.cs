using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The scenes are not written, so this table creates the root objects of each scene the code
    /// loads by name, with the references the scene would hold, as Unity loads it.
    /// </summary>
    public static class SceneTable
    {
        public static void Register()
        {
            Engine.Scenes["Login"] = Login;
            Engine.Scenes["Loading"] = Loading;
            Engine.Scenes["Customisation"] = Customisation;
            Engine.Scenes["Map"] = Map;
            UIManager.PrefabLinks = PrefabLinks;
            Engine.ClipPlayed = ClipPlayed;
        }

        /// <summary>Loads the first scene and runs its first frame.</summary>
        public static void Start()
        {
            Register();
            SceneManager.LoadScene("Login");
            Engine.Step();
        }

        static void Login()
        {
            GameObject login = Root("Login");
            global::Login screen = login.AddComponent<global::Login>();
            // The account panel is closed until the account button opens it.
            UI_OfficialAccount panel = login.GetComponentInChildren<UI_OfficialAccount>(true);
            Wire(panel, "UILogin", screen);
            panel.gameObject.SetActive(false);
            login.transform.Find("panelUpdateGame").gameObject.SetActive(false);
            Root("News").AddComponent<UI_Announcement>();
            Activate();
        }

        static void Loading()
        {
            Root("Loading").AddComponent<LoadingScene>();
            Activate();
        }

        static void Customisation()
        {
            CustomizePrefab(Root("Customisation").AddComponent<UI_Customize>());
            Activate();
        }

        /// <summary>
        /// The customise prefab, in its scene and in the profile: the nickname dialog, its
        /// notification and the hourglass are hidden until shown. The dialog holds the input field
        /// whose text the screen's Nickname shows, the notification its text.
        /// </summary>
        static void CustomizePrefab(UI_Customize screen)
        {
            GameObject dialog = (GameObject)Field(screen, "NicknameDialog");
            Text nickname = (Text)Field(screen, "Nickname");
            nickname.transform.SetParent(dialog.transform, false);
            ((Text)Field(screen, "NicknameNotificationText")).transform.SetParent(((GameObject)Field(screen, "NicknameNotification")).transform, false);
            nickname.gameObject.AddComponent<InputField>().onValueChanged.AddListener(text => nickname.text = text);
            foreach (string part in new[] { "NicknameDialog", "NicknameNotification", "Hourglass" })
                ((GameObject)Field(screen, part)).SetActive(false);
        }

        static void Map()
        {
            GameObject camera = Root("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<MapCamera>();
            LocationManager location = Root("LocationManager").AddComponent<LocationManager>();
            Root("ClientCombat").AddComponent<ClientCombat>();
            // The map's ground, where the debug walk's taps land.
            GameObject ground = Root("Ground");
            ground.layer = LayerMask.NameToLayer("SmallMap");
            ground.AddComponent<BoxCollider>();
            Wire(Root("PlayerInput").AddComponent<PlayerInput>(), "locationManager", location);
            Root("Compass").AddComponent<Compass>();
            // The black-out canvas.
            GameObject saver = Root("BatterySaver");
            saver.AddComponent<Canvas>();
            saver.AddComponent<CanvasGroup>();
            saver.AddComponent<BatterySaver>();
            Root("HUD").AddComponent<UIHud>();
            // Not public in the game's assembly; the scene names it all the same.
            Root("ViewportAmbientLightSetter").AddComponent(typeof(global::Login).Assembly.GetType("ViewportAmbientLightSetter"));
            Activate();
        }

        /// <summary>
        /// The clips whose end hides their object, where the game waits for that: the summon
        /// window's close before the fight and its team dialog's exit, the stop's lure panel once
        /// lured, the customise screen's hourglass at its signal, and the hourglass's exit.
        /// </summary>
        static void ClipPlayed(Animator animator, string state)
        {
            if (state == "UI_Close_Fight_SummonBoss" || state == "TeamSettingGoHide" || state == "LureHide" || state == "Signal" || state == "Hourglass_Out")
                animator.gameObject.SetActive(false);
        }

        /// <summary>
        /// What the window prefabs hold beyond their components' blank fields.
        /// </summary>
        static void PrefabLinks(WindowTypes type, GameObject window)
        {
            switch (type)
            {
                case WindowTypes.HeroCatch: CatchWindow(window); break;
                case WindowTypes.HeroStop: StopWindow(window); break;
                case WindowTypes.HeroDetail: LimitSkillRow(window); break;
                case WindowTypes.Shop: ShopWindow(window); break;
                case WindowTypes.AchievementCommon: AchievementWindow(window); break;
                case WindowTypes.DailyLogin: DailyLoginWindow(window); break;
                case WindowTypes.FamilyCandy: CandyWindow(window); break;
                case WindowTypes.Profile: CustomizePrefab((UI_Customize)Field(window.GetComponent<UI_Profile>(), "Customize")); break;
                case WindowTypes.Heroes: HatchPanel(window); break;
                // The search dialog is hidden until the game shows it.
                case WindowTypes.Trading: ((Component)Field(window.GetComponent<UI_Trading>(), "fakeDialogSearch")).gameObject.SetActive(false); break;
                case WindowTypes.WorldBoss:
                    // Its dialogs and the fight's close effect wait for their buttons.
                    foreach (string part in new[] { "RewardDialog", "LeaderboardDialog", "TimetableDialog", "MapDialog", "GameObject_Fight_DEFAULTOFF" })
                        ((GameObject)Field(window.GetComponent<UI_WorldBoss>(), part)).SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// The catch window's prefab: its 3-D scene under coreGameObject (the hunter with the camera
        /// and the launcher, the monster, the dummy its capture clip moves, the director, the catch
        /// effect); the camera is the AR view; the hunter's radar watches the monster; the monster's
        /// result effects by name; the wheel's drag area turns the wheel; the boss fight's parts sit in
        /// its HUD and dialogs.
        /// </summary>
        static void CatchWindow(GameObject window)
        {
            CatchCore core = window.GetComponent<CatchCore>();
            MonsterController monster = core.monsterController;
            Transform scene = core.coreGameObject.transform;
            foreach (Component part in new Component[] { core.hunterTransform, monster, monster.animator, core.director })
                part.transform.SetParent(scene, false);
            core.eff_HeroCatch.transform.SetParent(scene, false);
            core.webCamera.transform.SetParent(core.hunterTransform, false);
            core.launcher.transform.SetParent(core.webCamera.transform, false);
            Wire(core, "ARController", core.webCamera.gameObject.AddComponent<WebCamera>());
            Wire(core.hunterTransform.gameObject.AddComponent<Radar>(), "monster", monster.transform);
            foreach (string effect in new[] { "monster_flee_1", "monster_flee_2", "kimotiii_effect_S", "kimotiii_effect_M", "kimotiii_effect_L", "get_hero_n", "get_hero_s", "get_hero_ss" })
                monster.effectSystem.effectList.Add(Resources.Load<GameObject>("Effects_hero_prefab/" + effect));
            Wire(core.radialShortcut.gameObject.AddComponent<ShortcutInput>(), "shortcut", core.radialShortcut);
            // The boss fight's parts: its HUD, the hero's death dialog, the results and the leaderboard.
            WorldBossFightWindow fight = core.worldbossFightWindow;
            foreach (Component part in new Component[] { fight.Text_BossName, fight.ProgressBarFill_BossHpBar, fight.ProgressBarFill_BossMPBar,
                fight.Fullbar_FightTime, fight.Image_BossHpBarTop, fight.Image_BossHpBarBottom, fight.Text_BarValue, fight.Text_TotalDamage,
                fight.ComboTextGameObject.transform, fight.Button_Skill, fight.Text_HeroName, fight.ProgressBarFill_HeroHP, fight.ProgressBarFill_HeroMP })
                part.transform.SetParent(fight.GameObject_root_WorldBoss.transform, false);
            fight.Text_ComboTextValue.transform.SetParent(fight.ComboTextGameObject.transform, false);
            foreach (Component part in new Component[] { fight.PotionNotEnough.transform, fight.Button_Resurrection, fight.Text26_UseResurrectionItem, fight.Text_LeaveFightReciprocal })
                part.transform.SetParent(fight.FakeDialog_HeroDeath.transform, false);
            fight.PotionNotEnough.SetActive(false);
            foreach (Component part in new Component[] { fight.WinImage, fight.Text26WinResultsText, fight.Text_ExcellentHitValue, fight.Text_NiceHitValue,
                fight.Text_GoodHitValue, fight.Text_TopComboValue, fight.Text_TotalDamageValue, fight.rankLabelGameObject.transform, fight.Text_RankValue })
                part.transform.SetParent(fight.FakeDialog_Win.transform, false);
            fight.leaderboardContent.SetParent(fight.FakeDialog_LeaderBoard_DEFAULTOFF.transform, false);
            fight.leaderboardSelfContent.SetParent(fight.FakeDialog_LeaderBoard_DEFAULTOFF.transform, false);
            // The reward and boss panels are hidden until a catch or a fight shows them.
            core.heroRewardWindow.gameObject.SetActive(false);
            core.worldbossFightWindow.gameObject.SetActive(false);
        }

        /// <summary>
        /// The stop window's big map and lure parts start hidden; a chat row holds its name and text.
        /// </summary>
        static void StopWindow(GameObject window)
        {
            foreach (string part in new[] { "Big", "LureObjAnimator", "LureOnObj" })
                window.transform.Find(part).gameObject.SetActive(false);
            Transform row = window.transform.Find("ChatMessageObj");
            foreach (string part in new[] { "PlayerName", "TextMessage" })
            {
                GameObject text = new GameObject(part);
                text.transform.SetParent(row, false);
                text.AddComponent<Text>();
            }
        }

        /// <summary>
        /// The hatch panel is hidden until the game shows it; the panel is its own button, and a tap
        /// on it hides it again.
        /// </summary>
        static void HatchPanel(GameObject window)
        {
            GameObject hatch = window.GetComponent<Play_HeroHatch>().uiHeroHatch.gameObject;
            hatch.SetActive(false);
            hatch.AddComponent<Button>().onClick.AddListener(() => hatch.SetActive(false));
        }

        /// <summary>
        /// The limit skill row is a prefab that holds its skills' colours and the layout element it
        /// turns on and off.
        /// </summary>
        static void LimitSkillRow(GameObject window)
        {
            GameObject row = Engine.Prefab("LimitSkillItemPrefab");
            Wire(window.GetComponentInChildren<UI_Hero_LimitSkill>(true), "LimitSkillItemPrefab", row);
            row.AddComponent<LayoutElement>();
            // Not public in the game's assembly, as the light setter.
            Component ability = row.GetComponent(typeof(global::Login).Assembly.GetType("UI_Hero_LimitSkill_Ability"));
            ((List<Color>)Field(ability, "skillColorList")).AddRange(new[] { Color.red, Color.yellow, Color.blue });
        }

        /// <summary>
        /// The top-up reward dialog starts hidden; the goods row (goods and diamond packs) and the
        /// honor store row are prefabs whose button buys that row.
        /// </summary>
        static void ShopWindow(GameObject window)
        {
            window.transform.Find("TopupRewardDialog").gameObject.SetActive(false);
            UI_Shop shop = window.GetComponent<UI_Shop>();
            GameObject row = Engine.Prefab("ItemData");
            Wire(shop, "ItemData", row);
            Engine.AddPersistentListener(row.AddComponent<Button>().onClick, row.AddComponent<UI_ShopItemData>().OnPurchaseItem);
            GameObject honorRow = Engine.Prefab("HonorShopItemData");
            Wire(shop, "HonorShopItemData", honorRow);
            UI_HonorShopItemData honor = honorRow.AddComponent<UI_HonorShopItemData>();
            Engine.AddPersistentListener(((Button)Field(honor, "ItemButton")).onClick, honor.OnPurchaseItem);
        }

        /// <summary>
        /// The achievement tab starts on, and each tab's list sits in its scroll view; the collection
        /// row is a prefab whose claim button sits in its claim part.
        /// </summary>
        static void AchievementWindow(GameObject window)
        {
            UI_AchievementCommon achievements = window.GetComponent<UI_AchievementCommon>();
            achievements.achToggle.isOn = true;
            achievements.uiAchievement.transform.SetParent(achievements.achScrollView.transform, false);
            achievements.uiCollection.transform.SetParent(achievements.collectScrollView.transform, false);
            GameObject prefab = Engine.Prefab("typeCollectionDataPrefab");
            Wire(achievements.uiCollection, "typeCollectionDataPrefab", prefab);
            TypeCollectionData row = prefab.AddComponent<TypeCollectionData>();
            row.collectBtn.transform.SetParent(row.collectBtnObj.transform, false);
        }

        /// <summary>
        /// The candy bag starts hidden, and its close button hides it.
        /// </summary>
        static void CandyWindow(GameObject window)
        {
            UI_FamilyCandy candy = window.GetComponent<UI_FamilyCandy>();
            GameObject bag = (GameObject)Field(candy, "FakeDialog_CandyBag");
            bag.SetActive(false);
            ((Button)Field(candy, "closeBtn")).onClick.AddListener(() => bag.SetActive(false));
        }

        /// <summary>
        /// The daily login grid holds its seven days and the accumulated-days slot.
        /// </summary>
        static void DailyLoginWindow(GameObject window)
        {
            UI_DailyLogin dailyLogin = window.GetComponent<UI_DailyLogin>();
            for (int i = 0; i < 7; i++)
            {
                GameObject day = new GameObject("rewardIcons (" + i + ")");
                day.transform.SetParent(window.transform, false);
                day.AddComponent<DailyLoginRewardData>();
                dailyLogin.rewardIcons.Add(day);
            }
            dailyLogin.accumulatedDayRewardIcon.AddComponent<DailyLoginRewardData>().rewardType = (DailyLoginRewardType)1;
        }

        static readonly List<GameObject> loaded = new List<GameObject>();

        // A scene's objects wake together once all are loaded, so roots start inactive.
        static GameObject Root(string name)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            loaded.Add(go);
            return go;
        }

        // Each scene holds an event system, which keeps what was last clicked selected.
        static void Activate()
        {
            Root("EventSystem").AddComponent<EventSystem>();
            foreach (GameObject go in loaded) go.SetActive(true);
            loaded.Clear();
        }

        static object Field(Component target, string field)
        {
            return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
        }

        /// <summary>Sets a serialized field as the scene file would; the placeholder it held goes.</summary>
        static void Wire(Component target, string field, UnityEngine.Object value)
        {
            FieldInfo info = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            GameObject placeholder = info.GetValue(target) as GameObject ?? (info.GetValue(target) as Component)?.gameObject;
            info.SetValue(target, value);
            if (placeholder != null) UnityEngine.Object.DestroyImmediate(placeholder);
        }
    }
}
