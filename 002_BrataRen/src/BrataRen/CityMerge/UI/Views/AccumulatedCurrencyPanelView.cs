using BrataRen.CityMerge.Audio;
using BrataRen.Framework.UI;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BrataRen.CityMerge.UI.Views
{
    /// <summary>
    /// The welcome back popup with the offline earnings: a close and a rewarded button for the
    /// plain offer, and the same pair for the extra doubling.
    /// </summary>
    public class AccumulatedCurrencyPanelView : UIView
    {
        public Button closeButton;
        public Button extraCloseButton;
        public Button doubleOfflineGainRewardedButton;
        public Button extraDoubleOfflineGainRewardedButton;

        public void BindOnCloseButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked", false);
            this.closeButton.onClick.AddListener(callback);
        }

        public void BindOnExtraCloseButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked", false);
            this.extraCloseButton.onClick.AddListener(callback);
        }

        public void BindOnRewardedButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked", false);
            this.doubleOfflineGainRewardedButton.onClick.AddListener(callback);
        }

        public void BindOnExtraRewardedButton(UnityAction callback)
        {
            AudioController.Inst.PlayEffect("buttonClicked", false);
            this.extraDoubleOfflineGainRewardedButton.onClick.AddListener(callback);
        }
    }
}
