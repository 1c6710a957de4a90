/*
 * Adds only an Awake to the shared cannon. It creates the shot and removal lists that the base
 * Update iterates, and binds the HUD image "105mmHud" and the text "Text105" by scene object name.
 * Both objects must exist, since GetComponent is called directly on the Find result.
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
    public class GunShipCannon105 : GunShipCannon
    {
        //GunShip105
        void Awake()
        {
            // The lists are created in Awake so they exist before the base Start and first Update
            // run.
            targetPositions = new List<DelayedShot>();
            removeIndex = new List<int>();
            weaponHud = GameObject.Find("105mmHud").GetComponent<Image>();
            uiText = GameObject.Find("Text105").GetComponent<Text>();
            // This may be null if the scene has no tracker; the base class checks it before use.
            missionTracker = FindObjectOfType<GunshipMissionTracker>();
        }
    }
}
