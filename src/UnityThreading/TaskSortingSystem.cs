namespace UnityThreading {
	/// <summary>
	/// Chooses when queued tasks are reordered: never, on add, or on execution.
	/// </summary>
	public enum TaskSortingSystem {
		NeverReorder = 0,
		ReorderWhenAdded = 1,
		ReorderWhenExecuted = 2
	}
}
