namespace TimedEventListRuntime
{
	/// <summary>
	/// Entry in a queue containing timed events,
	/// it defines in how much time the event should be executed,
	/// the content of the event and its type.
	/// </summary>
	public class TimeEventEntry
	{
		#region Public Members

		/// <summary>
		/// Get(set) the amount of time the event should be executed in.
		/// </summary>
		public int nextTime;
		
		/// <summary>
		/// Get(set) the content of the event (the 'message' for the event).
		/// </summary>   
		public string content;
		
		/// <summary>
		/// Get(set) the type of the event.
		/// </summary>
		public string type;

		#endregion
	}
}
