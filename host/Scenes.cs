// What each build index holds, as the Unity scenes would: scene 0 is the Loader, scene 1 the game.
using BrataRen.CityMerge;
using System;
using System.Linq;
using BrataRen.CityMerge.Controls;
using BrataRen.CityMerge.Trackers;
using BrataRen.CityMerge.UI;
using BrataRen.CityMerge.UI.Views;
using BrataRen.Framework.DataBinding.UnityComponents;
using BrataRen.Framework.UI;
using Game.Scripts.Controllers.UI.Panels;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace CityMerge.Host
{
    public static class Scenes
    {
        public static void Register()
        {
            Player.RegisterScene(0, BuildLoader);
            Player.RegisterScene(1, BuildGame);
        }

        private static void BuildLoader()
        {
            var root = new GameObject("Loader");
            root.SetActive(false);
            var loader = root.AddComponent<Loader>();
            loader.loadingSceneRoot = new GameObject("LoadingSceneRoot");
            loader.loadingSceneRoot.transform.SetParent(root.transform);
            root.SetActive(true);
        }

        /// <summary>
        /// The objects the game's behaviours look for: the three cameras by tag, the terrain the
        /// pointer is cast onto, the event system, the input manager, the canvas and Main.
        /// </summary>
        private static void BuildGame()
        {
            AddCamera("Main Camera", "MainCamera");
            AddCamera("Drag Camera", "DragCamera");
            AddCamera("UI Camera", "UICamera");
            var terrain = new GameObject("Terrain");
            terrain.layer = LayerMask.NameToLayer("Terrain");
            terrain.AddComponent<BoxCollider>().size = new Vector3(1000, 1000, 1);
            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("InputManager").AddComponent<InputManager>();
            BuildCanvas();
            new GameObject("Main").AddComponent<Main>();
        }

        /// <summary>The panels by id, as the scene's canvas holds them; a panel the code only pushes by id is a plain view.</summary>
        private static readonly (string id, Type view)[] Views =
        {
            ("bottom_panel_view", typeof(BottomPanelView)), ("shop_panel_view", typeof(ShopPanelView)),
            ("shop_panel_view_second", typeof(ShopPanelView)), ("shop_panel_view_third", typeof(ShopPanelView)),
            ("accumulated_currency_panel", typeof(AccumulatedCurrencyPanelView)), ("achievement_panel", typeof(AchievementPanelView)),
            ("currency_redirect_shop_view", typeof(CurrShopRedirectPanelView)), ("currency_shop_view", typeof(CurrencyShopPanelView)),
            ("diamond_panel", typeof(DiamondPanelView)), ("double_gold_production_panel", typeof(DoubleGoldProductionPanelView)),
            ("doubled_panel", typeof(DoubledPanelView)), ("drop_increase_shop_panel", typeof(DropIncreaseShopView)),
            ("error_panel", typeof(ErrorPanelView)), ("event_error_panel", typeof(EventErrorPanelView)),
            ("faster_crates_popup", typeof(FasterCratesPanelView)), ("info_panel", typeof(InfoPanelView)),
            ("mystery_panel", typeof(MysteryBoxPanelView)), ("new_building_panel", typeof(NewBuildingPanelView)),
            ("prestige_panel", typeof(PrestigePanelView)), ("rate_us", typeof(RateUsPanelView)),
            ("remove_ads_popup", typeof(RemoveAdsPanelView)), ("settings_panel", typeof(SettingsView)),
            ("starter_pack_panel", typeof(StarterPackPanelView)), ("warning_panel", typeof(WarningPanelView)),
            ("winter_chest_panel", typeof(WinterChestPanel)), ("event_panel", typeof(UIView)), ("loading_panel", typeof(UIView)),
            ("transitions_panel", typeof(UIView)), ("prestige_accept_panel", typeof(UIView)),
            ("prestige_info_panel", typeof(UIView)), ("new_winter_chest_info_panel", typeof(UIView))
        };

        /// <summary>The main screen's buttons by the "gamedata" key that shows them.</summary>
        private static readonly (string button, string key)[] Shown =
        {
            ("changeMainWorldButton", GameDataContext.UI_WORLD_BUTTON_CHANGE), ("changeSunsetWorldButton", GameDataContext.UI_SUNSETLAND_WORLD_BUTTON_CHANGE),
            ("changeWinterWorldButton", GameDataContext.UI_WINTER_WORLD_BUTTON_CHANGE), ("dropIncreaseButton", GameDataContext.UI_INGAME_SHOPBUTTON_ACTIVE),
            ("removeAdsButton", GameDataContext.UI_INGAME_REMOVEADS_ACTIVE), ("prestigeButton", GameDataContext.PRESTIGE_BUTTON_ACTIVE),
            ("winterChestBonusButton", GameDataContext.UI_WINTER_CHEST_BONUS_ACTIVE), ("StarterPackButton", GameDataContext.UI_STARTERPACK_BUTTON_ACTIVE),
            ("sunsetCrateTimerRewardedButton", GameDataContext.SUNSET_CRATE_TIMER_REWARDED_BUTTON_ACTIVE),
            // Each land's own buttons: the sunset crate timer's (under its own key too) and the double-gold ones.
            ("sunsetCrateTimerRewardedButton", GameDataContext.UI_WORLD_SUNSET), ("doubleGoldButton", GameDataContext.UI_WORLD_MAIN),
            ("winterlandDoubleGoldProduction", GameDataContext.UI_WORLD_WINTER)
        };

        /// <summary>
        /// The canvas: the navigation controller with its event system and ad and purchase
        /// controllers, and the panels under it, hidden until pushed but the bottom panel.
        /// </summary>
        private static void BuildCanvas()
        {
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.SetActive(false);
            ((RectTransform)canvas.transform).sizeDelta = Device.ScreenSize;
            canvas.transform.position = Device.ScreenSize / 2;
            canvas.AddComponent<CanvasScaler>();
            canvas.AddComponent<UIEventSystem>();
            foreach ((string id, Type type) in Views)
            {
                var view = new GameObject(id, typeof(RectTransform));
                view.transform.SetParent(canvas.transform, false);
                view.SetActive(id == "bottom_panel_view");
                ((UIView)view.AddComponent(type)).viewId = id;
            }
            // The top bar's icons and marks, found by tag, that the effects fly to and pulse.
            foreach (string tag in new[] { "ExperienceBarPivot", "XpIcon", "CurrencyIcon", "bonus", "winter_chest_bonus" })
                new GameObject(tag, typeof(RectTransform)) { tag = tag }.transform.SetParent(canvas.transform, false);
            foreach (UIView view in canvas.GetComponentsInChildren<UIView>(true)) Wiring.Fill(view);
            var mystery = canvas.GetComponentInChildren<MysteryBoxPanelView>(true);
            // The respin button lies in its text, in its container: the result's lock hides the text and so the button.
            mystery.watchAdsText.transform.SetParent(mystery.rewardedContainer.transform, false);
            mystery.rewardedButton.transform.SetParent(mystery.watchAdsText.transform, false);
            var currencyShop = canvas.GetComponentInChildren<CurrencyShopPanelView>(true);
            AddList<ShopItemController>(currencyShop, "currShop.items", currencyShop.shopItemRoot);
            var achievements = canvas.GetComponentInChildren<AchievementPanelView>(true);
            achievements.achievementListComponentBinding = AddList<AchievementItemController>(achievements, "achievements.items", achievements.achievementItemRoot);
            // Each shop's list shows the items of the "gamedata" context, one ShopItem prefab per item.
            foreach (ShopPanelView shop in canvas.GetComponentsInChildren<ShopPanelView>(true))
            {
                shop.gameObject.AddComponent<ContextComponent>().targetContextId = "gamedata";
                shop.shopListComponentBinding.path = "shop.items";
                shop.shopListComponentBinding.prefab = Resources.Load<GameObject>("Prefabs/ShopItem").GetComponent<ShopItemController>();
                shop.shopListComponentBinding.scrollContent.gameObject.AddComponent<LayoutGroup>();
                shop.shopItemRoot = shop.shopListComponentBinding.scrollContent.gameObject;
            }
            Wiring.Add<MergeCityNavigationController>(canvas);
            Wiring.Add<AdsController>(canvas);
            Wiring.Add<InAppController>(canvas);
            // The winter event's button: the scene wires it to the navigation's GoWinterLand, which no code calls.
            var winterEvent = new GameObject("winterEventButton", typeof(RectTransform));
            winterEvent.transform.SetParent(canvas.transform, false);
            winterEvent.AddComponent<Button>().onClick.AddListener(canvas.GetComponent<MergeCityNavigationController>().GoWinterLand);
            // The two panels no code opens: each gets a scene button that pushes it, as the winter event's does.
            foreach ((string button, string view) in new[] { ("dropIncreaseOfferButton", "drop_increase_shop_panel"), ("rateUsButton", "rate_us") })
            {
                var offer = new GameObject(button, typeof(RectTransform));
                offer.transform.SetParent(canvas.transform, false);
                offer.AddComponent<Button>().onClick.AddListener(() => canvas.GetComponent<MergeCityNavigationController>().PushView(view));
            }
            for (int i = 0; i < canvas.transform.childCount; i++)
                if (canvas.transform.GetChild(i).GetComponent<Button>() != null)
                    canvas.transform.GetChild(i).gameObject.AddComponent<ButtonTracker>().type = canvas.transform.GetChild(i).name;
            // The land and bonus buttons sit at the screen's right edge, from where their tweens slide them in and out.
            foreach (string name in new[] { "changeMainWorldButton", "changeSunsetWorldButton", "changeWinterWorldButton", "townSwitchBonusButton" })
                ((RectTransform)canvas.transform.Find(name)).anchorMin = ((RectTransform)canvas.transform.Find(name)).anchorMax = new Vector2(1, 0.5f);
            // The main screen's buttons that the "gamedata" context shows and hides: each is the first child of a
            // holder that fills its parent and carries an ActiveBinding on the key (a button of two keys, one in each).
            canvas.AddComponent<ContextComponent>().targetContextId = "gamedata";
            foreach ((string name, string key) in Shown)
            {
                Transform button = canvas.GetComponentsInChildren<Transform>(true).First(t => t.name == name);
                var holder = new GameObject(name + "Holder", typeof(RectTransform));
                holder.transform.SetParent(button.parent, false);
                ((RectTransform)holder.transform).anchorMin = Vector2.zero;
                ((RectTransform)holder.transform).anchorMax = new Vector2(1, 1);
                button.SetParent(holder.transform, false);
                holder.AddComponent<ActiveBinding>().path = key;
            }
            canvas.SetActive(true);
        }

        /// <summary>
        /// The view's list bound to a path of the "gamedata" context: one item (e.g. a shop item with
        /// its buy button) for each entry, under the view's item root.
        /// </summary>
        private static ListComponentBinding AddList<T>(UIView view, string path, GameObject root) where T : ListItemComponentBinding
        {
            view.gameObject.AddComponent<ContextComponent>().targetContextId = "gamedata";
            var list = new GameObject("list", typeof(RectTransform), typeof(ScrollRect));
            list.transform.SetParent(view.transform, false);
            var item = new GameObject("item", typeof(RectTransform));
            item.SetActive(false);
            var binding = list.AddComponent<ListComponentBinding>();
            binding.path = path;
            binding.prefab = Wiring.Add<T>(item);
            binding.scrollContent = root.transform;
            root.AddComponent<LayoutGroup>();
            return binding;
        }

        private static void AddCamera(string name, string tag)
        {
            var go = new GameObject(name) { tag = tag };
            go.transform.position = new Vector3(0, 0, -10);
            go.AddComponent<Camera>();
        }
    }
}
