// Stand-in for the handheld console's network (NP) toolkit plugin: only the user sign-in part the game calls.
using UnityEngine;

namespace Sony.NP
{
	/// <summary>
	/// The signed-in user. No network exists here: SignIn reports that sign-in is not available
	/// and the user stays signed out, so the game carries on offline.
	/// </summary>
	public static class User
	{
		public static bool IsSignedIn { get { return false; } }

		public static void SignIn()
		{
			Debug.Log("Sign-in is not available here: playing signed out");
		}
	}
}
