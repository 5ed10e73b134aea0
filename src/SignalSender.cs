using System;
using UnityEngine;

/// <summary>
/// A method to call by name on a GameObject.
/// </summary>
[Serializable]
public class ReceiverItem
{
	public GameObject receiver;
	public string action;

	public ReceiverItem()
	{
	}

	public ReceiverItem(GameObject receiver, string action)
	{
		this.receiver = receiver;
		this.action = action;
	}
}

/// <summary>
/// Calls each receiver's method with the sender.
/// </summary>
[Serializable]
public class SignalSender
{
	public ReceiverItem[] receivers = new ReceiverItem[0];

	public void SendSignals(Component sender)
	{
		foreach (ReceiverItem item in receivers)
		{
			if (item != null && item.receiver != null)
			{
				item.receiver.SendMessage(item.action, sender, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
