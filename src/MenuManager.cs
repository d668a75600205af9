/*
 * Navigates between menus with a stack of MenuBase. SetMenuState maps a state to a menu and
 * cancels any pending hide of it. Unless the call is additive, it pops and fades out every stacked
 * menu, then shows and pushes the target. Popups are pushed on top without clearing the stack. It
 * also sets frame rate and touch input, holds StartGame until audio has loaded, forwards the back
 * key to the top menu, and schedules the local notification while the app is paused.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

public class MenuManager : MonoSingleton<MenuManager> {
    public float m_fadeDuration = 0.3f;
    public float m_menuOffsetY = -30f;
    public string m_localNotifMsg = "Asteroids spotted! Please come back to defend the perimeter!";
    public tk2dUICamera m_uiCamera;
    public MainMenu m_mainMenu;
    public GameMenu m_gameMenu;
    public EndMenu m_endMenu;
    public PauseMenu m_pauseMenu;
    public ReviveMenu m_reviveMenu;
    public SettingMenu m_settingMenu;
    public PopupMenu m_popupMenu;
    public tk2dSprite m_overlay;
    public BoxCollider2D m_inputCollider;

    /// <summary>
    /// Top entry is the menu that receives the back key; a popup sits above the menu it covers.
    /// </summary>
    private Stack<MenuBase> m_menuStack;
    private MENU_STATE m_menuState;
    private Tweener m_overlayTweener;
    private bool m_isAudioReady;
    /// <summary>
    /// One entry per menu being faded out, so SetMenuState can cancel a hide that is still in
    /// progress.
    /// </summary>
    private Dictionary<MenuBase, Coroutine> m_menuHidingDict;
    private Coroutine m_popupCoroutine;

    protected override void Awake() {
        base.Awake();
        Application.targetFrameRate = 60;
        Input.multiTouchEnabled = false;

        m_menuStack = new Stack<MenuBase>();
        m_menuHidingDict = new Dictionary<MenuBase, Coroutine>();

        //init other Managers (Singletons)
        MonoSingleton<AudioManager>.Instance.InitAudioManager(OnAudioLoaded);
        Singleton<NotificationManager>.InitInstance();

        //init menus
        m_mainMenu.Init();
        m_gameMenu.Init();
        m_endMenu.Init();
        m_pauseMenu.Init();
        m_reviveMenu.Init();
        m_settingMenu.Init();
        m_popupMenu.Init();
    }

    // Use this for initialization
    void Start () {
        //to prevent weird title flicker
        SendObjectBackward(m_mainMenu.transform);
        SendObjectBackward(m_pauseMenu.transform);
        SendObjectBackward(m_gameMenu.transform);
        SendObjectBackward(m_endMenu.transform);
        SendObjectBackward(m_reviveMenu.transform);
        SendObjectBackward(m_settingMenu.transform);

        this.SetMenuState(MENU_STATE.MAIN_MENU);
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (m_menuStack.Count > 0) {
                // Goes to the top of the stack, so an open popup gets the back key before the menu
                // under it.
                m_menuStack.Peek().AndroidBackButtonClicked();
            }
            else {
                Debug.LogWarning("Menu is NULL!");
            }
        }
    }

    void OnApplicationPause(bool pause) {
        // Schedules the notification when the app is paused and clears it on resume.
        if (pause) {
            NotificationManager.Instance.SetLocalNotification(m_localNotifMsg);
        }
        else {
            NotificationManager.Instance.ClearLocalNotification();
        }
    }

    public void SetMenuState(MENU_STATE state, bool additive = false) {
        MenuBase targetMenu = null;
        // The overlay is shown only for the end, revive and setting menus.
        bool showOverlay = true;

        switch(state) {
            case MENU_STATE.MAIN_MENU:
                showOverlay = false;
                targetMenu = m_mainMenu;
                break;
            case MENU_STATE.END_MENU:
                m_endMenu.SetResult(Singleton<GameSession>.Instance.GetScore());
                targetMenu = m_endMenu;
                break;
            case MENU_STATE.PAUSE_MENU:
                showOverlay = false;
                targetMenu = m_pauseMenu;
                break;
            case MENU_STATE.REVIVE_MENU:
                targetMenu = m_reviveMenu;
                break;
            case MENU_STATE.GAMEPLAY:
                showOverlay = false;
                targetMenu = m_gameMenu;
                break;
            case MENU_STATE.SETTING_MENU:
                targetMenu = m_settingMenu;
                break;
        }

        if(targetMenu != null) {
            // Stops the wait that the hide sequence is yielding on and drops its entry, since the
            // same menu is about to be shown again.
            if (m_menuHidingDict.ContainsKey(targetMenu)) {
                StopCoroutine(m_menuHidingDict[targetMenu]);
                m_menuHidingDict.Remove(targetMenu);
            }

            if (!additive) {
                while (m_menuStack.Count > 0) {
                    MenuBase currMenu = m_menuStack.Pop();
                    // The target is not faded out while the stack is cleared; it is pushed again
                    // below.
                    if (currMenu != targetMenu) {
                        StartCoroutine(HideMenuCoroutine(currMenu, m_fadeDuration));
                    }
                }
            }

            targetMenu.gameObject.SetActive(true);
            SendObjectForward(targetMenu.transform);
            targetMenu.ShowMenu(m_fadeDuration);
            this.ShowMenu(targetMenu.transform, showOverlay);
            // Pushed even if already on the stack under an additive call.
            m_menuStack.Push(targetMenu);
        }

        // Stored even when the state maps to no menu.
        m_menuState = state;
    }

    public PopupMenu GetPopupMenu() {
        return m_popupMenu;
    }

    public PopupMenu ShowPopupMenu(POPUP_MENU_TYPE type, string msg = "") {
        if(m_popupCoroutine != null) {
            StopCoroutine(m_popupCoroutine);
        }
        m_popupMenu.gameObject.SetActive(true);
        m_popupMenu.SetPopupMenuType(type, msg);
        m_popupMenu.ShowMenu(m_fadeDuration);
        // Prevents a second popup entry; the popup is still re-shown.
        if(m_menuStack.Peek() != m_popupMenu) {
            m_menuStack.Push(m_popupMenu);
        }
        else {
            Debug.LogWarning("Multiple Popup on the top of the stack!");
        }
        return m_popupMenu;
    }

    public void HidePopupMenu() {
        // Pops only when the popup is on top, so the menu under it stays on the stack.
        if(m_menuStack.Peek() == m_popupMenu) {
            m_menuStack.Pop();
            m_popupCoroutine = StartCoroutine(HidePopupCoroutine(m_fadeDuration));
        }
        else {
            Debug.LogWarning("Top of the stack wasn't Popup Menu!");
        }
    }

    public bool IsPopupActive {
        get { return m_popupMenu.gameObject.activeSelf; }
    }

    public void StartGame() {
        if (!m_isAudioReady) {
            Debug.LogWarning("Audio is loading... Please wait awhile");
            return;
        }

        // A game starts only from the main menu.
        if (m_menuState == MENU_STATE.MAIN_MENU) {
            MonoSingleton<GameManager>.Instance.ResetGame();
            return;
        }
    }

    public MENU_STATE MenuState {
        get { return m_menuState; }
    }

    private void ShowMenu(Transform trans, bool showOverlay) {
        Vector3 currVec = trans.localPosition;
        // Drops the menu by m_menuOffsetY, then slides it back to y 0 over the fade duration on
        // real time. With the default -30, a menu at y 0 moves to -30 and rises back to 0.
        currVec.y += m_menuOffsetY;
        trans.localPosition = currVec;

        trans.DOLocalMoveY(0f, m_fadeDuration)
            .SetEase(Ease.OutQuad).SetUpdate(true);

        if(showOverlay) {
            this.SetOverlayVisible(true, m_fadeDuration);
        }
    }

    IEnumerator HidePopupCoroutine(float duration) {
        m_popupMenu.HideMenu(duration);
        // A zero duration skips the wait and deactivates the popup at once.
        if (duration > 0f) {
            yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(duration));
        }

        m_popupCoroutine = null;
        m_popupMenu.gameObject.SetActive(false);
    }

    IEnumerator HideMenuCoroutine(MenuBase menu, float duration) {
        //workaround for z-order rendering
        SendObjectBackward(menu.transform);
        menu.HideMenu(duration);
        SetOverlayVisible(false, duration);

        // Waits in real seconds; the handle is stored so SetMenuState can stop it.
        Coroutine coroutine = StartCoroutine(CoroutineUtil.WaitForRealSeconds(duration));
        m_menuHidingDict.Add(menu, coroutine);
        yield return coroutine;

        m_menuHidingDict.Remove(menu);
        menu.gameObject.SetActive(false);
    }

    private void SetOverlayVisible(bool value, float duration) {
        // Kills a running overlay fade so two fades never drive the alpha at once.
        if (m_overlayTweener != null && m_overlayTweener.IsPlaying()) {
            m_overlayTweener.Pause();
            m_overlayTweener.Kill(false);
        }
        if(value) {
            m_overlay.gameObject.SetActive(true);
            // Fades the overlay up to 0.6 alpha.
            m_overlayTweener = TweenUtils.FadeTo(m_overlay, duration, 0.6f).SetUpdate(true);
        }
        else {
            // Fades out only an active overlay, then deactivates it when the fade completes.
            if (m_overlay.gameObject.activeSelf) {
                m_overlayTweener = TweenUtils.FadeOut(m_overlay, duration, false).SetUpdate(true).OnComplete(() => {
                    this.OnOverlayFadedOut();
                });
            }
        }
    }

    public void SendObjectForward(Transform obj) {
        Vector3 pos = obj.localPosition;
        // Sets local z to 0, while SendObjectBackward sets world z to 5.
        pos.z = 0;
        obj.localPosition = pos;
    }

    public void SendObjectBackward(Transform obj) {
        Vector3 pos = obj.position;
        pos.z = 5f;
        obj.position = pos;
    }

    private void QuitGame() {
        Debug.Log("Quit Game");
        Application.Quit();
    }

    private void OnAudioLoaded() {
        m_isAudioReady = true;
        Debug.Log("Audio is ready!");
    }

    private void OnOverlayFadedOut() {
        m_overlay.gameObject.SetActive(false);
    }
}
