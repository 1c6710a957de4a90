namespace tactical.misc
{
	public class CustomRandomGenerator
	{
		private System.Random random = new System.Random();
		private int lastValue = int.MinValue;

		// Like Random.Range for ints (max exclusive), but never gives the same value twice in a row when there is a choice
		public int RandomRange(int min, int max)
		{
			if (max - min <= 1)
				return lastValue = min;
			int value = random.Next(min, max - (lastValue >= min && lastValue < max ? 1 : 0));
			if (lastValue >= min && lastValue < max && value >= lastValue)
				value++;
			return lastValue = value;
		}
	}
}
