/*
 * Drives one modal dialog with three layouts: a yes/no box, a small info box and a power-up card,
 * all sharing a dimming overlay sprite on this object. Callers pick a layout and its text with
 * SetPopupMenuType, may fill the card with SetPowerPopupInfo, then show the menu. ShowMenu and
 * HideMenu fade whichever layout was chosen. Button presses and the Android back button report
 * through PopupMenuButtonCallback, with true for confirm and false for cancel, and the caller
 * decides what happens next.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PopupMenu : MenuBase
{
  public GameObject m_standardPopup;
  public GameObject m_infoPopup;
  public GameObject m_powerPopup;

  public tk2dBaseSprite m_frame;

  public tk2dTextMesh m_descLabel;

  public Canvas m_uiCanvas;
  public Text m_priceLabel;

  public tk2dUIItem m_confirmButton;
  public tk2dTextMesh m_confirmLabel;

  public tk2dUIItem m_cancelButton;
  public tk2dTextMesh m_cancelLabel;

  public tk2dTextMesh m_smallDescLabel;

  public tk2dSprite m_powerIcon;
  public tk2dTextMesh m_powerTitleLabel;
  public tk2dTextMesh m_powerDescLabel;
  public tk2dTextMesh m_powerDurationLabel;

  public delegate void PopupMenuDelegate(PopupMenu menu, bool isConfirm);
  public event PopupMenuDelegate PopupMenuButtonCallback;

  public string m_confirmString = "Yes";
  public string m_cancelString = "No";
  public string m_standardString = "OK";

  /// <summary>
  /// Last type passed to SetPopupMenuType, read through PopupMenuType so a shared callback can tell
  /// which question was answered.
  /// </summary>
  private POPUP_MENU_TYPE m_popupType;

  /// <summary>
  /// Captured in Init. The MESSAGE layout moves the cancel button, so every standard layout
  /// restores these positions first.
  /// </summary>
  private Vector3 m_defaultConfirmPos;
  private Vector3 m_defaultCancelPos;

  private GameObject m_activePopup;

  private tk2dBaseSprite m_overlaySprite;

  /// <summary>
  /// Overlay alpha as authored, captured in Init so ShowMenu fades back to it rather than to full
  /// opacity.
  /// </summary>
  private float m_defaultOverlayOpacity;

  public override void Init()
  {
    base.Init();

    m_activePopup = null;

    m_overlaySprite = GetComponent<tk2dBaseSprite>();
    m_defaultOverlayOpacity = m_overlaySprite.color.a;

    m_defaultConfirmPos = m_confirmButton.transform.localPosition;
    m_defaultCancelPos = m_cancelButton.transform.localPosition;
  }

  /// <summary>
  /// Needs SetPopupMenuType to have run since the last HideMenu, because HideMenu clears
  /// m_activePopup. SetUpdate(true) lets the overlay fade run while time scale is zero.
  /// </summary>
  public override void ShowMenu(float duration)
  {
    FadeInUI(m_activePopup.gameObject, duration);

    TweenUtils.FadeTo(m_overlaySprite, duration, m_defaultOverlayOpacity).SetUpdate(true);
  }

  public override void HideMenu(float duration)
  {
    FadeOutUI(m_activePopup.gameObject, duration);

    TweenUtils.FadeOut(m_overlaySprite, duration).SetUpdate(true);

    m_activePopup = null;
  }

  /// <summary>
  /// Activates exactly one of the three layouts. A non-empty msg replaces the built-in wording; for
  /// example, PROCESSING with no msg shows Processing...
  /// </summary>
  public void SetPopupMenuType(POPUP_MENU_TYPE type, string msg = "")
  {
    m_popupType = type;
    switch (type)
    {
    case POPUP_MENU_TYPE.PROCESSING:
      m_activePopup = m_infoPopup;
      
      m_infoPopup.gameObject.SetActive(true);
      m_standardPopup.gameObject.SetActive(false);
      m_powerPopup.gameObject.SetActive(false);
      
      if (msg != string.Empty)
      {
        m_smallDescLabel.text = msg;
      }
      else
      {
        m_smallDescLabel.text = "Processing...";
      }

      break;
      
    case POPUP_MENU_TYPE.POWER_UP:
      m_activePopup = m_powerPopup;

      m_powerPopup.gameObject.SetActive(true);
      m_infoPopup.gameObject.SetActive(false);
      m_standardPopup.gameObject.SetActive(false);

      break;

    // Every type other than PROCESSING and POWER_UP uses the standard box. It is first reset to
    // two buttons at their Init positions with the price canvas hidden, then adjusted per type
    // below.
    default:
      m_activePopup = m_standardPopup;

      m_standardPopup.gameObject.SetActive(true);
      m_infoPopup.gameObject.SetActive(false);
      m_powerPopup.gameObject.SetActive(false);

      m_confirmButton.transform.localPosition = m_defaultConfirmPos;
      m_cancelButton.transform.localPosition = m_defaultCancelPos;

      m_confirmButton.gameObject.SetActive(true);
      m_confirmLabel.text = m_confirmString;

      m_cancelButton.gameObject.SetActive(true);
      m_cancelLabel.text = m_cancelString;

      m_uiCanvas.gameObject.SetActive(false);

      switch (type)
      {
      case POPUP_MENU_TYPE.QUIT_GAME:
        m_descLabel.text = "Are you sure you want to quit?";
        break;

      case POPUP_MENU_TYPE.IAP_NO_ADS:
        {
          m_uiCanvas.gameObject.SetActive(true);
          string price = MonoSingleton<IAPManager>.Instance.GetProductPrice(IAPManager.kProductIDNonConsumable);
          // When GetProductPrice returns null, the label falls back to the fixed text Only $0.99.
          if (price != null)
          {
            m_priceLabel.text = "Only " + price;
          }
          else
          {
            m_priceLabel.text = "Only $0.99";
          }
          m_descLabel.text = "You will receive:\n1. Remove all Popup Ads\n2. x2 Experience Points";
        }
        break;

      case POPUP_MENU_TYPE.RATE_US:
        m_descLabel.text = "We hope you could rate us 5 stars. This will encourage us to create more awesome contents!";
        break;

      case POPUP_MENU_TYPE.IAP_REMINDER:
        m_descLabel.text = "Do you want to unlock\nx2 Experience Points?";
        break;

      // Single-button layout: confirm is hidden and cancel is centred at x 0 with the standard
      // label. Pressing it therefore reports false.
      case POPUP_MENU_TYPE.MESSAGE:
        m_descLabel.text = "Error";
        
        m_confirmButton.gameObject.SetActive(false);

        Vector3 cancelPos = m_cancelButton.transform.localPosition;
        cancelPos.x = 0f;
        m_cancelButton.transform.localPosition = cancelPos;

        m_cancelLabel.text = m_standardString;

        break;
      }

      // Overrides the per-type text chosen above, so MESSAGE with a msg shows that text instead of
      // Error.
      if (msg != string.Empty)
      {
        m_descLabel.text = msg;
      }
      break;
    }
  }

  public void SetPowerPopupInfo(POWER_UP_TYPE type, string title, string desc, float duration)
  {
    m_powerIcon.SetSprite(PowerUp.GetPowerUpIconName(type));
    m_powerTitleLabel.text = title;
    m_powerDescLabel.text = desc;
    // Uses default float formatting: 10 gives 10 seconds and 7.5 gives 7.5 seconds.
    m_powerDurationLabel.text = duration.ToString() + " seconds";
  }

  public POPUP_MENU_TYPE PopupMenuType
  {
    get
    {
      return m_popupType;
    }
  }

  // ui events
  public void ConfirmButtonClicked(tk2dUIItem item)
  {
    if (PopupMenuButtonCallback != null) PopupMenuButtonCallback(this, true);
  }

  public void CancelButtonClicked(tk2dUIItem item)
  {
    // A null item means the call came from AndroidBackButtonClicked, so the click sound is played
    // here; button presses pass their item and skip it.
    if (item == null)
    {
      MonoSingleton<AudioManager>.Instance.PlaySFX(SFX.BUTTON_CLICK);
    }

    if (PopupMenuButtonCallback != null) PopupMenuButtonCallback(this, false);
  }

  public override void AndroidBackButtonClicked()
  {
    CancelButtonClicked(null);
  }
}
