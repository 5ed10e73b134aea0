/*
 * Holds an array of font sets and logs each one's name and font asset name for debugging.
 */
using UnityEngine;

public class FontPack : MonoBehaviour {

	public FontSet[] fontsets;

	public void DumpFontSets()
	{
		Debug.Log ("[FontPack] Dumping " + fontsets.Length + " fontsets...");
		for (int i = 0; i < fontsets.Length; i ++)
		{
			// Null slots get their own log line.
			if (fontsets[i] != null)
			{
				Debug.Log ("[FontPack] fontsets["+i+"]: name=" + fontsets[i].name + ", font=" + (fontsets[i].font != null ? fontsets[i].font.name : "null"));
			}
			else
			{
				Debug.Log ("[FontPack] fontsets["+i+"]=null");
			}
		}
	}
}
