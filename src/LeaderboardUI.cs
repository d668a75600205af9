/*
 * Shows a pooled, scrollable leaderboard with tabs and an expandable panel. Awake builds a fixed
 * pool of rows and subscribes to the PlayFab and Facebook manager events. A tab change sets the
 * view type and redraws the rows from the manager's list for that type, and each fetch callback
 * redraws only when its board is on view. Connecting Facebook runs as a chain of events: login,
 * link with PlayFab, fetch friends, map their Facebook IDs to PlayFab IDs, then redraw the friends
 * board.
 */
using UnityEngine;
using System.Collections.Generic;

using DG.Tweening;

using PlayFab.ClientModels;

public class LeaderboardUI : UIBase
{
	/// <summary>
	/// show is the new expanded state, and duration is that of the tween, halved when hiding.
	/// </summary>
	public delegate void LeaderboardUIDelegate( bool show, float duration );
	public event LeaderboardUIDelegate OnMoreLeaderboardClicked;

	public GameObject m_contentPrefab;
	public Transform  m_contentRoot;

	public GameObject       m_fbConnectButton;
	public tk2dUIMask       m_masking;
	public GameObject       m_loadingSprite;
	public tk2dUIScrollableArea m_scrollArea;
	public tk2dBaseSprite   m_moreBtnSprite;
	public tk2dUIToggleButtonGroup m_tabGroup;

	/// <summary>
	/// The pool is sized once in Awake, so list entries beyond this count are never shown.
	/// </summary>
	public int m_maxContentCount = 10;
	public int m_visibleRow = 3;

	public float m_showMoreOffsetY = -30f;
	/// <summary>
	/// Rows step down by this amount, so row i sits at i * -52. Its absolute value also serves as
	/// the row height in the scroll math.
	/// </summary>
	public float m_contentOffsetY = -52f; 
	public float m_showMoreDuration = 0.2f;

	LEADERBOARD_TYPE m_viewType;
	
	List<LeaderboardContentUI> m_contentList;

	/// <summary>
	/// Set in Start as twice the parent's absolute local y, rounded up; a parent at y -240 gives
	/// 480.
	/// </summary>
	int m_screenSizeY;
	float m_defaultShowMoreY;
	/// <summary>
	/// This is the expanded y of the more button. With a size of 480 and an offset of -30, it is
	/// -(480 - 30) = -450.
	/// </summary>
	float m_targetShowMoreY;
	/// <summary>
	/// This gap is captured once so both tweens keep the mask the same distance from the button.
	/// </summary>
	float m_maskDiffY;

	bool m_isMoreShown;
	bool m_isInitialized;

	void Awake()
	{
		m_isMoreShown = false;
		// It is read before any tween moves the button, so this is the collapsed position that
		// HideMoreLeaderboard returns to.
		m_defaultShowMoreY = m_moreBtnSprite.transform.localPosition.y;
		m_maskDiffY = m_masking.transform.localPosition.y - m_defaultShowMoreY;

		m_contentList = new List<LeaderboardContentUI>( m_maxContentCount );

		for( int i=0; i<m_maxContentCount; i++ )
		{
			GameObject uiGameObject = Instantiate( m_contentPrefab, Vector3.zero, Quaternion.identity );
			uiGameObject.transform.parent = m_contentRoot;

			// Rows are placed by localPosition after parenting, so their layout does not depend on
			// where the prefab spawned.
			Vector3 pos = Vector3.zero;
			pos.y = i * m_contentOffsetY;
			uiGameObject.transform.localPosition = pos;

			LeaderboardContentUI content = uiGameObject.GetComponent<LeaderboardContentUI>();
			m_contentList.Add( content );

			// hide it
			uiGameObject.SetActive( false );
		}

		MonoSingleton<PlayFabManager>.Instance.OnFBLinkedCallback += OnFBLinkedCallback;
		MonoSingleton<PlayFabManager>.Instance.OnLoginWithFBCallback += OnLoginWithFBCallback;
		MonoSingleton<PlayFabManager>.Instance.OnFriendLeaderboardFetchedCallback += OnFriendLeaderboardFetchedCallback;
		MonoSingleton<PlayFabManager>.Instance.OnLeaderboardFetchedCallback += OnLeaderboardFetchedCallback;
		MonoSingleton<PlayFabManager>.Instance.OnAroundLeaderboardFetchedCallback += OnAroundLeaderboardFetchedCallback;
		MonoSingleton<PlayFabManager>.Instance.OnPlayFabFBIDPairFetchedCallback += OnPlayFabFBIDPairFetchedCallback;

		MonoSingleton<FBManager>.Instance.FBLoginCallback += FBLoginCallback;
		MonoSingleton<FBManager>.Instance.FBFriendListFetched += FBFriendListFetched;
	}

	void Start()
	{
		// The expanded target depends on the parent's layout, so it is computed here rather than
		// in Awake.
		m_screenSizeY = Mathf.CeilToInt( Mathf.Abs( transform.parent.localPosition.y * 2f ) );
		m_targetShowMoreY = -( m_screenSizeY + m_showMoreOffsetY );
		
		UpdateScrollContentLength();

		// Friends are requested once per component, and only if already logged in to Facebook.
		// Later logins fetch friends from the link and login callbacks.
		if( !m_isInitialized )
		{
			if( MonoSingleton<FBManager>.Instance.IsLoggedIn )
			{
				MonoSingleton<FBManager>.Instance.GetFriends();
			}
			
			m_isInitialized = true;
		}
	}

	void OnEnable()
	{
		// we need to select the first item
		m_tabGroup.SelectedIndex = 0;
	}

	#region UI Control
	/// <summary>
	/// The friends board counts as empty while logged out of Facebook, even if the manager still
	/// holds a list.
	/// </summary>
	void UpdateLeaderboardUI( LEADERBOARD_TYPE type )
	{
		List<PlayerLeaderboardEntry> list = MonoSingleton<PlayFabManager>.Instance.GetLeaderboardList( type );
		if( type == LEADERBOARD_TYPE.FRIENDS && !MonoSingleton<FBManager>.Instance.IsLoggedIn ) list = null;

		if( list != null )
		{
			m_moreBtnSprite.gameObject.SetActive( true );

			int playerIndex = -1;
			// Rows past the list's end are hidden. Both loops stop at the first hidden row, which
			// relies on active rows forming an unbroken run from index 0.
			for( int i=0; i<m_contentList.Count; i++ )
			{
				if( i < list.Count ) // Show list data
				{
					bool isPlayer = MonoSingleton<PlayFabManager>.Instance.IsPlayerStat( list[i] );
					m_contentList[i].SetContentUI( list[i], isPlayer, (type == LEADERBOARD_TYPE.FRIENDS) );
					m_contentList[i].gameObject.SetActive( true );

					// get position of player
					if( isPlayer )
					{
						playerIndex = i;

						// update
						if( list[i].StatValue < MonoSingleton<PlayerData>.Instance.GetTopScore() && !MonoSingleton<PlayerData>.Instance.IsSubmittingScore() )
						{
							// When the board holds a lower score for the player than the local top
							// score, and nothing is being submitted, the local top score is sent
							// again.
							MonoSingleton<PlayFabManager>.Instance.UpdateTopScore( MonoSingleton<PlayerData>.Instance.GetTopScore(), true );
						}
					}
				}
				// empty UI
				else if( m_contentList[i].gameObject.activeSelf )
				{
					m_contentList[i].gameObject.SetActive( false );
				}
				else break;
			}

			UpdateScrollContentLength();
			// The scroll resets to the top. A playerIndex of 0 or -1 skips the scroll, since the
			// player is already in view or not on the board.
			m_scrollArea.Value = 0f;

			// scroll to player position
			if( playerIndex > 0 ) ScrollToPosition( playerIndex );
			
			// The more button appears only when the list has more entries than the visible rows.
			m_moreBtnSprite.gameObject.SetActive( list.Count > m_visibleRow );
		}
		else // no data available
		{
			m_moreBtnSprite.gameObject.SetActive( false );

			// hide whole list if shown
			for( int i=0; i<m_contentList.Count; i++ )
			{
				if( m_contentList[i].gameObject.activeSelf )
				{
					m_contentList[i].gameObject.SetActive( false );
				}
				else break;
			}
			Debug.Log("LIST IS NULL!");
		}

		UpdateFBConnectButton();
	}

	void ScrollToPosition( int index )
	{
		// scroll to position so that players rank 2 from top if possible
		float scrollLength = m_scrollArea.ContentLength - m_scrollArea.VisibleAreaLength;
		// Value is a fraction from 0 to 1 of the scrollable length. For example, 10 rows give 520
		// content against 141 visible, so the scrollable length is 379.
		if( scrollLength > 0f )
		{
			// Continuing that example, index 5 gives rank 3, so Value = 3 * 52 / 379 ≈ 0.41. Index
			// 1 clamps to 0.
			float posInPercent = Mathf.Abs( m_contentOffsetY ) / scrollLength;
			int rank = Mathf.Clamp( index - 2, 0, index );
			m_scrollArea.Value = rank * posInPercent;
		}
	}
	
	void ShowMoreLeaderboard()
	{
		float posY = m_targetShowMoreY;

		// SetUpdate(true) runs the tween on unscaled time, so it plays while the game is paused.
		// The button flips only once the tween completes.
		m_moreBtnSprite.transform.DOLocalMoveY( posY, m_showMoreDuration ).SetEase( Ease.OutQuad ).SetUpdate( true ).OnComplete( () => { OnShowMoreCompleted( true ); });

		// The mask follows the button by the gap captured in Awake.
		posY += m_maskDiffY;
		m_masking.transform.DOLocalMoveY( posY, m_showMoreDuration ).SetEase( Ease.OutQuad ).SetUpdate( true );

		UpdateScrollContentLength();
	}

	void HideMoreLeaderboard()
	{
		// Collapsing takes half the show duration.
		m_moreBtnSprite.transform.DOLocalMoveY( m_defaultShowMoreY, m_showMoreDuration * 0.5f ).SetEase( Ease.OutQuad ).SetUpdate( true ).OnComplete( () => { OnShowMoreCompleted( false ); } );
		m_masking.transform.DOLocalMoveY( m_defaultShowMoreY + m_maskDiffY, m_showMoreDuration * 0.5f ).SetEase( Ease.OutQuad ).SetUpdate( true );

		UpdateScrollContentLength();
	}
	
	void UpdateScrollContentLength()
	{
		// This is the visible rows minus a 15-unit margin, for example 52 * 3 - 15 = 141.
		// Expanding adds the extra height the lowered button reveals.
		m_scrollArea.VisibleAreaLength = Mathf.Abs( m_contentOffsetY ) * m_visibleRow - 15f;
		if( m_isMoreShown ) m_scrollArea.VisibleAreaLength += Mathf.Abs( m_targetShowMoreY ) - Mathf.Abs( m_defaultShowMoreY );

		// get length of content dynamically
		int num = 0;
		if( MonoSingleton<PlayFabManager>.Instance.GetLeaderboardList( m_viewType ) != null )
		{
			// It reads m_viewType rather than a parameter, so m_viewType must be set before this
			// is called. For example, 25 entries with a pool of 10 give 520.
			num = MonoSingleton<PlayFabManager>.Instance.GetLeaderboardList( m_viewType ).Count;
		}

		// Content length counts only the rows the pool can show.
		m_scrollArea.ContentLength = Mathf.Abs( m_contentOffsetY ) * Mathf.Min( num, m_contentList.Count );
	}

	void UpdateToggleButtonState( tk2dUIToggleButton btn )
	{
		tk2dBaseSprite sprite = btn.GetComponent<tk2dBaseSprite>();

		// The selected tab is drawn pink and the others blue.
		if( btn.IsOn ) sprite.SetSprite( "buttonlongpink" );
		else sprite.SetSprite( "buttonlongblue" );
	}

	void UpdateFBConnectButton()
	{
		// The connect button shows only on the friends tab, when logged in to PlayFab but not to
		// Facebook.
		bool isActive = !MonoSingleton<FBManager>.Instance.IsLoggedIn;

		if( m_viewType != LEADERBOARD_TYPE.FRIENDS ) isActive = false;
		else if( !MonoSingleton<PlayFabManager>.Instance.IsLoggedIn ) isActive = false;

		m_fbConnectButton.gameObject.SetActive( isActive );
	}
	#endregion UI Control

	#region UI Callback
	public void FBConnectButtonClicked( tk2dUIItem item )
	{
		// The IsLogging check stops a second tap from starting another login. The processing popup
		// stays up until a later callback hides it.
		if( !MonoSingleton<FBManager>.Instance.IsLogging )
		{
			MonoSingleton<MenuManager>.Instance.ShowPopupMenu( POPUP_MENU_TYPE.PROCESSING, string.Empty );
			MonoSingleton<FBManager>.Instance.LoginFB();
		}
	}

	public void MoreButtonClicked( tk2dUIItem item )
	{
		// The flag flips before the tweens start, so the content length computed inside them
		// already sees the new state.
		m_isMoreShown = !m_isMoreShown;

		if( m_isMoreShown ) ShowMoreLeaderboard();
		else HideMoreLeaderboard();

		if( OnMoreLeaderboardClicked != null )
		{
			OnMoreLeaderboardClicked( m_isMoreShown, m_isMoreShown ? m_showMoreDuration : m_showMoreDuration * 0.5f );
		}
	}

	public void OnToggleGroupChanged( tk2dUIToggleButtonGroup group )
	{
		for( int i=0; i<group.ToggleBtns.Length; i++ )
		{
			UpdateToggleButtonState( group.ToggleBtns[i] );
		}

		// The cast relies on the tab order matching the LEADERBOARD_TYPE values.
		m_viewType = (LEADERBOARD_TYPE)group.SelectedIndex;
		UpdateLeaderboardUI( m_viewType );
	}
	#endregion UI Callback

	#region PlayFab Callback
	/// <summary>
	/// The list argument is unused. The redraw reads the manager's list instead.
	/// </summary>
	void OnAroundLeaderboardFetchedCallback( bool success, List<PlayerLeaderboardEntry> list, PlayFab.PlayFabErrorCode errorCode )
	{
		if( success && m_viewType == LEADERBOARD_TYPE.AROUND ) 
		{
			UpdateLeaderboardUI( LEADERBOARD_TYPE.AROUND );
		}
	}

	void OnLeaderboardFetchedCallback( bool success, List<PlayerLeaderboardEntry> list, PlayFab.PlayFabErrorCode errorCode )
	{
		if( success && m_viewType == LEADERBOARD_TYPE.GLOBAL ) 
		{
			UpdateLeaderboardUI( LEADERBOARD_TYPE.GLOBAL );
		}
	}

	void OnFriendLeaderboardFetchedCallback( bool success, List<PlayerLeaderboardEntry> list, PlayFab.PlayFabErrorCode errorCode )
	{
		if( success )
		{
			if( m_viewType == LEADERBOARD_TYPE.FRIENDS ) 
			{
				UpdateLeaderboardUI( LEADERBOARD_TYPE.FRIENDS );
			}
		}
		else if( errorCode == PlayFab.PlayFabErrorCode.FacebookAPIError )
		{
			// After logout, the redraw shows the friends board as empty, with the connect button.
			MonoSingleton<FBManager>.Instance.LogoutFB();

			if( m_viewType == LEADERBOARD_TYPE.FRIENDS )
			{
				UpdateLeaderboardUI( LEADERBOARD_TYPE.FRIENDS );
			}
		}
	}

	void OnFBLinkedCallback( bool success, PlayFab.PlayFabErrorCode errorCode )
	{
		if( success )
		{
			MonoSingleton<MenuManager>.Instance.HidePopupMenu();

			// get facebook friends
			MonoSingleton<FBManager>.Instance.GetFriends();
			// Both requests start together, and their results arrive through separate callbacks.
			MonoSingleton<PlayFabManager>.Instance.GetFriendLeaderboard( 100 );
		}
		else if( errorCode == PlayFab.PlayFabErrorCode.AccountAlreadyLinked )
		{
			MonoSingleton<MenuManager>.Instance.ShowPopupMenu( POPUP_MENU_TYPE.MESSAGE, "Account already linked" );
			UpdateFBConnectButton();
		}
		else if( errorCode == PlayFab.PlayFabErrorCode.LinkedAccountAlreadyClaimed ) // The Facebook account is tied to another account of this Title.
		{
			// Instead of linking, this logs in with the Facebook token. The result comes back
			// through OnLoginWithFBCallback.
			MonoSingleton<PlayFabManager>.Instance.LoginWithFacebook( MonoSingleton<FBManager>.Instance.AccessToken.TokenString );
			MonoSingleton<MenuManager>.Instance.ShowPopupMenu( POPUP_MENU_TYPE.PROCESSING, "Logging in..." );
		}
		else
		{
			// Any other failure clears the friends list and logs out, so the friends board falls
			// back to the connect button.
			MonoSingleton<MenuManager>.Instance.HidePopupMenu();
			MonoSingleton<PlayFabManager>.Instance.ClearFriendLeaderboardList();
			MonoSingleton<FBManager>.Instance.LogoutFB();

			// if on friend board, we refresh the info
			if( m_viewType == LEADERBOARD_TYPE.FRIENDS )
			{
				UpdateLeaderboardUI( LEADERBOARD_TYPE.FRIENDS );
			}
		}
	}

	void OnLoginWithFBCallback( bool success, PlayFab.PlayFabErrorCode errorCode )
	{
		// The popup is hidden on both success and failure.
		MonoSingleton<MenuManager>.Instance.HidePopupMenu();

		if( success )
		{
			// get new fb friends
			MonoSingleton<FBManager>.Instance.GetFriends();
			Debug.Log("Successfully logged in with Facebook");
		}
	}
	
	void OnPlayFabFBIDPairFetchedCallback( bool success, List<FacebookPlayFabIdPair> pairList )
	{
		if( success && m_viewType == LEADERBOARD_TYPE.FRIENDS )
		{
			UpdateLeaderboardUI( LEADERBOARD_TYPE.FRIENDS );
		}
	}
	#endregion PlayFab Callback

	#region Facebook Callback
	/// <summary>
	/// This is the second step of the connect chain. On success, the processing popup stays up
	/// until OnFBLinkedCallback.
	/// </summary>
	void FBLoginCallback( bool success, string token )
	{
		if( success )
		{
			// now link the account with playfab
			MonoSingleton<PlayFabManager>.Instance.LinkWithFacebook( token );
		}
		else
		{
			// A cancelled or failed login takes its processing popup down.
			MonoSingleton<MenuManager>.Instance.HidePopupMenu();
		}
	}

	void FBFriendListFetched( bool success, List<FBFriend> friendList  )
	{
		if( success )
		{
			// Only the Facebook IDs are passed on, even when the list is empty. The lookup result
			// reaches OnPlayFabFBIDPairFetchedCallback, which redraws the friends board.
			List<string> fbIDs = new List<string>();
			for( int i=0; i<friendList.Count; i++ )
			{
				fbIDs.Add( friendList[i].FBID );
			}

			// now we retrieve the playfab ID from list of fb ids
			MonoSingleton<PlayFabManager>.Instance.GetPlayFabIDsFromFacebookIDs( fbIDs );
		}
	}
	#endregion Facebook Callback


	/// <summary>
	/// The button is flipped vertically while expanded.
	/// </summary>
	void OnShowMoreCompleted( bool show )
	{
		m_moreBtnSprite.FlipY = show;
	}
}
