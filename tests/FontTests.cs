/*
 * Checks how GUIFont parses a font described in XML and turns text into placed glyph sprites. Most
 * cases use a made-up font of four glyphs on a 100 by 100 page: each is 5 wide and 8 high, sits 1
 * below the line top, advances 6, and lines are 10 apart. Load wraps the font sets in a FontPack
 * and initialises a GUIFont over it. Layout then builds the sprite list and splits it into lines
 * of a given width. FormatSpriteBlock finally places the block in a rectangle.
 */
using SRF;
using UnityEngine;
using Xunit;

public class FontTests : EngineTest
{
	// Characters 5 wide, 8 high, advancing 6; lines 10 apart; kerning A then V by -2.
	static string Char(char c, int x)
	{
		return "<char id='" + (int)c + "' x='" + x + "' y='0' width='5' height='8' xoffset='0' yoffset='1' xadvance='6' page='0' chnl='15'/>";
	}

	/// <summary>
	/// The padding and page scale set here feed font.padding and every UV value the cases check.
	/// </summary>
	const string Head = "<font><info face='{0}' size='10' padding='1,2,3,4'/>"
		+ "<common lineHeight='10' base='8' scaleW='100' scaleH='100' pages='1'/><pages><page id='0' file='page.png'/></pages>";

	static string FontXml(string face)
	{
		return string.Format(Head, face) + "<chars count='4'>" + Char(' ', 0) + Char('A', 10) + Char('B', 20) + Char('V', 30)
			+ "</chars><kernings count='1'><kerning first='65' second='86' amount='-2'/></kernings></font>";
	}

	static FontSet Set(string name, string face, params string[] languages)
	{
		return new FontSet { name = name, languages = languages, font = new TextAsset(FontXml(face)) };
	}

	/// <summary>
	/// Make sets the font sets while the pack is inactive, so they are in place before it is
	/// activated.
	/// </summary>
	static GUIFont Load(params FontSet[] sets)
	{
		FontPack pack = Make<FontPack>("pack", p => p.fontsets = sets);
		GUIFont font = new GUIFont(pack);
		font.LoadAndInitialise();
		return font;
	}

	/// <summary>
	/// Creating the sprites and splitting them into lines is done in this order, at scale 1, with
	/// the last argument true. Sprite positions are relative until FormatSpriteBlock moves them.
	/// </summary>
	static BetterList<GUIFontSpriteData> Layout(GUIFont font, string text, float width)
	{
		BetterList<GUIFontSpriteData> sprites = new BetterList<GUIFontSpriteData>(8);
		font.CreateSpriteList(text, 1f, ref sprites);
		font.SeparateSpriteListIntoLines(ref sprites, width, 1f, 1f, true);
		return sprites;
	}

	[Fact]
	public void LaysOutTextWithAFont()
	{
		GUIFont font = Load(Set("default", "Test", "EN_UK"));
		BetterList<GUIFontSpriteData> sprites = Layout(font, "AB", 100);

		float top, bottom, centre;
		font.FormatSpriteBlock(sprites, new Rect(100, 50, 60, 40), GUIObjectTextData.Alignment.LEFT, GUIObjectTextData.Anchor.TOP, 1f, 1f,
			out top, out bottom, out centre);

		Assert.Equal(2, sprites.Count);
		// A left, top placement in the rectangle at (100, 50) puts A at x 100 and y 50 + 1 for its
		// yoffset. B follows one advance of 6 later, at x 106.
		Assert.Equal(new Vector2(100, 51), sprites[0]._worldCoOrds);
		Assert.Equal(new Vector2(106, 51), sprites[1]._worldCoOrds);
		// B starts at x 20 on a page 100 wide, so its UV x is 20 / 100 = 0.2. Its top at y 0 is
		// expected at UV y 1.
		Assert.Equal(0.2f, sprites[1]._uvCoOrds.x, 4);
		Assert.Equal(1f, sprites[1]._uvCoOrds.y, 4);
		Assert.Equal(new Rect(1, 2, 3, 4), font.padding);
		Assert.Equal(7f, font.GetCharacterFontHeight((short)'A'));
		Assert.Equal(10, font._pFontLineHeight);
		Assert.Equal("Test", font._pFontFace);

		FontSet wide = Set("default", "Wide", "EN_UK");
		wide.font = new TextAsset(wide.font.text.Replace("scaleW='100'", "scaleW='200'"));
		// With the page widened to 200, the same B gives 20 / 200 = 0.1 and a UV width of 5 / 200
		// = 0.025.
		Rect uv = Layout(Load(wide), "B", 100)[0]._uvCoOrds;
		Assert.Equal(0.1f, uv.x, 4);
		Assert.Equal(0.025f, uv.width, 4);
	}

	[Fact]
	public void TheShippedFontMapsGlyphsToTheirPlaceOnThePage()
	{
		GUIFont font = Load(new FontSet { name = "default", languages = new[] { "EN_UK" }, font = (TextAsset)Resources.Load("font") });

		// The font shipped in Resources is expected to place V at 96 pixels across a 256 wide
		// page.
		Assert.Equal(96f / 256, Layout(font, "V", 100)[0]._uvCoOrds.x, 4);
	}

	[Fact]
	public void KerningAppliesBetweenItsPairOnly()
	{
		GUIFont font = Load(Set("default", "Test", "EN_UK"));

		BetterList<GUIFontSpriteData> sprites = Layout(font, "AVA", 100);

		// A is at 0 and V at 6 - 2 = 4 after the -2 kerning for A then V. The last A is at 4 + 6 =
		// 10, so no kerning applies for V then A.
		Assert.Equal(4f, sprites[1]._worldCoOrds.x);
		Assert.Equal(10f, sprites[2]._worldCoOrds.x);
	}

	[Fact]
	public void WrapsAtSpacesAndBreaksAtNewLines()
	{
		GUIFont font = Load(Set("default", "Test", "EN_UK"));

		BetterList<GUIFontSpriteData> wrapped = Layout(font, "AA AA", 20);
		Assert.Equal(new[] { 1, 1, 1, 2, 2 }, Lines(wrapped));
		Assert.Equal(new Vector2(0, -10), wrapped[3]._worldCoOrds);
		Assert.Equal(new Vector2(6, -10), wrapped[4]._worldCoOrds);

		BetterList<GUIFontSpriteData> broken = Layout(font, "A\n\r\tB\n\nA", 100);
		// The carriage return and tab make no sprite, leaving only A, B and A. The blank line
		// still moves the last A down two rows, to y -30, while its line number is 3.
		Assert.Equal(new[] { 1, 2, 3 }, Lines(broken));
		Assert.Equal(new Vector2(0, -10), broken[1]._worldCoOrds);
		Assert.Equal(new Vector2(0, -30), broken[2]._worldCoOrds);

		BetterList<GUIFontSpriteData> windows = Layout(font, "A\r\nB\r\n\r\nA", 100);
		// "\r\n" is expected to break lines exactly as "\n" does.
		Assert.Equal(new Vector2(0, -10), windows[1]._worldCoOrds);
		Assert.Equal(new Vector2(0, -30), windows[2]._worldCoOrds);
	}

	static int[] Lines(BetterList<GUIFontSpriteData> sprites)
	{
		int[] lines = new int[sprites.Count];
		for (int i = 0; i < lines.Length; i++)
			lines[i] = sprites[i]._lineNumber;
		return lines;
	}

	/// <summary>
	/// "AB" is 6 + 5 = 11 wide, in a space 60 wide from x 100. Right gives 160 - 11 = 149, and
	/// centre gives 100 + (60 - 11) / 2 = 124.5. Vertically the block moves by the 40 high space
	/// less the 8 high glyph: y 51 at top, 35 at centre and 19 at bottom.
	/// </summary>
	[Theory]
	[InlineData(GUIObjectTextData.Alignment.LEFT, GUIObjectTextData.Anchor.TOP, 100, 51)]
	[InlineData(GUIObjectTextData.Alignment.CENTRE, GUIObjectTextData.Anchor.CENTRE, 124.5f, 35)]
	[InlineData(GUIObjectTextData.Alignment.RIGHT, GUIObjectTextData.Anchor.BOTTOM, 149, 19)]
	public void AlignsAndAnchorsInTheSpace(GUIObjectTextData.Alignment alignment, GUIObjectTextData.Anchor anchor, float x, float y)
	{
		GUIFont font = Load(Set("default", "Test", "EN_UK"));
		BetterList<GUIFontSpriteData> sprites = Layout(font, "AB", 100);

		float top, bottom, centre;
		font.FormatSpriteBlock(sprites, new Rect(100, 50, 60, 40), alignment, anchor, 1f, 1f, out top, out bottom, out centre);

		Assert.Equal(new Vector2(x, y), sprites[0]._worldCoOrds);
	}

	[Fact]
	public void SkipsCharactersMissingFromTheFont()
	{
		GUIFont font = Load(Set("default", "Test", "EN_UK"));

		BetterList<GUIFontSpriteData> sprites = Layout(font, "AxB", 100);

		// x is not in the font, so it makes no sprite, B directly follows A, and the height asked
		// for x is 0.
		Assert.Equal(2, sprites.Count);
		Assert.Equal((short)'B', sprites[1]._charId);
		Assert.Equal(0f, font.GetCharacterFontHeight((short)'x'));
	}

	[Fact]
	public void PicksTheSetOfTheLanguageElseDefault()
	{
		FontSet latin = Set("latin", "Latin", "EN_UK");
		FontSet fallback = Set("default", "Fallback");

		// With no localisation facade, the EN_UK set is chosen even though it is listed after the
		// default set.
		Assert.Equal("Latin", Load(fallback, latin)._pFontFace);

		Facades<LocalisationFacade>.Instance = new LocalisationFacade();
		Facades<LocalisationFacade>.Instance.Initialise("FR_FR", null);
		GUIFont font = Load(latin, fallback);
		// FR_FR matches no set's languages, so the set named "default" is used. ClearCache must
		// not change that choice.
		Assert.Equal("Fallback", font._pFontFace);
		font.ClearCache();
		Assert.Equal("Fallback", font._pFontFace);
	}

	[Fact]
	public void FindsPagesInTheSetThenResourcesAndCachesThem()
	{
		Texture2D serialized = new Texture2D(1, 1) { name = "page" };
		Texture2D loaded = new Texture2D(1, 1);
		Host.RegisterAsset("page", loaded);

		FontSet withTexture = Set("default", "Test", "EN_UK");
		withTexture.textures = new[] { serialized };
		// The page file "page.png" is matched by name against the set's own textures first.
		Assert.Same(serialized, Load(withTexture).GetPageFromId(0));

		FontSet withoutTexture = Set("default", "Test", "EN_UK");
		GUIFont font = Load(withoutTexture);
		Assert.Same(loaded, font.GetPageFromId(0));
		// With no textures in the set, the page comes from Resources and is stored in
		// cachedTextures.
		Assert.Equal(new[] { loaded }, withoutTexture.cachedTextures);

		Host.RegisterAsset("page", new Texture2D(1, 1));
		// Registering a different asset later has no effect, because the cached page is returned.
		// Page id 1 does not exist and gives null.
		Assert.Same(loaded, font.GetPageFromId(0));
		Assert.Null(font.GetPageFromId(1));
	}

	[Fact]
	public void AFontPackListsItsSets()
	{
		FontPack pack = Make<FontPack>("pack", p => p.fontsets = new[] { Set("default", "Test"), null });
		string output = Printed(pack.DumpFontSets);

		// A null entry in fontsets is reported rather than stopping the dump.
		Assert.Contains("[FontPack] fontsets[0]: name=default, font=", output);
		Assert.Contains("[FontPack] fontsets[1]=null", output);
	}
}
