// Stand-in for the console platform's engine plugin (namespace UnityPlugin): the async status enum only.
namespace UnityPlugin
{
	/// <summary>State of a platform async operation, as passed to its completion callback.</summary>
	public enum AsyncStatus
	{
		Started,
		Completed,
		Canceled,
		Error
	}
}
