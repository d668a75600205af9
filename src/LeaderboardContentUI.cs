/*
 * Fills one leaderboard row from a PlayFab leaderboard entry: the rank text, the display name with
 * an optional friend name appended, the score, and a background bar chosen by whether the row is
 * the player's and by rank parity.
 */
using UnityEngine;

public class LeaderboardContentUI : MonoBehaviour {
	public tk2dBaseSprite m_baseSprite;
	public tk2dTextMesh m_rank;
	public tk2dTextMesh m_score;
	public UnityEngine.UI.Text m_name;

	public int m_maxFBNameLength = 16;

	public void SetContentUI(PlayFab.ClientModels.PlayerLeaderboardEntry data, bool isPlayer = false, bool isFriend = false) {
		// Position is zero-based, so Position 6 becomes rank 7 and shows as "No.07"; rank 100
		// shows as "No.100".
		int rank = data.Position + 1;
		if(rank <= 100) {
			m_rank.text = "No." + rank.ToString("00");
		}
		else if(rank <= 9999) {
			m_rank.text = rank.ToString();
		}
		else {
			m_rank.text = "9999+";
		}

		if(!string.IsNullOrEmpty(data.DisplayName)) {
			m_name.text = data.DisplayName;

			// Friend rows map the PlayFab ID to a Facebook ID and then to a friend name; a null
			// from either lookup leaves only the display name, and longer names are cut to
			// m_maxFBNameLength characters.
			if(isFriend && !isPlayer) {
				string fbname = null;
				string fbid = MonoSingleton<PlayFabManager>.Instance.FindFBIDByPlayFabID(data.PlayFabId);
				if(fbid != null) {
					fbname = MonoSingleton<FBManager>.Instance.FindFriendName(fbid);
				}

				if(fbname != null) {
					if(fbname.Length > m_maxFBNameLength) {
						fbname = fbname.Substring(0, m_maxFBNameLength);
					}
					m_name.text += " - " + fbname;
				}
			}
		}
		else {
			m_name.text = Global.DEFAULT_PLAYER_NAME;
		}

		m_score.text = data.StatValue.ToString();

		if(!isPlayer) {
			// Other players' rows alternate: even ranks use bar01 and odd ranks use bar02.
			if(rank % 2 == 0) {
				m_baseSprite.SetSprite("leaderboardbar01");
			}
			else {
				m_baseSprite.SetSprite("leaderboardbar02");
			}
		}
		else {
			m_baseSprite.SetSprite("leaderboardbar03");
		}
	}
}
