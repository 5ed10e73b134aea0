using UnityEngine;

/// <summary>
/// Sends signals when its screen is shown or hidden.
/// </summary>
public class SendSignalsOnGUIEvent : MonoBehaviour
{
	public SignalSender onScreenActivatedSignals;
	public SignalSender onScreenDeactivatedSignals;

	public void SendOnScreenActivated(bool wasActive)
	{
		if (!wasActive)
		{
			onScreenActivatedSignals.SendSignals(this);
		}
	}

	public void SendOnScreenDeactivated(bool wasActive)
	{
		if (wasActive)
		{
			onScreenDeactivatedSignals.SendSignals(this);
		}
	}
}
