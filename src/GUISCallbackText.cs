/*
 * Declares a delegate that receives loaded text plus any extra arguments.
 */
using UnityEngine;


public delegate void OnTextLoadComplete(string text, params object[] args);
