/*
 * Declares a callback delegate that receives the GUIEd_Object raising it.
 */
using UnityEngine;

public delegate void eventCallback(GUIEd_Object caller);
