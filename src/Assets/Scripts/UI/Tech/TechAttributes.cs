/*
 * Static lookup tables of tech-upgrade values, one entry per step starting at step 0. The class is
 * a MonoBehaviour but holds no instance state, so the arrays can be read without any scene object.
 * Most tables start at 0, so step 0 adds nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class TechModifiers : MonoBehaviour
{
    /// <summary>
    /// Values are fractions rather than percents: 0.30f at step 3 means a 30% rise.
    /// </summary>
    public static float[] rateOfFireGunShip =
        {0f, 0.10f, 0.20f, 0.30f, 0.40f, 0.50f}; // 0, 10%, ... -> 50% increase in rate of fire
    public static float[] areamDamageGunShip =
        {0f, 0.10f, 0.20f, 0.30f, 0.40f, 0.50f};
    public static float[] cashMultiplier = {0f, 0.02f, 0.04f, 0.06f, 0.08f, 0.10f};
    public static float[] goldMultiplier = {0f, 0.02f, 0.04f, 0.06f, 0.08f, 0.10f};
    public static float[] diamondMultiplier = {0f, 0.025f, 0.05f, 0.075f, 0.10f, 0.15f};
    public static float[] xpMultiplier = {0f, 0.02f, 0.04f, 0.06f, 0.08f, 0.10f};   
    /// <summary>
    /// These are absolute counts with only four steps, so valid indices stop at 3;
    /// baseDamageIncrease below has just two.
    /// </summary>
    public static float[] clipIncrease = {0f, 1, 2, 3}; // 0, +1, ... ->  +3
    public static float[] zoomIncrease = {0f, 2, 3, 4, 5, 6};
    public static float[] baseDamageIncrease = {0f, 0.1f};
    public static float[] vehicleDamageIncrease = {0f, 0.2f, 0.4f, 0.6f, 0.8f, 1.0f};
    public static float[] swayDecrease = {0f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f};
    public static float[] reloadTimeDecrease = {0f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f};
    public static float[] minigunCooling = {0f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f};
    public static float[] holdBreathIncrease = {0f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f};
    public static float[] scanSpeedDecrease = {0, .15f, .3f, .5f, .7f, .9f};
    public static float[] energyTimeDecrease = {0f, 0.05f ,0.1f, 0.15f, 0.2f, 0.25f};
    public static float[] airStrikeWaitTimeDecrease = {0f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f};
    public static float[] airStrikeAoEIncrease = {0f, 2f, 4f, 6f, 8f, 10f };
    public static float[] enemyAccuracyDecrease = {0f, 0.05f, 0.1f, 0.15f, 0.20f, 0.25f}; 
    public static float[] friendlyArmorIncrease = {0f, 1f, 2f, 3f, 4f, 5f};
    public static float[] friendlyDamageIncrease = {0f, 0.25f, 0.5f, 0.75f, 1f, 1.25f};
    public static float[] droneSpeed = {0, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f};
    public static float[] droneExplosionDamageArea = {0, 2f, 4f, 6f, 8f, 10f};
    public static float[] droneAccuracyDecrease = {0, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f};
    /// <summary>
    /// Unlike most tables these start above zero, so step 0 already gives 2 snipers, and
    /// penetratingBulletHits gives 1 hit.
    /// </summary>
    public static float[] numberOfWolfPackSnipers = {2f, 3f, 4f, 5f, 6f, 7f};
    public static float[] miniGunSpreadReduction = {0f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f};
    public static float[] penetratingBulletHits = {1f, 2f, 3f, 4f, 5f, 6f};
}
