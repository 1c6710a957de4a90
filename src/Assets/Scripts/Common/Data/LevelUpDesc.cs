using System;

// One level-up step of a rifle (WeaponScriptableObject.levelUpProperties): no code or data reads its values.
[Serializable]
public class LevelUpDesc
{
}
