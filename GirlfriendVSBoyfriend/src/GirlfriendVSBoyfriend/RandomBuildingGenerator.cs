/*
 * Deals building types from named sets in a loose rotation. Next returns the front of the active
 * list and reinserts it at a random later position, never the front, so repeats are spaced out.
 * Set lists are used in place, not copied, so each keeps its own rotation across SwitchSet calls.
 * Reset returns to the Start set without restoring its original order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GirlfriendVSBoyfriend
{
    public class RandomBuildingGenerator
    {
        /// <summary>
        /// SwitchSet takes a string, so its argument must equal one of these names and must have
        /// been registered.
        /// </summary>
        public enum BuildingSetType
        {
            Start, Level1, Level2, Level3, Level4, Level5, End, Sports, Fruit, Fish,
            Diner, Cafe, SportsHard, Random, SportsOnly, FruitOnly, FishOnly
        };
        
        Random random;
        List<BackgroundManager.BuildingType> buildingTypes;
        Dictionary<string, List<BackgroundManager.BuildingType>> buildingLookup;

        public RandomBuildingGenerator(params BackgroundManager.BuildingType[] types)
        {
            random = new Random();
            buildingTypes = new List<BackgroundManager.BuildingType>();
            buildingLookup = new Dictionary<string,List<BackgroundManager.BuildingType>>();
            
            foreach (BackgroundManager.BuildingType type in types)
                buildingTypes.Add(type);

            // Start maps to the same list object that Next rotates. AddSet with Start would throw,
            // because the key already exists.
            buildingLookup.Add(BuildingSetType.Start.ToString(), buildingTypes);
        }

        public void AddSet(BuildingSetType setType, params BackgroundManager.BuildingType[] types)
        {
            List<BackgroundManager.BuildingType> bt = new List<BackgroundManager.BuildingType>();
            foreach (BackgroundManager.BuildingType type in types)
                bt.Add(type);

            // Dictionary.Add throws ArgumentException if this set type was already added.
            buildingLookup.Add(setType.ToString(), bt);
        }

        public void SwitchSet(string setName)
        {
            // A failed TryGetValue writes null into buildingTypes before the exception is thrown.
            if (!buildingLookup.TryGetValue(setName, out buildingTypes))
            {
                string message = "RandomBuildingGenerator does not contain a setname '{0}'.";
                throw new KeyNotFoundException(string.Format(message, setName));
            }
        }

        public BackgroundManager.BuildingType Next()
        {
            BackgroundManager.BuildingType type = buildingTypes.First();
            buildingTypes.RemoveAt(0);

            if (buildingTypes.Count > 0)
            {
                // The front type is reinserted at a random position from 1 to count+ceil(count/3),
                // clamped to count. For example, 3 remaining gives 1..4, so it lands at the end
                // half the time. An empty set makes First throw.
                int x = random.Next((int)(buildingTypes.Count + Math.Ceiling(buildingTypes.Count / 3d))) + 1;
                if (x > buildingTypes.Count)
                    x = buildingTypes.Count;
                buildingTypes.Insert(x, type);
            }
            else
                buildingTypes.Add(type);

            return type;
        }

        public void Reset()
        {
            SwitchSet(BuildingSetType.Start.ToString());
        }
    }
}
