/*
 * Shuffles background types and deals them out in a loose rotation. The caller owns the list,
 * which RandomizeList and Next both reorder in place. Next returns the front element and puts it
 * back at a random later position, so the same type never comes up twice in a row while others
 * remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GirlfriendVSBoyfriend
{
    public class RandomBackgroundItemGenerator
    {
        Random random;

        public RandomBackgroundItemGenerator()
        {
            random = new Random();
        }

        public void RandomizeList(List<BackgroundManager.BackgroundType> list)
        {
            List<BackgroundManager.BackgroundType> clone = list.ToList();
            list.Clear();
            int c = clone.Count;
            for (int i = c-1; i >= 0; i--)
            {
                int r = random.Next(clone.Count);
                list.Add(clone[r]);
                clone.RemoveAt(r);
            }
        }

        public BackgroundManager.BackgroundType Next(List<BackgroundManager.BackgroundType> list)
        {
            BackgroundManager.BackgroundType type = list.First();
            list.RemoveAt(0);

            if (list.Count > 0)
            {
                // Positions run from 1 to count+ceil(count/3), clamped to count, so the end is
                // favoured. For example, count 6 draws 1..8, making the end position 3 in 8
                // likely; never 0.
                int x = random.Next((int)(list.Count + Math.Ceiling(list.Count / 3d))) + 1;
                if (x > list.Count)
                    x = list.Count;
                list.Insert(x, type);
            }
            else
                list.Add(type);

            return type;
        }
    }
}
