/*
 * Holds the winter chest popup's widgets and switches them on and off, so it keeps no game state
 * of its own. WinterChestPanelController wires its private handlers through the Bind methods,
 * moves the selection highlight with the On…ChestClicked methods, and calls UpdateButtons and
 * UpdateBigChestImage whenever the view appears. The big chest image and the reward texts are not
 * set on widgets here. UpdateBigChestImage writes them as values into the GameDataContext under
 * "ui.popup.winter_chest.*" keys, so whatever is bound to those keys updates the screen.
 */
using BrataRen.CityMerge;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Scripts.Controllers.UI.Panels
{
    public class WinterChestPanel : BrataRen.Framework.UI.UIView
    {
        public Button CloseButton;

        public Image BronzeBadgeImage;
        public Image SilverBadgeImage;
        public Image GoldBadgeImage;

        public Image CoinImage;
        public Image BucksImage;

        /// <summary>
        /// Selection glows: Init and each On…ChestClicked method leave exactly one of these three
        /// active, while UpdateButtons can leave none active, as it does for the Gold state.
        /// </summary>
        public Image BronzeGlow;
        public Image SilverGlow;
        public Image GoldGlow;

        public Image BronzeChestImage;
        public Image SilverChestImage;
        public Image GoldChestImage;

        public Image MainGlow;

        public Button BronzeButton;
        public Button SilverButton;
        public Button GoldButton;
        /// <summary>
        /// Progress bar; the controller sets its fillAmount from 0 to 1 across the three chest
        /// thresholds in fixed segments.
        /// </summary>
        public Image BarImage;
        
        
        /// <summary>
        /// Starts with the bronze glow selected, the same result as OnBronzeChestClicked; the
        /// controller calls it once, after binding the buttons.
        /// </summary>
        public void Init()
        {
            BronzeGlow.gameObject.SetActive(true);
            SilverGlow.gameObject.SetActive(false);
            GoldGlow.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// UnityEvent.AddListener appends rather than replaces, so calling a Bind method twice runs
        /// the callback twice per click; the controller calls each Bind method once, in its
        /// constructor.
        /// </summary>
        public void BindOnCloseButton(UnityEngine.Events.UnityAction callback)
        {
            BrataRen.CityMerge.Audio.AudioController.Inst.PlayEffect("buttonClicked");
            CloseButton.onClick.AddListener(callback);
        }

        public void BindOnBronzeButton(UnityEngine.Events.UnityAction callback)
        {
            BrataRen.CityMerge.Audio.AudioController.Inst.PlayEffect("buttonClicked");
            BronzeButton.onClick.AddListener(callback);
        }
        
        public void BindOnSilverButton(UnityEngine.Events.UnityAction callback)
        {
            BrataRen.CityMerge.Audio.AudioController.Inst.PlayEffect("buttonClicked");
            SilverButton.onClick.AddListener(callback);
        }
        
        public void BindOnGoldButton(UnityEngine.Events.UnityAction callback)
        {
            BrataRen.CityMerge.Audio.AudioController.Inst.PlayEffect("buttonClicked");
            GoldButton.onClick.AddListener(callback);
        }

        /// <summary>
        /// Moves the selection highlight to the chest being previewed; the controller pairs each
        /// call with SwitchBottomRibbonUi to fill in the matching badge and reward texts.
        /// </summary>
        public void OnBronzeChestClicked()
        {
            BronzeGlow.gameObject.SetActive(true);
            SilverGlow.gameObject.SetActive(false);
            GoldGlow.gameObject.SetActive(false);
        }

        public void OnSilverChestClicked()
        {
            SilverGlow.gameObject.SetActive(true);
            BronzeGlow.gameObject.SetActive(false);
            GoldGlow.gameObject.SetActive(false);
        }

        public void OnGoldChestClicked()
        {
            GoldGlow.gameObject.SetActive(true);
            BronzeGlow.gameObject.SetActive(false);
            SilverGlow.gameObject.SetActive(false);
        }

        #region UpdateButtons

        /// <summary>
        /// Updates the buttons based on the winter chest state, Whether they are enabled or not.
        /// </summary>
        public void UpdateButtons(WinterChestState state)
        {
            // The state names the highest chest already reached: that chest's button and every
            // lower one are hidden, and the glow moves to the next chest. Example: Silver hides
            // bronze and silver and shows gold with its glow; Gold hides all three buttons and
            // every glow.
            switch (state)
            {
                case WinterChestState.Bronze:
                    BronzeButton.gameObject.SetActive(false);
                    BronzeGlow.gameObject.SetActive(false);

                    SilverButton.gameObject.SetActive(true);
                    SilverGlow.gameObject.SetActive(true);

                    GoldButton.gameObject.SetActive(true);
                    GoldGlow.gameObject.SetActive(false);
                    break;
                case WinterChestState.Silver:
                    BronzeButton.gameObject.SetActive(false);
                    BronzeGlow.gameObject.SetActive(false);

                    SilverButton.gameObject.SetActive(false);
                    SilverGlow.gameObject.SetActive(false);

                    GoldButton.gameObject.SetActive(true);
                    GoldGlow.gameObject.SetActive(true);
                    break;
                case WinterChestState.Gold:
                    BronzeButton.gameObject.SetActive(false);
                    BronzeGlow.gameObject.SetActive(false);

                    SilverButton.gameObject.SetActive(false);
                    SilverGlow.gameObject.SetActive(false);

                    GoldButton.gameObject.SetActive(false);
                    GoldGlow.gameObject.SetActive(false);
                    break;
                // Any other state, None included, shows all three buttons and makes bronze glow as
                // the first target.
                default:
                    BronzeButton.gameObject.SetActive(true);
                    BronzeGlow.gameObject.SetActive(true);

                    SilverButton.gameObject.SetActive(true);
                    SilverGlow.gameObject.SetActive(false);

                    GoldButton.gameObject.SetActive(true);
                    GoldGlow.gameObject.SetActive(false);
                    break;
            }
        }

        #endregion
        
        #region UpdateBigChestImage

        /// <summary>
        /// Updates the big chest image based on the winter chest state.
        /// It can either update it to be the next chest type or set it to None (NoChest).
        /// </summary>
        /// <param name="state">Represents the current state of the winter chest or the state to switch to.</param>
        public void UpdateBigChestImage(WinterChestState state, GameDataContext gameDataContext)
        {
            // Writes the chest after the given state to the big image key. Example: Bronze writes
            // Silver, so the big image previews the next chest to earn.
            switch (state)
            {
                case WinterChestState.Bronze:
                    gameDataContext.SetValue("ui.popup.winter_chest.big_img", WinterChestState.Silver, BrataRen.CityMerge.WorldArea.WorldType.First);
                    break;
                case WinterChestState.Silver:
                    gameDataContext.SetValue("ui.popup.winter_chest.big_img", WinterChestState.Gold, BrataRen.CityMerge.WorldArea.WorldType.First);
                    break;
                // After Gold no chest is left, so the big image gets None. The badge, coin and
                // bucks texts get the literal string "None", which replaces what
                // SwitchBottomRibbonUi wrote just before.
                case WinterChestState.Gold:
                    gameDataContext.SetValue("ui.popup.winter_chest.big_img", WinterChestState.None, BrataRen.CityMerge.WorldArea.WorldType.First);
                    gameDataContext.SetValue("ui.popup.winter_chest.badge_text", "None", BrataRen.CityMerge.WorldArea.WorldType.First);
                    gameDataContext.SetValue("ui.popup.winter_chest.coin_text", "None", BrataRen.CityMerge.WorldArea.WorldType.First);
                    gameDataContext.SetValue("ui.popup.winter_chest.bucks_text", "None", BrataRen.CityMerge.WorldArea.WorldType.First);
                    break;
                // None, or any unlisted state, points the big image at Bronze, the first chest.
                default:
                    gameDataContext.SetValue("ui.popup.winter_chest.big_img", WinterChestState.Bronze, BrataRen.CityMerge.WorldArea.WorldType.First);
                    break;
            }
        }
        #endregion
    }
}
