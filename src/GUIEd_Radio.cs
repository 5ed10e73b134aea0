/*
 * Groups pairs of "on" and "off" GUI objects into a radio group where exactly the chosen button
 * shows its "on" object. Awake links each button to this group and points both of its objects'
 * release signals at OnRadioButtonPress. That handler, like Select(index), shows one button's "on"
 * object, sends its selectSignals with the group as argument, and shows every other button's "off"
 * object.
 */
using UnityEngine;


public class GUIEd_Radio : MonoBehaviour
{
	private GUIEd_Input _input;
	public RadioButton[] _buttons;
	
	void Awake()
	{
		foreach(RadioButton radioButton in _buttons)
		{
			radioButton.radio = this;
			
			SetUpSignal(radioButton.on);
			SetUpSignal(radioButton.off);
		}
	}
	
	void SetUpSignal(GUIEd_Object guiObject)
	{
		GUIEd_Input guiInput = guiObject.gameObject.GetComponent<GUIEd_Input>();
		if (guiInput == null)
		{
			Debug.LogWarning("GUI Object has no GUIEd_Input component", guiObject);
			return;
		}
		
		// This replaces any receivers already set on the input, so a release reaches only this
		// group.
		guiInput.onReleaseSignals.receivers = new ReceiverItem[1];
		guiInput.onReleaseSignals.receivers[0] = new ReceiverItem(gameObject, "OnRadioButtonPress");
	}
	
	void OnRadioButtonPress(GUIEd_Object guiObject)
	{
		foreach(RadioButton radioButton in _buttons)
		{
			if (radioButton.on == guiObject || radioButton.off == guiObject)
			{
				radioButton.Select();
			}
			else
			{
				radioButton.Deselect();
			}
		}
	}
	
	public void Select(int index)
	{
		for(int i=0; i<_buttons.Length; i++)
		{
			if (index == i)
			{
				_buttons[i].Select();
			}
			else
			{
				_buttons[i].Deselect();
			}
		}
	}
	
	[System.Serializable]
	public class RadioButton
	{
		public GUIEd_Object on;
		public GUIEd_Object off;
		public SignalSender selectSignals;
		
		[HideInInspector]
		public GUIEd_Radio radio;

		public void Select()
		{
			on.visible = true;
			off.visible = false;
			selectSignals.SendSignals(radio);
		}
		
		public void Deselect()
		{
			on.visible = false;
			off.visible = true;
		}
	}
}
