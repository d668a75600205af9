/*
 * Drives the settings screen, which has a root menu and five submenus; SetSettingState makes one
 * of them current through m_subMenu and m_state. Init builds the badge and power-icon grids once
 * and subscribes to name-update results. ShowMenu subscribes the popup and purchase callbacks and
 * refreshes the grids, and HideMenu removes those subscriptions, so the two calls must stay
 * paired. A name change is sent to PlayFabManager, and its result returns through
 * OnNameUpdatedCallback, which reports it on the info label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingMenu : MenuBase {
	public GameObject m_iconPrefab;
	public GameObject m_badgePrefab;

	public tk2dTextMesh m_settingTitle;
	public tk2dBaseSprite m_backButton;

	public GameObject m_rootMenu;
	public GameObject m_creditSubMenu;
	public GameObject m_followUsSubMenu;
	public GameObject m_collectionSubMenu;
	public GameObject m_powerSubMenu;
	public GameObject m_changeNameSubMenu;

	public Transform m_collectionRoot;
	public Vector2 m_badgeOffset;

	public Transform m_powerRoot;
	public Vector2 m_powerIconOffset;

	public Canvas m_changeNameCanvas;
	public InputField m_nameInput;
	public Text m_currentNameLabel;
	public tk2dTextMesh m_infoLabel;
	public GameObject m_confirmChangeNameButton;

	public GameObject m_restoreButton;

	public string m_rootTitle = "SETTINGS";
	public string m_creditTitle = "CREDITS";
	public string m_followUsTitle = "FOLLOW US";
	public string m_collectionTitle = "COLLECTION";
	public string m_powerTitle = "POWER UPS";
	public string m_changeNameTitle = "CHANGE NAME";

	public int m_collectionRow = 4;
	public int m_collectionCol = 4;

	/// <summary>
	/// SetSettingState is the only method that writes these two fields; m_subMenu is null only
	/// until the first call.
	/// </summary>
	private SETTING_STATE m_state;
	private GameObject m_subMenu;

	private List<RankBadge> m_badgeList;
	private List<PowerIcon> m_powerIconList;

	/// <summary>
	/// Must run before ShowMenu, because UpdateCollection and UpdatePowerIcons index into the lists
	/// built here.
	/// </summary>
	public override void Init() {
		base.Init();

		SetSettingState(SETTING_STATE.ROOT);

		MonoSingleton<PlayFabManager>.Instance.OnPlayerNameUpdatedCallback += OnNameUpdatedCallback;
		MonoSingleton<MenuManager>.Instance.SendObjectBackward(m_creditSubMenu.transform);
		MonoSingleton<MenuManager>.Instance.SendObjectBackward(m_followUsSubMenu.transform);

		m_restoreButton.gameObject.SetActive(false);

		InitCollection();
		InitPowerIcons();
	}

	public override void ShowMenu(float duration) {
		// These subscriptions are added on every show and removed in HideMenu; showing twice
		// without hiding would run each handler twice.
		MonoSingleton<MenuManager>.Instance.GetPopupMenu().PopupMenuButtonCallback += PopupMenuButtonCallback;
		MonoSingleton<IAPManager>.Instance.OnPurchaseResultCompleted += OnPurchaseResultCompleted;

		FadeInUI(m_settingTitle.gameObject, duration);
		FadeInUI(m_backButton.gameObject, duration);
		FadeInUI(m_rootMenu, duration);

		UpdateCollection();
		UpdatePowerIcons();
	}

	public override void HideMenu(float duration) {
		MonoSingleton<MenuManager>.Instance.GetPopupMenu().PopupMenuButtonCallback -= PopupMenuButtonCallback;
		MonoSingleton<IAPManager>.Instance.OnPurchaseResultCompleted -= OnPurchaseResultCompleted;

		m_creditSubMenu.gameObject.SetActive(false);
		m_followUsSubMenu.gameObject.SetActive(false);
		m_collectionSubMenu.gameObject.SetActive(false);
		m_powerSubMenu.gameObject.SetActive(false);
		m_changeNameSubMenu.gameObject.SetActive(false);

		FadeOutUI(m_settingTitle.gameObject, duration);
		FadeOutUI(m_backButton.gameObject, duration);
		FadeOutUI(m_rootMenu, duration);
	}

	private void SetSettingState(SETTING_STATE state) {
		// Hide current menu
		if(m_subMenu != null) {
			FadeOutUI(m_subMenu, 0.3f);

			// The change-name Canvas is switched on only in CHANGE_NAME, so it is switched off
			// here when leaving that state.
			if(m_state == SETTING_STATE.CHANGE_NAME) {
				m_changeNameCanvas.gameObject.SetActive(false);
			}

			MonoSingleton<MenuManager>.Instance.SendObjectBackward(m_subMenu.transform);
		}

		// Show new menu
		switch(state) {
			case SETTING_STATE.CREDITS:
				m_settingTitle.text = m_creditTitle;
				m_subMenu = m_creditSubMenu;
				break;
			case SETTING_STATE.FOLLOW_US:
				m_settingTitle.text = m_followUsTitle;
				m_subMenu = m_followUsSubMenu;
				break;
			case SETTING_STATE.ROOT:
				m_settingTitle.text = m_rootTitle;
				m_subMenu = m_rootMenu;
				break;
			case SETTING_STATE.COLLECTION:
				m_settingTitle.text = m_collectionTitle;
				m_subMenu = m_collectionSubMenu;
				break;
			case SETTING_STATE.POWER_UPS:
				m_settingTitle.text = m_powerTitle;
				m_subMenu = m_powerSubMenu;
				break;
			case SETTING_STATE.CHANGE_NAME:
				m_settingTitle.text = m_changeNameTitle;
				m_subMenu = m_changeNameSubMenu;
				m_changeNameCanvas.gameObject.SetActive(true);
				m_infoLabel.gameObject.SetActive(false);

				UpdateChangeNameUI();
				break;
		}

		// The new submenu is faded in, brought forward and activated. m_state is set last so that
		// the check above reads the previous state on the next call.
		FadeInUI(m_subMenu, 0.3f);
		MonoSingleton<MenuManager>.Instance.SendObjectForward(m_subMenu.transform);
		m_subMenu.gameObject.SetActive(true);

		m_state = state;
	}

	private void UpdateChangeNameUI() {
		m_currentNameLabel.text = MonoSingleton<PlayerData>.Instance.GetPlayerName();
		m_nameInput.text = string.Empty;
	}

	public void BackButtonClicked(tk2dUIItem item) {
		// A null item means the call came from AndroidBackButtonClicked, so the click sound is
		// played here instead.
		if(item == null)
			MonoSingleton<AudioManager>.Instance.PlaySFX(SFX.BUTTON_CLICK, 1, 1.0f);

		// From the root, back returns to the main menu; from any submenu it returns to the root.
		if(m_state == SETTING_STATE.ROOT) {
			MonoSingleton<MenuManager>.Instance.SetMenuState(MENU_STATE.MAIN_MENU, false);
		}
		else {
			SetSettingState(SETTING_STATE.ROOT);
		}
	}

	public void CreditsButtonClicked(tk2dUIItem item) {
		SetSettingState(SETTING_STATE.CREDITS);
	}

	public void FollowUsButtonClicked(tk2dUIItem item) {
		SetSettingState(SETTING_STATE.FOLLOW_US);
	}

	public void CollectionButtonClicked(tk2dUIItem item) {
		SetSettingState(SETTING_STATE.COLLECTION);
	}

	public void PowerUpsButtonClicked(tk2dUIItem item) {
		SetSettingState(SETTING_STATE.POWER_UPS);
	}

	public void ChangeNameButtonClicked(tk2dUIItem item) {
		SetSettingState(SETTING_STATE.CHANGE_NAME);
	}

	public void RestoreButtonClicked(tk2dUIItem item) {
		// When IAP is ready, a processing popup stays up until OnPurchaseResultCompleted reports
		// the outcome; otherwise a message popup with empty text is shown.
		if(MonoSingleton<IAPManager>.Instance.IsInitialized()) {
			MonoSingleton<MenuManager>.Instance.ShowPopupMenu(POPUP_MENU_TYPE.PROCESSING, string.Empty);
			MonoSingleton<IAPManager>.Instance.RestorePurchases();
		}
		else {
			MonoSingleton<MenuManager>.Instance.ShowPopupMenu(POPUP_MENU_TYPE.MESSAGE, string.Empty);
		}
	}

	public void FacebookPageButtonClicked(tk2dUIItem item) {
		Global.OpenFBPage();
	}

	public void TwitterButtonClicked(tk2dUIItem item) {
		Global.OpenTwitterPage();
	}

	public void InstagramButtonClicked(tk2dUIItem item) {
		Global.OpenInstagramPage();
	}

	/// <summary>
	/// Builds m_collectionRow × m_collectionCol badges, 16 with the defaults, in row-major order,
	/// so list index = i * m_collectionCol + j. For example, row 1, column 2 sits at (2 * offset.x,
	/// 1 * offset.y), and each badge starts at rank -1.
	/// </summary>
	private void InitCollection() {
		m_badgeList = new List<RankBadge>();

		for(int i = 0; i < m_collectionRow; ++i) {
			for(int j = 0; j < m_collectionCol; ++j) {
				GameObject obj = Instantiate(m_badgePrefab, Vector3.zero, Quaternion.identity);
				obj.transform.parent = m_collectionRoot;

				Vector3 pos = obj.transform.localPosition;
				pos.x = j * m_badgeOffset.x;
				pos.y = i * m_badgeOffset.y;
				obj.transform.localPosition = pos;

				RankBadge badge = obj.GetComponent<RankBadge>();
				badge.SetRank(-1);
				m_badgeList.Add(badge);
			}
		}
	}

	private void UpdateCollection() {
		int playerRank = MonoSingleton<PlayerData>.Instance.GetRank();

		for(int i = 0; i < m_badgeList.Count; ++i) {
			// Badge i shows rank i once the player's rank reaches the rank it requires; badges
			// that are already set are never reset to -1 here.
			if(MonoSingleton<PlayerData>.Instance.GetBadgeRequiredRank(i) <= playerRank) {
				m_badgeList[i].SetRank(i);
			}
		}
	}

	/// <summary>
	/// Builds a fixed 3×3 grid of nine icons plus a tenth icon centred below it at column 1, row 3,
	/// with z = -1. Each icon gets the press-scale and click handlers.
	/// </summary>
	private void InitPowerIcons() {
		m_powerIconList = new List<PowerIcon>();

		for(int i = 0; i < 3; ++i) {
			for(int j = 0; j < 3; ++j) {
				GameObject obj = Instantiate(m_iconPrefab, Vector3.zero, Quaternion.identity);
				obj.transform.parent = m_powerRoot;

				// The base comes from the prefab's local position, so its z is kept for the nine
				// grid icons.
				Vector3 vPos = m_iconPrefab.transform.localPosition;
				vPos.x = j * m_powerIconOffset.x;
				vPos.y = i * m_powerIconOffset.y;
				obj.transform.localPosition = vPos;

				tk2dUIItem item = obj.GetComponent<tk2dUIItem>();
				item.OnDownUIItem += ButtonDown;
				item.OnUpUIItem += ButtonUp;
				item.OnClickUIItem += OnPowerIconButtonClicked;

				m_powerIconList.Add(obj.GetComponent<PowerIcon>());
			}
		}


		GameObject vObj = Instantiate(m_iconPrefab, Vector3.zero, Quaternion.identity);
		vObj.transform.parent = m_powerRoot;

		Vector3 pos = m_iconPrefab.transform.localPosition;
		pos.x = 1 * m_powerIconOffset.x;
		pos.y = 3 * m_powerIconOffset.y;
		pos.z = -1f;
		vObj.transform.localPosition = pos;

		tk2dUIItem it = vObj.GetComponent<tk2dUIItem>();
		it.OnDownUIItem += ButtonDown;
		it.OnUpUIItem += ButtonUp;
		it.OnClickUIItem += OnPowerIconButtonClicked;

		m_powerIconList.Add(vObj.GetComponent<PowerIcon>());
	}

	private void UpdatePowerIcons() {
		// Icon i shows powers[i], so the returned order must not hold more than the ten icons
		// built in InitPowerIcons.
		POWER_UP_TYPE[] powers = MonoSingleton<PowerUpManager>.Instance.GetPowerOrders(true);

		for(int i = 0; i < powers.Length; ++i) {
			m_powerIconList[i].SetPowerIcon(powers[i], MonoSingleton<PowerUpManager>.Instance.GetPowerUpTier(powers[i]));
		}
	}

	private void OnPowerIconButtonClicked(tk2dUIItem item) {
		PowerIcon icon = item.GetComponent<PowerIcon>();

		// Only icons with a tier above zero open the details popup; a tier-0 click plays only the
		// press effect.
		if(icon.PowerTier > 0) {
			PopupMenu popup = MonoSingleton<MenuManager>.Instance.ShowPopupMenu(POPUP_MENU_TYPE.POWER_UP, string.Empty);
			popup.SetPowerPopupInfo(icon.PowerType, MonoSingleton<PowerUpManager>.Instance.GetPowerUpName(icon.PowerType), 
									MonoSingleton<PowerUpManager>.Instance.GetPowerUpDescription(icon.PowerType), 
									MonoSingleton<PowerUpManager>.Instance.GetPowerUpDuration(icon.PowerTier));
		}
	}
												
	/// <summary>
	/// The info label shows a red error when the player is not logged in or the input is not
	/// alphanumeric; otherwise the request is sent and its result arrives in OnNameUpdatedCallback.
	/// </summary>
	public void ConfirmChangeNameButtonClicked(tk2dUIItem item) {
		m_infoLabel.gameObject.SetActive(true);

		if (MonoSingleton<PlayFabManager>.Instance.IsLoggedIn) {
			if(UIUtils.IsAlphanumeric(m_nameInput.text)) {
				m_infoLabel.color = Color.white;
				m_infoLabel.text = "Updating...";
				MonoSingleton<PlayFabManager>.Instance.UpdateUserDisplayName(m_nameInput.text);
			}
			else {
				m_infoLabel.color = Color.red;
				m_infoLabel.text = "Alphanumeric characters only";
			}
		}
		else {
			m_infoLabel.color = Color.red;
			m_infoLabel.text = "Player is not logged in.";
		}
	}

	private void OnPurchaseResultCompleted(bool success, string id) {
		// The result is shown only while this menu's object is active.
		if (gameObject.activeSelf) {
			if(success) {
				MonoSingleton<MenuManager>.Instance.ShowPopupMenu(POPUP_MENU_TYPE.MESSAGE, "Restore Success");
			}
			else {
				MonoSingleton<MenuManager>.Instance.ShowPopupMenu(POPUP_MENU_TYPE.MESSAGE, "Restore Failed");
			}
		}
	}

	private void PopupMenuButtonCallback(PopupMenu popup, bool isConfirm) {
		// Message and power-up popups close on either button; other types, such as processing, are
		// left open.
		if(popup.PopupMenuType == POPUP_MENU_TYPE.MESSAGE || popup.PopupMenuType == POPUP_MENU_TYPE.POWER_UP) {
			MonoSingleton<MenuManager>.Instance.HidePopupMenu();
		}
	}

	private void OnNameUpdatedCallback(bool success, string name) {
		m_infoLabel.gameObject.SetActive(true);

		// On success the name is stored, the labels are refreshed and the input is cleared, and
		// the leaderboards are updated. On failure, the name argument holds the error text, which
		// is shown in red.
		if (success) {
			m_infoLabel.text = "Success";
			m_infoLabel.color = Color.green;

			MonoSingleton<PlayerData>.Instance.SetPlayerName(name);
			UpdateChangeNameUI();
			MonoSingleton<PlayFabManager>.Instance.UpdateLeaderboards();
		}
		else {
			m_infoLabel.text = name;
			m_infoLabel.color = Color.red;
		}
	}

	public override void AndroidBackButtonClicked() {
		BackButtonClicked(null);
	}
}
