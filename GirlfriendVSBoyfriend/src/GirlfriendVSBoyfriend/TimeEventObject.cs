/*
 * Plain value pairing a trigger time, a name to create or apply, and one of three event kinds.
 */
namespace GirlfriendVSBoyfriend
{
    public struct TimeEventObject
    {
        public enum TimeEventType { ThrowingItem, BackgroundBuilding, ItemGeneratorLevel };

        public int nextTime;
        public string createName;
        public TimeEventType type;

        public TimeEventObject(int next, string typeName, TimeEventType t)
        {
            this.nextTime = next;
            this.createName = typeName;
            this.type = t;
        }
    }
}
