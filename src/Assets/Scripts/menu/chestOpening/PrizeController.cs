/*
 * Holds a key's price and currency. Start writes the cost into the price text and shows the
 * matching currency icon, and ChestHandler reads Cost and Currency. Pay deducts the cost and plays
 * the purchase sound only when the balance covers it; otherwise it does nothing.
 */
using UnityEngine;
using tactical.gamemode;
using UnityEngine.UI;
using tactical.sound;

namespace tactical.menu.chestOpening
{
	public class PrizeController : MonoBehaviour 
	{
		[SerializeField]
		AudioClip buyKeySound;
		[SerializeField]
		eCurrency currency = eCurrency.GOLD;
		[SerializeField]
		int cost = 100;
		
		[SerializeField]
		Sprite cashImage;
		[SerializeField]
		Sprite goldImage;
		[SerializeField]
		Sprite rubiesImage;
		[SerializeField]
		Image imageToChange;
		[SerializeField]
		Text textToChange;

		/// <summary>
		/// Returns the serialized field directly, so ChestHandler can read it in its own Start
		/// whichever Start runs first.
		/// </summary>
		public eCurrency Currency
		{
			get { return currency; }
		}

		public int Cost
		{
			get { return cost; }
		}

		void Start () 
		{
			textToChange.text = cost.ToString();
			switch(currency)
			{
				case eCurrency.CASH:
					imageToChange.sprite = cashImage;
					break;
				case eCurrency.GOLD:
					imageToChange.sprite = goldImage;
					break;
				case eCurrency.RUBIES:
					imageToChange.sprite = rubiesImage;
					break;
			}
		}


		void Update () 
		{
	
		}

		/// <summary>
		/// A currency value not listed in the switch charges nothing and plays no sound.
		/// </summary>
		public void Pay()
		{
			switch(currency)
			{
				case eCurrency.CASH:
					if(GamePlayerStats.CashCurrency >= cost)
					{
						GamePlayerStats.UseCash(cost);
						SoundManager.instance.PlaySound(buyKeySound, 0.5f, 128);
					}
					break;
				
				case eCurrency.GOLD:
					if(GamePlayerStats.GoldCurrency >= cost)
					{
						GamePlayerStats.UseGold(cost);
						SoundManager.instance.PlaySound(buyKeySound, 0.5f, 128);
					}
					break;
				
				case eCurrency.RUBIES:
					if(GamePlayerStats.RubyCurrency >= cost)
					{
						GamePlayerStats.UseRubies(cost);
						SoundManager.instance.PlaySound(buyKeySound, 0.5f, 128);
					}
					break;
			}
		}
	}
}
