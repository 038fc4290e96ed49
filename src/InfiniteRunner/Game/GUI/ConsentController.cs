/*
 * Runs the consent panel. Unless acceptance is already saved, it shows the panel with the continue
 * button disabled, and it fills every label from _Cn text constants. Ticking the privacy checkbox
 * enables continue. OnContinueClick then saves the acceptance, turns on Unity Analytics, saves the
 * interest-based-ads choice and hides the panel. Both choices persist through PlayerPrefsX
 * properties, and SetContinueButtonEnabled keeps the button's look in step with whether it can be
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

namespace InfiniteRunner.Game.GUI
{
    public class ConsentController : CanvasLogic
    {
        public static ConsentController instance;

        [SerializeField]
        private GameObject thisPanel;

        //Continue Button
        [Header("Continue Button")]
        [SerializeField]
        private Button continueButton;

        [SerializeField]
        private UIGradient continueButtonUIGradient;

        [SerializeField]
        private Image continueButtonShadow;

        //Checkboxes
        [Header("Checkbox")]
        [SerializeField]
        private Toggle privayPolicyToggle;

        [SerializeField]
        private Toggle interestBasedAdsToggle;

        //Text
        [Header("Text")]
        [SerializeField]
        private Text consentTitle;

        [SerializeField]
        private Text consentDescription;

        [SerializeField]
        private Text checkboxPrivacyPolicy;

        [SerializeField]
        private Text checkboxInterestBasedAds;

        [SerializeField]
        private Text learnMoreDescription;

        [SerializeField]
        private Text learnMorePrivacyPolicyLink;

        [SerializeField]
        private Text learnMoreTermsOfServiceLink;

        //Colors
        Color green_1 = new Color(46f / 255f, 204f / 255f, 147f / 255f); //#2ECC93
        Color green_2 = new Color(28f / 255f, 189f / 255f, 135f / 255f); //#1CBD87
        Color green_3 = new Color(94f / 255f, 152f / 255f, 167f / 255f); //#5E98A7

        Color grey_1 = new Color(125f / 255f, 125f / 255f, 125f / 255f); //#7D7D7D
        Color grey_2 = new Color(178f / 255f, 178f / 255f, 178f / 255f); //#B2B2B2

        private void Awake()
        {
            instance = this;

            //If the user has accepted privacy policy on a previous run, remove panel.
            if(hasAcceptedPrivacyPolicy)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                // Otherwise the panel starts with continue disabled until the privacy checkbox is
                // ticked.
                thisPanel.SetActive(true);
                SetContinueButtonEnabled(false);
            }

            consentTitle.text = _Cn.text_consent_title;
            consentDescription.text = _Cn.text_consent_description;
            checkboxPrivacyPolicy.text = _Cn.text_consent_checkbox_privacyPolicy;
            checkboxInterestBasedAds.text = _Cn.text_consent_checkbox_ads;
            learnMoreDescription.text = _Cn.text_consent_learnMore;
            learnMorePrivacyPolicyLink.text = _Cn.text_consent_privacyPolicy;
            learnMoreTermsOfServiceLink.text = _Cn.text_consent_termsOfService;
        }

        /// <summary>
        /// Stored through PlayerPrefsX with a default of false, so the panel keeps appearing until
        /// continue is clicked with the privacy box ticked.
        /// </summary>
        public bool hasAcceptedPrivacyPolicy
        {
            get
            {
                return PlayerPrefsX.GetBool("prefs_acceptedPrivacyPolicy", false);
            }

            set
            {
                PlayerPrefsX.SetBool("prefs_acceptedPrivacyPolicy", value);
            }
        }

        /// <summary>
        /// Defaults to true when never saved; OnContinueClick overwrites it with the checkbox
        /// state.
        /// </summary>
        public bool interestBasedAds
        {
            get
            {
                return PlayerPrefsX.GetBool("prefs_interestBasedAds", true);
            }

            set
            {
                PlayerPrefsX.SetBool("prefs_interestBasedAds", value);
            }
        }

        private void OnEnable()
        {
            // Listeners are added on every enable and removed on disable, so re-enabling doesn't
            // stack duplicate handlers. The toggle value passed in is ignored; each handler reads
            // isOn itself.
            privayPolicyToggle.GetComponent<Toggle>().onValueChanged.AddListener((a) => { OnPrivacyCheckboxToggle(); });
            interestBasedAdsToggle.GetComponent<Toggle>().onValueChanged.AddListener((a) => { OnInterestBasedAdsCheckboxToggle(); });
        }

        private void OnDisable()
        {
            privayPolicyToggle.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
            interestBasedAdsToggle.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        }

        public void OnPrivacyCheckboxToggle()
        {
            //If a checkbox is active.
            if (privayPolicyToggle.isOn)
            {
                SetContinueButtonEnabled(true);
            }
            else
            {
                SetContinueButtonEnabled(false);
            }
        }

        public void OnInterestBasedAdsCheckboxToggle()
        {

        }

        public void OnContinueClick()
        {
            //If user accepts to continue, continue
            if (privayPolicyToggle.isOn)
            {
                hasAcceptedPrivacyPolicy = true;
                Analytics.enabled = true;
            }
            //If user does not accept Privacy Policy, do nothing.
            else
            {
                return;
            }

            //If user accepts interesed ads, enable it
            if (interestBasedAdsToggle.isOn)
            {
                interestBasedAds = true;
            }
            else
            {
                interestBasedAds = false;
            }

            this.gameObject.SetActive(false);
        }

        //Utility
        void SetContinueButtonEnabled(bool enabled)
        {
            // Interactable state, gradient colors, middle point and shadow are switched together,
            // so the button looks as clickable as it is.
            continueButton.interactable = enabled;

            Color color1;
            Color color2;

            if (enabled)
            {
                color1 = green_1;
                color2 = green_2;

                continueButtonShadow.gameObject.SetActive(true);
                continueButtonShadow.color = green_3;
                continueButtonUIGradient.m_middlePoint = 0.5f;
            }
            else
            {
                color1 = grey_1;
                color2 = grey_2;
                continueButtonShadow.gameObject.SetActive(false);
                continueButtonUIGradient.m_middlePoint = 0;
            }

            continueButtonUIGradient.m_color1 = color1;
            continueButtonUIGradient.m_color2 = color2;

            //Update UIGradient changes.
            continueButtonUIGradient.enabled = false;
            continueButtonUIGradient.enabled = true;
        }
    }
}
