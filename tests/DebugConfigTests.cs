/*
 * Drives DebugConfigLoader only through its immediate-mode GUI and the files it reads and writes,
 * then checks what reached its two callbacks. Each case builds the loader with one record, uid 7
 * named "car", and records every applied config as "uid:json" in _applied. A button press is
 * queued with the host and read when RenderGUI runs. Saved configs go to Debug/Config/car.txt
 * under a fresh persistentDataPath for each case.
 */
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;
using Xunit;

public class DebugConfigTests : EngineTest
{
	readonly DebugConfigLoader _loader;
	readonly List<string> _applied = new List<string>();
	bool _initSucceeds = true;

	public DebugConfigTests()
	{
		_loader = Make<DebugConfigLoader>("debug");
		// The init callback writes the uid into "speed" and reports _initSucceeds, so Create
		// should save {"speed":7}. The apply callback only records what Load or Download hands it.
		_loader.Initialise(new[] { 7 }, new[] { "car" }, (uid, data) => { data["speed"] = uid; return _initSucceeds; },
			(uid, data) => { _applied.Add(uid + ":" + data.ToJson()); return true; });
	}

	string ConfigPath { get { return Path.Combine(Application.persistentDataPath, "Debug/Config", "car.txt"); } }

	/// <summary>
	/// The press has to be queued before RenderGUI, since the button reads it from the GUI state
	/// during that call. Host.Frame then closes the frame.
	/// </summary>
	void Press(string label)
	{
		Host.PressButton(label);
		_loader.RenderGUI();
		Host.Frame();
	}

	[Fact]
	public void CreateSavesAndLoadApplies()
	{
		_loader.RenderGUI();
		Assert.Contains("Create", GUI.shown);

		Press("Create");
		Assert.Equal("{\"speed\":7}", File.ReadAllText(ConfigPath));
		Assert.Empty(_applied);

		_loader.RenderGUI();
		Assert.Contains("Load", GUI.shown);
		// The saved file is overwritten before Load. The expected "7:{\"speed\":9}" shows Load
		// reads the file again and does not reuse what Create wrote.
		File.WriteAllText(ConfigPath, "{\"speed\":9}");
		Press("Load");
		Assert.Equal(new[] { "7:{\"speed\":9}" }, _applied);
	}

	[Fact]
	public void DownloadReadsTheWebFolder()
	{
		string folder = Path.Combine(Application.persistentDataPath, "web");
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "car.txt"), "{\"speed\":3}");

		Host.TypeIntoField("Debug/Config", "file://" + folder);
		_loader.RenderGUI();
		Press("Download");

		Assert.Equal(new[] { "7:{\"speed\":3}" }, _applied);
	}

	[Fact]
	public void TextThatDoesNotParseIsNotApplied()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
		File.WriteAllText(ConfigPath, "{ not json");

		Press("Load");

		Assert.Empty(_applied);
	}

	[Fact]
	public void AFailedInitSavesNothing()
	{
		_initSucceeds = false;

		Press("Create");

		Assert.False(File.Exists(ConfigPath));
	}

	/// <summary>
	/// From these cases, "http:" alone or inside a relative path keeps Create. Any address with a
	/// scheme and "//" shows Download, including capital HTTPS and ftp.
	/// </summary>
	[Theory]
	[InlineData("http:", "Create")]
	[InlineData("HTTPS://host/config", "Download")]
	[InlineData("ftp://host/config", "Download")]
	[InlineData("folder/http:", "Create")]
	public void OnlyAWebAddressDownloads(string folder, string button)
	{
		Host.TypeIntoField("Debug/Config", folder);
		_loader.RenderGUI();

		Assert.Contains(button, GUI.shown);
	}

	[Fact]
	public void MismatchedArraysKeepTheRecords()
	{
		// Both calls are expected to be rejected: two uids for one name, and null uids. The "car"
		// record from the constructor should stay listed.
		_loader.Initialise(new[] { 1, 2 }, new[] { "bike" }, null, null);
		_loader.Initialise(null, new[] { "bike" }, null, null);

		_loader.RenderGUI();

		Assert.Contains("car:", GUI.shown);
		Assert.DoesNotContain("bike:", GUI.shown);
	}
}
