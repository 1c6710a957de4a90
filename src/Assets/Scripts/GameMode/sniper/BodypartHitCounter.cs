/*
 * Tallies hits into four groups: head, body, legs and arms, until Reset zeroes all four.
 */
using tactical.characters;

namespace tactical.gamemode.sniper
{
	public class BodypartHitCounter
	{
		public int headCounter;

		public int bodyCounter;

		public int legCounter;

		public int armCounter;

		public void AddBodypartCounter(BodyPart.BodyPartId bodyPartId)
		{
			// Upper and lower segments share a counter: an upper and a lower leg hit make
			// legCounter 2. Any other id is not counted.
			switch (bodyPartId)
			{
			case BodyPart.BodyPartId.BODYPART_HEAD:
				headCounter++;
				break;
			case BodyPart.BodyPartId.BODYPART_UPPER_BODY:
			case BodyPart.BodyPartId.BODYPART_LOWER_BODY:
				bodyCounter++;
				break;
			case BodyPart.BodyPartId.BODYPART_UPPER_LEG:
			case BodyPart.BodyPartId.BODYPART_LOWER_LEG:
				legCounter++;
				break;
			case BodyPart.BodyPartId.BODYPART_UPPER_ARM:
			case BodyPart.BodyPartId.BODYPART_LOWER_ARM:
				armCounter++;
				break;
			}
		}

		public void Reset()
		{
			headCounter = 0;
			bodyCounter = 0;
			legCounter = 0;
			armCounter = 0;
		}
	}
}
