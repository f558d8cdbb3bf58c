/*
 * Drives one achievement list item: it shows the currency icon pair of the active world and raises
 * OnClaimedEvent with itself when the claim button is clicked. Its Id comes from the last segment
 * of the bound context path.
 */
using BrataRen.Framework.DataBinding.UnityComponents;
using UnityEngine;
using UnityEngine.UI;
using BrataRen.CityMerge.WorldArea;

namespace BrataRen.CityMerge.UI
{
    public class AchievementItemController : ListItemComponentBinding
    {
        public GameObject coin;
        public GameObject money;
        public GameObject aztec;
        
        public GameObject activeCoin;
        public GameObject activeMoney;
        public GameObject activeAztec;
        
        public Button claimButton;
        public Slider ProgressSlider;
        public delegate void OnClickedClaimDelegate(AchievementItemController item);

        public event OnClickedClaimDelegate OnClaimedEvent;

        public int Id
        {
            // Takes the text after the last dot of ContextPath and parses it; e.g. a path ending
            // in .7 gives 7.
            get
            {
                string[] pathSegments = ContextPath.Split('.');
                string idStr = pathSegments[pathSegments.Length - 1];
                int id = -1;
                int.TryParse(idStr, out id);
                return id;
            }
        }

        protected override void Start()
        {
            base.Start();
            // The listener is added once, because Start runs only once per component.
            claimButton.onClick.AddListener(OnClaim);
            Init();
        }

        /// <summary>
        /// Shows exactly one icon pair for each of the First, Second and Third worlds; any other
        /// WorldType value hides all three pairs.
        /// </summary>
        public void Init()
        {
            bool isPrimaryWorld = World.ActiveWorld == WorldType.First;
            coin.SetActive(isPrimaryWorld);
            activeCoin.SetActive(isPrimaryWorld);

            bool isSecondyWorld = World.ActiveWorld == WorldType.Second;
            money.SetActive(isSecondyWorld);
            activeMoney.SetActive(isSecondyWorld);

            bool isThirdWorld = World.ActiveWorld == WorldType.Third;
            aztec.SetActive(isThirdWorld);
            activeAztec.SetActive(isThirdWorld);
        }

        private void OnClaim()
        {
            if (OnClaimedEvent != null) OnClaimedEvent(this);
        }
    }
}
