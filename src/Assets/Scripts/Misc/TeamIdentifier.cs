/*
 * Marks which of the two teams an object belongs to; OtherTeamId gives the opposing team that
 * target searches look for.
 */
using UnityEngine;

namespace tactical.misc
{
	public class TeamIdentifier : MonoBehaviour
	{
		public enum Team
		{
			TEAM_FRIENDLY,
			TEAM_ENEMY
		}

		[SerializeField]
		private Team teamId = Team.TEAM_ENEMY;

		public Team TeamId
		{
			get { return teamId; }
			set { teamId = value; }
		}

		public Team OtherTeamId
		{
			get { return teamId == Team.TEAM_FRIENDLY ? Team.TEAM_ENEMY : Team.TEAM_FRIENDLY; }
		}

		public bool IsEnemy
		{
			get { return teamId == Team.TEAM_ENEMY; }
		}

		public bool IsFriendly
		{
			get { return teamId == Team.TEAM_FRIENDLY; }
		}
	}
}
