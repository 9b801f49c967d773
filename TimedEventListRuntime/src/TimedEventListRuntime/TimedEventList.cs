using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace TimedEventListRuntime
{
	/// <summary>
	/// Each entry's nextTime is its delay after the entry before it, not an absolute time.
	/// </summary>
	public class TimedEventList
	{
		#region Private members

		/// <summary>
		/// Only the list comes from content. Reset must run before TryGetNextEntry, because until
		/// then the queue is null.
		/// </summary>
		[ContentSerializerAttribute]
		private List<TimeEventEntry> timeEvents;
		private Queue<TimeEventEntry> timeQueue;
		private int nextTime;

		#endregion
		
		#region Public members

		/// <summary>
		/// Populates the internal queue with data from the serialized list.
		/// </summary>
		public void Reset()
		{
			if (timeQueue != null)
				timeQueue.Clear();
			else
				timeQueue = new Queue<TimeEventEntry>();

			foreach(TimeEventEntry entry in timeEvents)
			{
				timeQueue.Enqueue(entry);
			}

			if (timeQueue.Count > 0)
				nextTime = timeQueue.Peek().nextTime;
			else
				nextTime = 0;
		}

		/// <summary>
		/// Try to get the next entry in the queue.
		/// </summary>
		/// <param name="dt"></param> The delta time since the last update
		/// <param name="value"></param> The resulting entry (null if no entry can be returned)
		/// <returns>True if an entry was returned, otherwise false</returns>
		public bool TryGetNextEntry(int dt, out TimeEventEntry value)
		{
			// At most one entry per call, and overshoot carries over. With 20 ms left and dt 30,
			// nextTime becomes -10, so the next entry's delay is cut by 10. With an empty queue,
			// nextTime is left as it is.
			if (timeQueue.Count > 0 && ((nextTime -= dt) <= 0))
			{
				value = timeQueue.Dequeue();

				if (timeQueue.Count > 0)
					nextTime += timeQueue.Peek().nextTime;
				else
					nextTime = 0;

				return true;
			}

			value = null;
			return false;
		}
		#endregion
	}
}
