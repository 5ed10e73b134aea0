/*
 * Declares the user account type enum and a parameterless notification callback.
 */
using UnityEngine;

public enum EUserAccountType
{
	LEGOID
}

public delegate void UserNotificationCallback();
