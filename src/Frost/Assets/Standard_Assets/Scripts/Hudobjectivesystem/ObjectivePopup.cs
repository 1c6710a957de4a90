/*
 * Drives one objective popup. OnEnable resets all state, and other code sets the public flags.
 * Once CanEnterIdle is set and any ScrollText is done, IdleTimeLeft counts down. Once
 * CanStartMovement is set, the text is hidden and the popup slides to its sibling "Panel" over
 * moveTime, with IsDone set at the end. StepUp offsets are added on top, in unscaled time, so the
 * popup still moves while the game is paused.
 */
using UnityEngine;
using tactical.menu;

namespace tactical.objectivesystem
{
	public class ObjectivePopup : MonoBehaviour
	{
		[SerializeField] float idleTime = 2.0f;
		[SerializeField] float moveTime = 0.5f;
		[SerializeField] float stepUpSpeed = 100.0f;

		ScrollText scroller;
		float moveTimeLeft;
		float stepUpLeft;
		Vector3 moveStart;

		public int ObjectiveId { get; set; }
		public bool CanEnterIdle { get; set; }
		public bool CanStartMovement { get; set; }
		public bool IsDone { get; private set; }
		public float IdleTimeLeft { get; private set; }

		void OnEnable()
		{
			scroller = GetComponent<ScrollText>();
			IdleTimeLeft = idleTime;
			moveTimeLeft = moveTime;
			stepUpLeft = 0.0f;
			CanEnterIdle = false;
			CanStartMovement = false;
			IsDone = false;
		}

		public void StepUp(float offset)
		{
			stepUpLeft += offset;
		}

		void Update()
		{
			if (stepUpLeft > 0.0f)
			{
				// StepUp offsets are consumed at stepUpSpeed per second; for example, an offset of
				// 50 at speed 100 and 0.02 s frames moves 2 per frame for 25 frames.
				float step = Mathf.Min(stepUpLeft, stepUpSpeed * Time.unscaledDeltaTime);
				stepUpLeft -= step;
				transform.position += new Vector3(0.0f, step, 0.0f);
			}

			if (CanStartMovement)
			{
				// moveTimeLeft equals moveTime only on the first movement frame, before any
				// decrement, so the start point is captured just once.
				if (moveTimeLeft == moveTime)
				{
					moveStart = transform.position;
					if (scroller != null)
					{
						scroller.HideText();
					}
				}
				moveTimeLeft -= Time.unscaledDeltaTime;
				Transform panel = transform.parent != null ? transform.parent.Find("Panel") : null;
				if (panel != null)
				{
					// The fraction is 1 − left/moveTime; for example, 0.25 left of 0.5 gives 0.5,
					// halfway. Max keeps the fraction at 1 once time has run out.
					transform.position = Vector3.Lerp(moveStart, panel.position, 1.0f - Mathf.Max(0.0f, moveTimeLeft) / moveTime);
				}
				IsDone = moveTimeLeft <= 0.0f;
			}
			else if (CanEnterIdle && (scroller == null || scroller.done))
			{
				// IdleTimeLeft is only counted down here, and it can go below zero; nothing in
				// this class acts on it.
				IdleTimeLeft -= Time.unscaledDeltaTime;
			}
		}
	}
}
