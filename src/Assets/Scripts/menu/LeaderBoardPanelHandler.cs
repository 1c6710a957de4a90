/*
 * Opens the chosen leaderboard each time this object is enabled, and posts scoreToPost once
 * whenever postScore is switched on in the inspector, clearing the flag so each switch fires a
 * single post.
 */
using UnityEngine;

namespace tactical
{
    namespace menu
    {
        public class LeaderBoardPanelHandler : MonoBehaviour
        {
            [SerializeField]
            LeaderBoardHandler.LeaderboardType targetLeaderboard = new LeaderBoardHandler.LeaderboardType();

            [SerializeField]
            bool postScore = false;

            [SerializeField]
            long scoreToPost = 0;

            private void OnEnable()
            {
                // Runs on every enable, the first one included.
                LeaderBoardHandler.ShowLeaderboard(targetLeaderboard);
            }

            private void OnDisable()
            {

            }

            private void Update()
            {
                if (postScore)
                {
                    postScore = false;
                    LeaderBoardHandler.PostScore(scoreToPost);
                }
            }
        }
    }
}
