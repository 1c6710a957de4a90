/*
 * Wraps Google Play Games leaderboards behind static calls that go through a single instance
 * stored in Awake. On mobile, a coroutine waits for AccountManager to report sign-in and then
 * reads the player's region from RegionSelection; until then the region stays NOT_SET. PostScore
 * always posts to the world leaderboard, and also to the regional one once a region of zero or
 * above is set. ShowLeaderboard opens the board indexed by the region. The debug methods read
 * input fields found by name to post a test score or override the region.
 */
using UnityEngine;
using UnityEngine.UI;

using GooglePlayGames;

namespace tactical
{
    namespace menu
    {
        public class LeaderBoardHandler : MonoBehaviour
        {
            public enum LeaderboardType
            {
                LEADERBOARD_REGION,
                LEADERBOARD_GLOBAL,
                LEADERBOARD_COUNT
            }

            /// <summary>
            /// Values from EUROPE upward index leaderboardIds in order, ending at WORLD; the
            /// negative values mark a region that is neither posted to nor shown.
            /// </summary>
            private enum RegionType
            {
                UNKNOWN = -2,
                NOT_SET = -1,
                EUROPE = 0,
                NORTH_AMERICA,
                SOUTH_AMERICA,
                ASIA,
                AFRICA,
                AUSTRALIA,
                WORLD
            }

            private RegionType region = RegionType.NOT_SET;
            /// <summary>
            /// Order must match RegionType from EUROPE to WORLD, since the region value is used
            /// directly as the index.
            /// </summary>
            private string[] leaderboardIds = {
                "LEADERBOARD_ID_EUROPE",
                "LEADERBOARD_ID_NORTH_AMERICA",
                "LEADERBOARD_ID_SOUTH_AMERICA",
                "LEADERBOARD_ID_ASIA",
                "LEADERBOARD_ID_AFRICA",
                "LEADERBOARD_ID_AUSTRALIA",
                "LEADERBOARD_ID_WORLD"
        };
            /// <summary>
            /// The static methods need an instance to have run Awake first; the last instance to
            /// wake replaces any earlier one.
            /// </summary>
            private static LeaderBoardHandler instance = null;

            private void Awake()
            {
                instance = this;

                // Off mobile no region is read, so region stays NOT_SET and ShowLeaderboard does
                // nothing.
                if (Application.isMobilePlatform)
                {
                    StartCoroutine("InitializeCoroutine");
                }
            }

            private System.Collections.IEnumerator InitializeCoroutine()
            {
                // Polls every half second, with no timeout, until sign-in completes.
                while (!tactical.storeandaccount.AccountManager.IsAuthenticated)
                {
                    Debug.Log("Leaderboard: Waiting for sign-in");
                    yield return new WaitForSeconds(0.5f);
                }

                Debug.Log("Leaderboard: Signed in");

                // Set my region 
                region = (RegionType)RegionSelection.SelectedRegion;
                // The value is cast directly, so RegionSelection's numbering must match
                // RegionType.
                Debug.Log("Leaderboard: My region is: " + region);
            }

            /// <summary>
            /// Readable region name; WORLD and any value outside the enum fall to the default and
            /// give an empty string.
            /// </summary>
            private string RegionAsString(RegionType region)
            {
                switch (region)
                {
                    case RegionType.UNKNOWN:
                        return "Unknown";
                    case RegionType.NOT_SET:
                        return "Not set";
                    case RegionType.EUROPE:
                        return "Europe";
                    case RegionType.NORTH_AMERICA:
                        return "North America";
                    case RegionType.SOUTH_AMERICA:
                        return "South America";
                    case RegionType.ASIA:
                        return "Asia";
                    case RegionType.AFRICA:
                        return "Africa";
                    case RegionType.AUSTRALIA:
                        return "Australia";
                    default:
                        return string.Empty;
                }
            }

            private void ShowLeaderboardInternal(LeaderboardType type)
            {
                // Nothing opens off mobile or while the region is UNKNOWN or NOT_SET.
                if (!Application.isMobilePlatform || region < RegionType.EUROPE)
                {
                    return;
                }

                PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardIds[(int)region]);
            }

            /// <summary>
            /// Static entry point that forwards to the stored instance.
            /// </summary>
            public static void ShowLeaderboard(LeaderboardType type)
            {
                // Open the regional leaderboard
                instance.ShowLeaderboardInternal(type);
            }

            public static void PostScore(long score)
            {
                instance.PostScoreInternal(score);
            }

            /// <summary>
            /// Example: region ASIA (3) posts to leaderboardIds[3] and then to leaderboardIds[6],
            /// the world id; with NOT_SET only the world post is made.
            /// </summary>
            private void PostScoreInternal(long score)
            {
                // Post to regional leaderboard
                if (region >= RegionType.EUROPE)
                {
                    Debug.Log("Leaderboard: Post score " + score + " for regional leaderboard: " + leaderboardIds[(int)region]);
                    // The callback reports the result later; a failure is only logged and is not
                    // retried.
                    PlayGamesPlatform.Instance.ReportScore(score, leaderboardIds[(int)region], (bool success) =>
                    {
                        if (!success)
                        {
                            Debug.Log("Leaderboard: Error posting score to regional leaderboard");
                            return;
                        }

                        Debug.Log("Leaderboard: Done posting score on regional leaderboard");
                    });
                }

                // Post to world leaderboard (independent from region)
                Debug.Log("Leaderboard: Post score " + score + " for global leaderboard: " + leaderboardIds[(int)RegionType.WORLD]);
                // The regional and world posts are independent, so one can fail while the other
                // succeeds.
                PlayGamesPlatform.Instance.ReportScore(score, leaderboardIds[(int)RegionType.WORLD], (bool success) =>
                {
                    if (!success)
                    {
                        Debug.Log("Leaderboard: Error posting score to world leaderboard");
                        return;
                    }

                    Debug.Log("Leaderboard: Done posting score on world leaderboard");
                });
            }

            #region DEBUG

            public void DbgOpenLeaderboard()
            {
                Debug.Log("Leaderboard: Show leaderboard");
                ShowLeaderboard(LeaderboardType.LEADERBOARD_REGION);
            }

            public void DbgPostScore()
            {
                // Needs a scene object named PostScoreInputField that carries an InputField.
                string scoreText = GameObject.Find("PostScoreInputField").GetComponent<InputField>().text;
                long score = 0;
                // Non-numeric input is logged and nothing is posted.
                if (long.TryParse(scoreText, out score))
                {
                    Debug.Log("Leaderboard: Posting score " + score);
                    PostScore(score);
                }
                else
                {
                    Debug.Log("Leaderboard: Posting score - invalid input");
                }
            }

            public void DbgChangeRegion()
            {
                string regionText = GameObject.Find("ChangeRegionInputField").GetComponent<InputField>().text;
                int newRegion = 0;
                // Any integer is accepted and cast; a negative value turns off regional posting
                // and showing.
                if (int.TryParse(regionText, out newRegion))
                {
                    Debug.Log("Leaderboard: Setting new region: " + newRegion);
                    region = (RegionType)newRegion;
                }
                else
                {
                    Debug.Log("Leaderboard: Set new region - invalid input");
                }
            }

            #endregion
        }
    }
}
