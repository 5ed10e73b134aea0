/*
 * Unity component that draws an immediate-mode GUI for choosing a data folder and, per registered
 * target, a config name, then loads, creates or downloads JSON configs for those targets.
 * Initialise must run first: it builds one record per target and stores two callbacks. RenderGUI
 * then shows Download when the folder begins with a web scheme, and otherwise Load or Create
 * depending on whether the local file exists. Loaded or downloaded JSON goes to the apply callback
 * with the target's uid. Create has the init callback fill a fresh JsonData, which is then written
 * to disk.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;

public class DebugConfigLoader : MonoBehaviour
{
	// Internals
	
	private class Record
	{	
		/// <summary>
		/// Identifier handed to both callbacks so they can tell targets apart.
		/// </summary>
		public int _targetUid;
		public string _targetName;
		/// <summary>
		/// Editable in the GUI; used as the file base name without extension.
		/// </summary>
		public string _configName;
		/// <summary>
		/// Stays null until a load, download or create fills it.
		/// </summary>
		public JsonData _configData;
	}
	
	// defaults
	
	private const float _defaultDpi = 80.0f;
	
	// variables

	private string _dataFolder = "Debug/Config";
	private Record[] _records;
	private Func<int, JsonData, bool> _onInitConfig;
	private Func<int, JsonData, bool> _onApplyConfig;
	
	// properties
	
	private float _dpi
	{
		get
		{
			// Screen.dpi reports 0 when the device dpi is unknown, so 80 is used instead.
			return (Screen.dpi == 0.0f ? _defaultDpi : Screen.dpi);
		}
	}
	
	private float _buttonSize
	{
		get
		{
			// A quarter inch in pixels, e.g. 20 px at the 80 dpi default or 80 px at 320 dpi.
			return (0.25f * _dpi);
		}
	}
	
	// web detection
	
	private static string[] _webSchemes = { "http:", "https:", "file:", "ftp:" };
	
	// methods
	
	public void Initialise(int[] targetUids, 
	                       string[] targetNames, 
	                       Func<int, JsonData, bool> onInitConfig,
	                       Func<int, JsonData, bool> onApplyConfig)
	{
		// Null or unequal-length arrays are ignored silently and leave any earlier records in
		// place.
		if ((targetUids != null)
		    && (targetNames != null)
		    && (targetUids.Length == targetNames.Length))
		{
			_Initialise(targetUids, targetNames, onInitConfig, onApplyConfig);
		}
	}
	
	private void _Initialise(int[] targetUids,
	                         string[] targetNames,
	                         Func<int, JsonData, bool> onInitConfig,
	                         Func<int, JsonData, bool> onApplyConfig)
	{
		int count = targetUids.Length;
		
		_records = new Record[count];
		
		for (int i = 0; i < count; i++)
		{
			_records[i] = new Record();
			
			_records[i]._targetUid = targetUids[i];
			_records[i]._targetName = targetNames[i];
			
			// default config name is same as target name
			_records[i]._configName = targetNames[i];
			_records[i]._configData = null;
		}
		
		_onInitConfig = onInitConfig;
		_onApplyConfig = onApplyConfig;
	}
	
	public void RenderGUI()
	{
		GUILayout.BeginHorizontal("box");
		GUILayout.Label("Data Folder:");
		_dataFolder = GUILayout.TextField(_dataFolder,
		                                  GUILayout.MinWidth(_buttonSize), GUILayout.Height(_buttonSize));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginVertical("box");
		foreach (Record record in _records)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label(record._targetName + ":");
			record._configName = GUILayout.TextField(record._configName,
			                                         GUILayout.MinWidth(_buttonSize), GUILayout.Height(_buttonSize));
			
			// Rechecked per record on every GUI pass, so editing the folder text switches between
			// web and local modes at once.
			if (_IsWebData)
			{
				if (GUILayout.Button("Download",
				                     GUILayout.MinWidth(_buttonSize), GUILayout.Height(_buttonSize)))
				{
					StartCoroutine(_DownloadConfig(record));
				}
			}
			else
			{
				// File existence is checked on each pass, so once a file has been created the
				// button becomes Load.
				if (_ConfigFileExists(record._configName))
				{
					if (GUILayout.Button("Load",
					                     GUILayout.MinWidth(_buttonSize), GUILayout.Height(_buttonSize)))
					{
						// Only JSON that parsed to non-null data is applied.
						if (_LoadConfig(record))
						{
							_ApplyConfig(record);
						}
					}
				}
				else
				{
					if (GUILayout.Button("Create",
					                     GUILayout.MinWidth(_buttonSize), GUILayout.Height(_buttonSize)))
					{
						if (_InitConfig(record))
						{
							// Nothing is written unless the init callback reports success.
							_SaveConfig(record);
						}
					}
				}
			}

			GUILayout.EndHorizontal();
		}
		GUILayout.EndVertical();
	}
	
	/// <summary>
	/// E.g. folder "Debug/Config" and name "Player" give
	/// persistentDataPath/Debug/Config/Player.txt.
	/// </summary>
	private string _GetConfigFilePath(string configName)
	{
		// assuming 'name' does not contain file extension
		return Path.Combine(Path.Combine(Application.persistentDataPath, _dataFolder), configName + ".txt");
	}
	
	private bool _ConfigFileExists(string configName)
	{
		return File.Exists(_GetConfigFilePath(configName));
	}

	private string _GetConfigFileUrl(string configName)
	{
		// Unlike the local path, the folder is used as typed, since in web mode it already holds
		// the scheme and host.
		return Path.Combine(_dataFolder, configName + ".txt");
	}

	private bool _IsWebData
	{
		get
		{
			if (_dataFolder != null)
			{
				foreach (string scheme in _webSchemes)
				{
					if (_dataFolder.Length > scheme.Length
						&& string.Compare(_dataFolder, 0, scheme, 0, scheme.Length, true) == 0)
					{
						return true;
					}
				}
			}
			
			return false;
		}
	}
	
	private void _SaveConfig(Record record)
	{
		string filePath = _GetConfigFilePath(record._configName);
		// Creates any missing folders in the path; existing ones are left as they are.
		Directory.CreateDirectory(Path.GetDirectoryName(filePath));
		File.WriteAllText(filePath, record._configData.ToJson());
	}

	private bool _LoadConfig(Record record)
	{
		// A null result from the parser is treated as invalid data.
		record._configData = Extensions.LoadJson(File.ReadAllText(_GetConfigFilePath(record._configName)));
		bool result = record._configData != null;
		if (!result)
		{
			Debug.LogWarning("[DebugConfigLoader] Invalid json data");
		}
		return result;
	}

	private IEnumerator _DownloadConfig(Record record)
	{
		// Null or empty names end the coroutine without making a request.
		if ((record != null) && (record._configName != null) && (record._configName != string.Empty))
		{
			string fileUrl = _GetConfigFileUrl(record._configName);

			var www = new WWW(fileUrl);
			// The coroutine resumes on a later frame, once the request has finished.
			yield return www;

			Debug.Log("[DebugConfigLoader] Download of '" + fileUrl + "' complete");

			string fileData = www.text;
			record._configData = Extensions.LoadJson(fileData);
			
			if (record._configData != null)
			{
				_ApplyConfig(record);
			}
			else
			{
				Debug.LogWarning("[DebugConfigLoader] Invalid json data");
			}
		}
	}

	private bool _InitConfig(Record record)
	{
		bool result = false;
		
		if (record != null)
		{
			// Any earlier data is replaced, so the callback starts from an empty object.
			record._configData = new JsonData();
			if (_onInitConfig != null)
			{
				result = _onInitConfig(record._targetUid, record._configData);
			}
		}
		
		return result;
	}
	
	private bool _ApplyConfig(Record record)
	{
		bool result = false;
		
		if ((record != null)
		    && (record._configData != null)
		    && (_onApplyConfig != null))
		{
			// Both callers ignore this result.
			result = _onApplyConfig(record._targetUid, record._configData);
		}
		
		return result;
	}
}
