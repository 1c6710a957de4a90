using System;

[Serializable]
public class LevelUpDesc
{
	public int upgradePrice = 0;
	public float HitDamage = 0f;
	public float ReloadTime = 0f;
	public int ClipSize = 0;
	public float MinZoom = 0f;
	public float ZoomFactor = 0f;
}
