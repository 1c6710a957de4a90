/*
 * Serializable record of the amounts in one daily reward: currencies, experience, energy and a
 * count for each boost.
 */
using UnityEngine;

[System.Serializable]
public class DailyRewardContent 
{
	//THE REWARD
	public int cash;
	public int exp;
	public int gold;
	public int rubies;
	public int techs;
	public int energy;
	public int airStrikes;
	public int addMarker;
	public int damageBoosts;
	public int autoAim;
	public int wolfPack;
	public int penetratingBullets;
}
