/*
 * Counts frames between reports and, once more than a second of frame time has built up, shows the
 * count on the assigned GUI object or prints it. Static AddExtra adds notes to the registered
 * instance; they join the next report and are then cleared.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
	static FPSCounter _instance;
	public GUIEd_Object textGuiObject;

	int m_iNumFrames;
	float m_fTime;

	string m_extra;

	void Awake()
	{
		m_extra = string.Empty;
	}
	
	void OnEnable()
	{
		// Only the first enabled counter registers, so AddExtra notes go to that one.
		if (_instance == null)
		{
			_instance = this;
		}
	}

	void OnDisable()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	
	void Start () 
	{
		m_iNumFrames = 0; m_fTime = 0.0f;
	}
	
	void LateUpdate () 
	{
		m_iNumFrames++;
		m_fTime += Time.deltaTime;
		if (m_fTime > 1.0f)
		{
			// AddExtra leaves the bracket open: notes "a" then "b" give " [a, b", shown as "60 [a,
			// b]".
			if (m_extra.Length > 0)
			{
				m_extra += "]";
			}

			if (textGuiObject != null)
				textGuiObject.textid = m_iNumFrames.ToString() + m_extra;
			else
				print(m_iNumFrames.ToString() + m_extra);

			m_fTime = 0.0f;
			m_iNumFrames = 0;
			m_extra = string.Empty;
		}
	}

	public static void AddExtra (string extra)
	{
		if (_instance != null)
		{
			if (_instance.m_extra.Length == 0)
			{
				_instance.m_extra = " [";
			}
			else
			{
				_instance.m_extra += ", ";
			}

			_instance.m_extra += extra;	
		}
	}
}
