/*
 * A serializable table of integer priorities, one field per InteractiveObject type group, editable
 * wherever the table is serialized. GetTargetPriority maps each type to its field, with some types
 * sharing one value, and returns 1000 for types it does not list.
 */
using System;

namespace tactical.misc
{
    [Serializable]
    public class TargetPriority
    {
        /// <summary>
        /// The defaults run from 2 to 13, all well below the 1000 fallback.
        /// </summary>
        public int soldierPriority = 2;
        public int sniperPriority = 3;
        public int dodgerPriority = 4;
        public int civilianPriority = 5;
        public int heavyPriority = 6;
        public int tankPriority = 7;
        public int jeepPriority = 8;
        public int dronePriority = 9;
        public int truckPriority = 10;
        public int gunshipPriority = 11;
        public int helicopterPriority = 12;
        public int genericPriority = 13;

        /// <summary>
        /// Reads the field's current value, so edits to the fields take effect on the next call.
        /// </summary>
        public int GetTargetPriority(InteractiveObject.InteractiveObjectType type)
        {
            // Kept for UNKNOWN, PLAYER and DRONEWEAKSPOT, which have no case below, and for any
            // value outside the enum.
            int priority = 1000;

            switch (type)
            {
                case InteractiveObject.InteractiveObjectType.TRUCK:
                    priority = truckPriority;
                    break;
                case InteractiveObject.InteractiveObjectType.GUNSHIP:
                    priority = gunshipPriority;
                    break;
                case InteractiveObject.InteractiveObjectType.TANK:
                    priority = tankPriority;
                    break;
                case InteractiveObject.InteractiveObjectType.HELICOPTER:
                    priority = helicopterPriority;
                    break;
                case InteractiveObject.InteractiveObjectType.SOLDIER:
                    priority = soldierPriority;
                    break;
                case InteractiveObject.InteractiveObjectType.SNIPER:
                    priority = sniperPriority;
                    break;
                // Body parts share the soldier value, just as secret drones share the drone value
                // and shielded heavies share the heavy value, so changing one field moves several
                // types.
                case InteractiveObject.InteractiveObjectType.BODYPART:
                    priority = soldierPriority;
                    break;
                case InteractiveObject.InteractiveObjectType.JEEP:
                    priority = jeepPriority;
                    break;
                case InteractiveObject.InteractiveObjectType.DRONE:
                    priority = dronePriority;
                    break;
                case InteractiveObject.InteractiveObjectType.SECRETDRONE:
                    priority = dronePriority;
                    break;
                case InteractiveObject.InteractiveObjectType.CIVILIAN:
                    priority = civilianPriority;
                    break;
                case InteractiveObject.InteractiveObjectType.DODGER:
                    priority = dodgerPriority;
                    break;
                case InteractiveObject.InteractiveObjectType.HEAVY:
                    priority = heavyPriority;
                    break;
                case InteractiveObject.InteractiveObjectType.HEAVYSHIELD:
                    priority = heavyPriority;
                    break;
                case InteractiveObject.InteractiveObjectType.GENERIC:
                    priority = genericPriority;
                    break;
            }
            return priority;
        }
    }
}
