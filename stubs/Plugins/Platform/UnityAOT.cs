// Stand-in for the console platform's ahead-of-time interop plugin (namespace UnityAOT): the async
// operation result and the native-callback attribute.
using System;

namespace UnityAOT
{
	/// <summary>Result of a platform async action: whether it succeeded and its result code.</summary>
	public class ActionAsyncOp
	{
		public bool Success;
		public int Result;
	}

	/// <summary>Marks a static method that native code calls back through a delegate of the given type.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type)
		{
		}
	}
}
