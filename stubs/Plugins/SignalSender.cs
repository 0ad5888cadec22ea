// Stand-in for a sample script of the engine's demo project (not the script itself): a list of
// receivers that each get a message, at once or after a delay, when the owner sends its signals.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SignalSender
{
	[Serializable]
	public class Receiver
	{
		public GameObject receiver;
		public string action = "OnSignal";
		public float delay;
	}

	public List<Receiver> receivers = new List<Receiver>();

	/// <summary>Sends every receiver its action; delayed ones wait on a coroutine of the sender.</summary>
	public void SendSignals(MonoBehaviour sender)
	{
		if (receivers == null)
			return;

		foreach (Receiver r in receivers)
		{
			if (r == null)
				continue;
			if (r.delay > 0f && sender != null && sender.gameObject.activeInHierarchy)
				sender.StartCoroutine(SendLater(r));
			else
				Send(r);
		}
	}

	static IEnumerator SendLater(Receiver r)
	{
		yield return new WaitForSeconds(r.delay);
		Send(r);
	}

	static void Send(Receiver r)
	{
		if (r.receiver == null)
		{
			Debug.LogWarning("SignalSender: a receiver of " + r.action + " is missing.");
			return;
		}
		r.receiver.SendMessage(r.action, SendMessageOptions.DontRequireReceiver);
	}
}
