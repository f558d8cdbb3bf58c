/*
 * Settings panel that exposes its buttons and toggle so a controller can attach callbacks. None of
 * the binds plays a sound.
 */
using BrataRen.Framework.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using BrataRen.CityMerge.Controllers;
using BrataRen.Framework.DataBinding.Core;
using BrataRen.Framework.Services;
using TMPro;

namespace BrataRen.CityMerge.UI.Views
{
    public class SettingsView : UIView
    {
        public Button SoundToggler;
        public Button MusicToggler;
        public Button Close;
        public Button restorePurchases;
        public Button EmailButton;
        public Toggle localNotificationsToggle;
        public TextMeshProUGUI userIdText;
        public GameObject RestorePurchaseContainer;

        public void BindOnSoundToggle(UnityAction callback)
        {
            // The sound and music toggles are plain buttons, so the bound callback gets no state
            // and must track on and off itself.
            this.SoundToggler.onClick.AddListener(callback);
        }

        public void BindOnMusicToggle(UnityAction callback)
        {
            this.MusicToggler.onClick.AddListener(callback);
        }

        public void BindOnCloseButton(UnityAction callback)
        {
            this.Close.onClick.AddListener(callback);
        }

        public void BindOnEmailButton(UnityAction callback)
        {
            this.EmailButton.onClick.AddListener(callback);
        }

        public void BindOnRestorePurchases(UnityAction callback)
        {
            this.restorePurchases.onClick.AddListener(callback);
        }

        /// <summary>
        /// The callback receives the toggle's new isOn value. Setting isOn from code also raises
        /// the event unless SetIsOnWithoutNotify is used.
        /// </summary>
        public void BindOnLocalNotificationsEnabled(UnityAction<bool> callback)
        {
            this.localNotificationsToggle.onValueChanged.AddListener(callback);
        }

        /// <summary>
        /// Hides only the restore button and leaves RestorePurchaseContainer as it is.
        /// </summary>
        public void CloseRestoreButton()
        {
            restorePurchases.gameObject.SetActive(false);
        }
    }
}
