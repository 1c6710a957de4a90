using System;

[Serializable]
// One level-up step of a rifle (WeaponScriptableObject.levelUpProperties): no code or data reads its values.
public class LevelUpDesc
{
}
