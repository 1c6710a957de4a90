/*
 * Gives the 40mm cannon its Awake setup. It creates the pending-shot and removal lists the base
 * Update needs, binds the "40mmHud" image and "Text40" text by scene name, and caches any mission
 * tracker. Both named objects must be present in the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using tactical.gamemode;
using tactical.sound;
using System.Collections.Generic;
using tactical.misc;
using tactical.objects.vehicles;
using tactical.characters.soldier2;
using tactical.characters;
using tactical.characters.sniper;

namespace tactical.objects.weapons
{
    public class GunShipCannon40 : GunShipCannon
    {
        //GunShip40
        void Awake()
        {
            // Must run before the base Update, which iterates these lists every frame.
            targetPositions = new List<DelayedShot>();
            removeIndex = new List<int>();
            weaponHud = GameObject.Find("40mmHud").GetComponent<Image>();
            uiText = GameObject.Find("Text40").GetComponent<Text>();
            missionTracker = FindObjectOfType<GunshipMissionTracker>();
        }
    }
}
