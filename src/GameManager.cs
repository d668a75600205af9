/*
 * Runs one round of play and keeps the subsystems in step. Awake subscribes to the session,
 * power-up and spawner callbacks, and Start drops everything into the inactive state. ResetGame
 * resets every subsystem and calls PrepareGame, which moves the state to ACTIVATING. The first
 * touch on the player starts spawning and resumes play; holding the touch drags the player, and
 * letting go for m_touchUpPauseDelay pauses. When HP reaches 0, GameOverCoroutine sends the player
 * to the revive or end menu, and the power-up callbacks do nothing once m_isGameOver is set.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class GameManager : MonoSingleton<GameManager> {
    public bool m_godMode;
    public bool m_testMode;
    public bool m_noPowerUp;

    /// <summary>
    /// Circle radius shared by the spawner's attributes and power-up placement, so both use the
    /// same ring.
    /// </summary>
    public float m_radius = 275f;
    public int m_hp = 1;
    public float m_gameoverOverlayFadeDuration = 0.3f;
    public float m_instructionFadeDuration = 0.4f;
    public float m_endgameDelay = 1.5f;
    public float m_touchUpPauseDelay = 1f;

    public GameMenu m_gameMenu;
    public tk2dTextMesh m_scoreLabel;
    public tk2dBaseSprite m_instructionSprite;
    public Transform m_instructionLabel;
    public GameObject m_directionalRoot;
    public UnityEngine.UI.Text m_levelLabel;
    public Player m_player;
    public Wall m_wall;
    public Transform m_worldRoot;
    public Transform m_circleRoot;
    public tk2dBaseSprite m_gameoverOverlay;
    public BackgroundManager m_bgManager;
    public EnemySpawner m_spawner;
    public LevelManager m_levelManager;
    public PowerUpManager m_powerUpManager;

    /// <summary>
    /// INACTIVE after StopGame, ACTIVATING from PrepareGame until the first touch on the player,
    /// then ACTIVE.
    /// </summary>
    private GAME_STATE m_gameState;
    private bool m_isGameOver;
    /// <summary>
    /// True only while touch-driven play runs; it gates dragging, and pausing only happens while it
    /// is set.
    /// </summary>
    private bool m_isPlayerActivated;
    private Vector3 m_scoreSmallScale;
    private Tweener m_scoreTweener;
    private float m_gameTime;
    private float m_defaultOverlayAlpha;
    /// <summary>
    /// -1 marks the release timer as idle; any other value is the unscaled seconds since the touch
    /// was released.
    /// </summary>
    private float m_touchUpTime;

    /// <summary>
    /// Level data goes to the spawner only after the level manager is reset, so the spawner starts
    /// with the start level's attributes.
    /// </summary>
    protected override void Awake() {
        MonoSingleton<PlayerData>.Instance.Reset();
        Singleton<GameSession>.Instance.HPUpdatedCallback += HPUpdatedCallback;
        Singleton<GameSession>.Instance.ScoreUpdatedCallback += ScoreUpdatedCallback;
        m_powerUpManager.PowerUpSpawnedCallback += PowerUpSpawnedCallback;
        m_powerUpManager.PowerUpCollectedCallback += PowerUpCollectedCallback;
        m_powerUpManager.PowerUpExpiredCallback += PowerUpExpiredCallback;
        m_powerUpManager.PowerUpExpiringCallback += PowerUpExpiringCallback;
        m_spawner.EnemySpawnedCallback += EnemySpawnedCallback;
        m_wall._SetIsGodMode(m_godMode);
        m_levelManager.Reset();
        UpdateEnemySpawner();
        UpdateLevelLabel();
        m_levelManager._SetTestMode(m_testMode);

        // Captured before any fade touches the overlay, so every game-over animation restarts from
        // this alpha.
        m_defaultOverlayAlpha = m_gameoverOverlay.color.a;
        m_scoreSmallScale = new Vector3(0.9f, 0.9f, 0.9f);
    }

    // Use this for initialization
    void Start () {
        // Starts the scene with play stopped and the blur on until a menu begins a game.
        StopGame();
    }
	
	// Update is called once per frame
	void Update () {
        //skip update when game state is Activating and Inactive
        if(m_isGameOver || m_gameState == GAME_STATE.INACTIVE) {
            return;
        }
        if(Input.GetMouseButton(0)) {
            // A held touch keeps the timer idle, so play never pauses while the finger is down.
            m_touchUpTime = -1f;
            Vector2 touchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Only a touch whose point hits a collider tagged Player activates play; a touch
            // elsewhere neither starts nor resumes.
            if(!m_isPlayerActivated && IsTouchOnPlayer(touchPos)) {
                // StartGame runs only on the first activation after PrepareGame; later resumes
                // after a pause leave the state ACTIVE.
                if(m_gameState == GAME_STATE.ACTIVATING) {
                    StartGame(); //start spawning enemy
                }
                ResumeGame();
            }
            //dragging
            if(m_isPlayerActivated) {
                // Play time accrues in scaled time, and only while the player is being dragged.
                m_gameTime += Time.deltaTime;
                m_player.UpdatePosition(touchPos);
            }
        }
        else if(Input.GetMouseButtonUp(0)) {
            m_touchUpTime = 0f; //start timer
        }

        if(m_touchUpTime != -1f) {
            // Uses unscaled time, so the delay is real seconds whatever timeScale is. With a delay
            // of 1, a release followed by one real second pauses play, and touching again sooner
            // resets the timer to -1.
            m_touchUpTime += Time.unscaledDeltaTime;
            if(m_touchUpTime >= m_touchUpPauseDelay) {
                if(m_isPlayerActivated) {
                    PauseGame();
                }
                m_touchUpTime = -1f; //reset timer
            }
        }
    }

    public void SpawnPowerUp() {
        if(!m_noPowerUp) {
            //spawn powerup
            PowerUp powerup = m_powerUpManager.GeneratePowerUp();
            if(powerup != null) {
                //calc spawn angle based on player's angle
                float angle = 0f;
                // Mirrors the player's angle, so a player at 90 degrees gets the power-up at 270.
                // The radius is pushed out by the power-up's size, giving 275 + Size by default.
                angle = 360f - m_player.Angle;
                float radius = m_radius;
                radius += powerup.Size;
                GameUtils.PlaceObject(powerup.transform, angle, radius);
            }
        }
    }

    private bool IsTouchOnPlayer(Vector2 touchPos) {
        // A zero direction makes the cast report every collider at the touch point.
        RaycastHit2D[] hitList = Physics2D.RaycastAll(touchPos, Vector2.zero);
        for(int i = 0; i < hitList.Length; i++) {
            if(hitList[i].collider.CompareTag("Player")) {
                return true;
            }
        }
        return false;
    }

    private void UpdateLevelLabel() {
        // GetCurrentLevel is one-based, so level index 0 shows as "LEVEL 1".
        m_levelLabel.text = "LEVEL " + m_levelManager.GetCurrentLevel().ToString();
    }

    private void UpdateEnemySpawner() {
        LevelData levelData = m_levelManager.GetLevelData();
        m_spawner.SetSpawnerAttribute(levelData, m_radius);
    }

    /// <summary>
    /// Leaves the game ACTIVATING with the score hidden and the instructions showing; the next
    /// touch on the player moves on from here.
    /// </summary>
    private void PrepareGame() {
        MonoSingleton<CameraManager>.Instance.DeactivateBlurEffect();
        m_gameState = GAME_STATE.ACTIVATING;
        m_player.Reset();
        m_wall.Reset();
        m_scoreLabel.gameObject.SetActive(false);
        this.SetInstructionSpriteVisible(true);
        this.SetDirectionalSpritesVisible(true);
        Singleton<GameSession>.Instance.Reset();
        MonoSingleton<CameraManager>.Instance.ZoomOutCam(false);

        MonoSingleton<AudioManager>.Instance.PlayBGM(BGM.GAMEPLAY, 1f);
        MonoSingleton<AudioManager>.Instance.FadeInBGMVolume(0.5f);
    }

    public void StartGame() {
        m_gameState = GAME_STATE.ACTIVE;
        m_spawner.SetIsSpawning(true);
    }

    /// <summary>
    /// Stops the weapon and the camera and shows the pause menu; the spawner and timeScale are not
    /// touched here.
    /// </summary>
    public void PauseGame() {
        m_isPlayerActivated = false;
        MonoSingleton<CameraManager>.Instance.SetIsActive(false);
        SetInstructionSpriteVisible(true);
        m_player.StopWeapon();
        MonoSingleton<MenuManager>.Instance.SetMenuState(MENU_STATE.PAUSE_MENU); 
    }

    public void ResumeGame() {
        m_scoreLabel.gameObject.SetActive(true);
        SetInstructionSpriteVisible(false);
        SetDirectionalSpritesVisible(false);
        m_isPlayerActivated = true;
        MonoSingleton<CameraManager>.Instance.SetIsActive(true);
        m_player.StartWeapon();
        MonoSingleton<MenuManager>.Instance.SetMenuState(MENU_STATE.GAMEPLAY);
    }

    public void StopGame() {
        // Puts timeScale back to 1, so no slowed or paused time carries over into the inactive
        // state.
        Time.timeScale = 1f;
        m_gameState = GAME_STATE.INACTIVE;
        m_scoreLabel.gameObject.SetActive(false);
        SetInstructionSpriteVisible(false);
        SetDirectionalSpritesVisible(false);
        m_spawner.SetIsSpawning(false);
        m_spawner.Reset();
        m_powerUpManager.Reset();
        m_bgManager.Reset();
        m_levelManager.Reset();
        m_player.SetWeapon(WEAPON_TYPE.BASIC_WEAPON);
        m_player.Reset();
        m_player.SetIsVisible(false);
        m_wall.ShowGameOverAnimation(false);
        MonoSingleton<CameraManager>.Instance.ActivateBlurEffect();
    }

    public void ResetGame() {
        // Read before the reset below, so test mode can return to the level that was being played.
        int levelIndex = m_levelManager.GetLevelIndex();

        //reset values
        m_isGameOver = false;
        m_isPlayerActivated = false;
        m_gameTime = 0f;
        Time.timeScale = 1f;
        Singleton<GameSession>.Instance.Reset();
        MonoSingleton<CameraManager>.Instance.Reset();
        m_player.Reset();
        m_wall.Reset();
        m_spawner.Reset();
        m_bgManager.Reset();
        m_levelManager.Reset();
        m_powerUpManager.Reset();
        m_player.SetWeapon(WEAPON_TYPE.BASIC_WEAPON);
        m_gameMenu.ClearPowerUp(false);
        m_scoreLabel.gameObject.SetActive(false);

        // Outside test mode the level manager's reset leaves the game on its start level.
        if(m_testMode) {
            m_levelManager.SetLevelIndex(levelIndex);
        }

        //UI
        UpdateLevelLabel();
        UpdateEnemySpawner();
        // Runs after the spawner has the level data, and leaves the state ACTIVATING.
        PrepareGame();
        MonoSingleton<MenuManager>.Instance.SetMenuState(MENU_STATE.GAMEPLAY);
    }

    /// <summary>
    /// Restores HP only through ResetHP, so the score and level carry over. Spawning restarts at
    /// once with a basic weapon and a fresh power-up spawned.
    /// </summary>
    public void Revive() {
        m_isGameOver = false;
        Singleton<GameSession>.Instance.ResetHP();
        m_spawner.Reset();
        m_player.Reset();
        m_bgManager.Reset();
        m_wall.Reset();
        MonoSingleton<CameraManager>.Instance.Reset();
        m_spawner.SetIsSpawning(true);
        m_player.SetWeapon(WEAPON_TYPE.BASIC_WEAPON);
        m_gameMenu.ClearPowerUp(false);
        m_scoreLabel.gameObject.SetActive(true);
        m_powerUpManager.Reset();
        SpawnPowerUp();
        this.SetInstructionSpriteVisible(true);

        MonoSingleton<AudioManager>.Instance.TuneBGMVolume(1f, 0.5f);
        MonoSingleton<MenuManager>.Instance.SetMenuState(MENU_STATE.GAMEPLAY);
    }

    private void GameOver() {
        // Leaves the pause menu for gameplay before the game-over sequence replaces the menu.
        if (MonoSingleton<MenuManager>.Instance.MenuState == MENU_STATE.PAUSE_MENU) {
            ResumeGame();
            Debug.Log("Force Resume Game");
        }

        StartCoroutine(GameOverCoroutine());
    }

    private void ShowGameOverAnimation() {
        m_player.ShowGameOverAnimation();
        m_wall.ShowGameOverAnimation(true);
        m_gameoverOverlay.gameObject.SetActive(true);
        UIUtils.SetOpacity(m_gameoverOverlay, m_defaultOverlayAlpha, false);
        // SetUpdate(true) makes the fade run on real time; on completion the overlay is
        // deactivated.
        TweenUtils.FadeOut(m_gameoverOverlay, m_gameoverOverlayFadeDuration, false).SetUpdate(true).OnComplete(() => {
            this.OnGameOverOverlayFadedOut();
        });
    }

    private void UpdateScoreLabel(int value, bool animated = true) {
        m_scoreLabel.text = value.ToString();
        if(animated) {
            // A pop that is still playing is restarted rather than stacked. Otherwise the label
            // jumps to 0.9 scale and eases back to 1 in 0.15 s with an OutBack overshoot.
            if (m_scoreTweener != null && m_scoreTweener.IsPlaying()) {
                m_scoreTweener.Restart(true);
            }
            else {
                m_scoreLabel.transform.localScale = m_scoreSmallScale;
                m_scoreTweener = m_scoreLabel.transform.DOScale(1f, 0.15f).SetEase(Ease.OutBack, 60f);
            }
        }
    }

    private void SetInstructionSpriteVisible(bool visible) {
        m_instructionSprite.gameObject.SetActive(visible);
        if(visible) {
            Vector3 pos = m_player.m_centerPoint.position;
            m_instructionSprite.transform.position = pos;

            Vector3 playerPos = m_instructionLabel.localPosition;
            // Uses the player's z rotation in degrees. For example, z = 270 moves the label to x =
            // 100, z = 90 moves it to -100, and angles outside both bands center it.
            if (m_player.transform.localEulerAngles.z >= 230f && m_player.transform.localEulerAngles.z <= 310f) {
                playerPos.x = 100f;
            }
            else if (m_player.transform.localEulerAngles.z >= 50f && m_player.transform.localEulerAngles.z <= 130f) {
                playerPos.x = -100f;
            }
            else {
                playerPos.x = 0f;
            }
            m_instructionLabel.localPosition = playerPos;
        }
    }

    private void SetDirectionalSpritesVisible(bool visible) {
        if (visible) {
            m_directionalRoot.SetActive(true);
            tk2dBaseSprite[] sprites = m_directionalRoot.GetComponentsInChildren<tk2dBaseSprite>();
            foreach(tk2dBaseSprite sprite in sprites) {
                // Each child sprite fades in on real time.
                TweenUtils.FadeIn(sprite, m_instructionFadeDuration, true).SetUpdate(true);
            }
        }
        else {
            tk2dBaseSprite[] sprites = m_directionalRoot.GetComponentsInChildren<tk2dBaseSprite>();
            for(int i = 0; i < sprites.Length; i++) {
                // The index is copied for the closure. Only the last sprite's completion
                // deactivates the root, and all sprites share the same half-length fade.
                int index = i;
                tk2dBaseSprite sprite = sprites[i];
                TweenUtils.FadeOut(sprite, m_instructionFadeDuration * 0.5f, false).SetUpdate(true).OnComplete(() => {
                    this.OnDirectionalSpriteFadedOut(index == sprites.Length - 1);
                });
            }
        }
    }

    private void OnGameOverOverlayFadedOut() {
        m_gameoverOverlay.gameObject.SetActive(false);
    }

    private void OnDirectionalSpriteFadedOut(bool isLast) {
        if(isLast) {
            m_directionalRoot.SetActive(false);
        }
    }

    IEnumerator GameOverCoroutine() {
        // Set first, so Update and the power-up callbacks stop acting during the whole sequence.
        m_isGameOver = true;
        m_isPlayerActivated = false;
        m_bgManager.Reset();
        ShowGameOverAnimation();
        MonoSingleton<CameraManager>.Instance.ShowGameOverCam();
        m_spawner.SetIsSpawning(false);
        // The wait below uses scaled time, so timeScale is forced to 1 first to keep the delay at
        // m_endgameDelay seconds.
        Time.timeScale = 1f;
        m_player.StopWeapon();

        MonoSingleton<CameraManager>.Instance.ActivateBlurEffect();
        yield return new WaitForSeconds(m_endgameDelay);
        MonoSingleton<AudioManager>.Instance.TuneAudioPitch(1f, 0.5f);
        m_scoreLabel.gameObject.SetActive(false);
        MonoSingleton<CameraManager>.Instance.SetIsActive(false);

        // When ads were already watched, the session ends at the end menu; otherwise the revive
        // menu is offered with the music lowered to 0.3.
        if (Singleton<GameSession>.Instance.HasWatchAds()) {
            UnityEngine.Analytics.Analytics.CustomEvent("after_revive", new System.Collections.Generic.Dictionary<string, object>() {
                { "score", Singleton<GameSession>.Instance.GetScore() }, { "level", "level_" + m_levelManager.GetCurrentLevel().ToString() }
            });
            MonoSingleton<MenuManager>.Instance.SetMenuState(MENU_STATE.END_MENU);
        }
        else {
            UnityEngine.Analytics.Analytics.CustomEvent("before_revive", new System.Collections.Generic.Dictionary<string, object>() {
                { "score", Singleton<GameSession>.Instance.GetScore() }, { "level", "level_" + m_levelManager.GetCurrentLevel().ToString() }
            });
            //Revive
            MonoSingleton<AudioManager>.Instance.TuneBGMVolume(0.3f, 0.5f);
            MonoSingleton<MenuManager>.Instance.SetMenuState(MENU_STATE.REVIVE_MENU);
        }
    }

    public System.Collections.Generic.List<Enemy> EnemyList {
        get { return m_spawner.EnemyList; }
    }

    public Transform World {
        get { return m_worldRoot; }
    }

    private void PowerUpSpawnedCallback(PowerUp powerup) {
        if(m_isGameOver) {
            return;
        }
        // Each spawn notification places the new power-up opposite the player on the ring.
        SpawnPowerUp();
    }

    private void PowerUpCollectedCallback(PowerUp powerup) {
        if(m_isGameOver) {
            return;
        }
        switch(powerup.PowerUpType) {
            // Power-ups that protect the wall or slow time get their own effect. Every other type
            // enables frenzy spawning and the weapon that GameUtils maps from it.
            case POWER_UP_TYPE.METAL_WALL:
                m_wall.SetIsInvincible(true);
                break;
            case POWER_UP_TYPE.TIME_SLOW:
                MonoSingleton<AudioManager>.Instance.TuneAudioPitch(0.5f, 0.5f);
                m_wall.SetSlowMoLinesVisible(true);
                m_spawner.SetIsSlowMo(true);
                m_bgManager.SetIsBackgroundSlowMo(true);
                break;
            default:
                m_spawner.SetIsFrenzyMode(true);
                WEAPON_TYPE weaponType = GameUtils.GetWeaponType(powerup.PowerUpType);
                m_player.SetWeapon(weaponType);
                break;
        }
        m_gameMenu.SetPowerUp(powerup);
    }

    private void PowerUpExpiringCallback(PowerUp powerup, float secLeft) {
        if (m_isGameOver) {
            return;
        }
        m_gameMenu.FlashPowerUp();
        if(powerup.PowerUpType == POWER_UP_TYPE.METAL_WALL) {
            m_wall.FlashWallShield();
            Debug.LogWarning("Start flashing wall!");
        }
        // Frenzy ends as soon as any power-up starts expiring, before its other effects are undone
        // at expiry.
        m_spawner.SetIsFrenzyMode(false);
    }

    private void PowerUpExpiredCallback(PowerUp powerup) {
        if(m_isGameOver) {
            return;
        }
        // Each case reverses the matching case in PowerUpCollectedCallback.
        m_powerUpManager.ClearPowerUp();
        switch(powerup.PowerUpType) {
            case POWER_UP_TYPE.METAL_WALL:
                m_wall.SetIsInvincible(false);
                break;
            case POWER_UP_TYPE.TIME_SLOW:
                MonoSingleton<AudioManager>.Instance.TuneAudioPitch(1f, 0.5f);
                m_wall.SetSlowMoLinesVisible(false);
                m_spawner.SetIsSlowMo(false);
                m_bgManager.SetIsBackgroundSlowMo(false);
                break;
            default:
                m_player.SetWeapon(WEAPON_TYPE.BASIC_WEAPON);
                break;
        }
        m_gameMenu.ClearPowerUp(true);
    }

    private void EnemySpawnedCallback(int totalSpawned) {
        // Compares the total spawned count with the level target; on a level-up the spawner gets
        // the new level's data and the label is refreshed.
        if(m_levelManager.CheckNextLevel(totalSpawned)) {
            UpdateEnemySpawner();
            UpdateLevelLabel();
            if(m_levelManager.GetIsMaxLevel()) {
                Debug.Log("MAX LEVEL");
            }
        }
    }

    private void ScoreUpdatedCallback(int value) {
        bool animated = true;
        // A score of 0, as after a reset, updates the label without the pop; only positive scores
        // reach the power-up manager.
        if(value == 0) {
            animated = false;
        }
        UpdateScoreLabel(value, animated);

        if(value > 0) {
            m_powerUpManager.UpdatePowerUpManager(m_levelManager.GetCurrentLevel(), value);
        }
    }

    private void HPUpdatedCallback(int value) {
        //check for gameover
        if(value == 0) {
            // Fires only when HP is exactly 0.
            GameOver();
        }
    }
}
