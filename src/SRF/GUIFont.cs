/*
 * Loads a bitmap-font description and uses it to lay out text as positioned glyph sprites.
 * Initialise picks a font set from the font pack by language, falling back to the set named
 * "default", and parses its text asset into a tree of Neuron nodes. Glyph records, page textures
 * and font-wide properties are read from that tree on first use and kept in a lazily created
 * cache; ClearCache and Initialise empty it. Text goes through three steps in order:
 * CreateSpriteList builds one sprite per glyph with advances, kerning and recorded line breaks;
 * SeparateSpriteListIntoLines assigns line numbers, wraps and sets y; FormatSpriteBlock shifts
 * each line for alignment and anchor. LoadAndInitialise runs Initialise before InitialiseKerning,
 * and the lookups expect a parsed root.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DeepThought;

namespace SRF
{
    public class GUIFont
    {
        //Internal Enums
        internal enum XML_NODE
        {
            /// <summary>
            /// The order of these members must match _nodeName index for index, because NodeName
            /// uses the enum value directly as the array index.
            /// </summary>
            FONT,
            INFO,
            COMMON,
            PAGES,
            PAGE,
            CHARS,
            CHAR,
            KERNINGS,
            KERNING,
            UPLINK_FACADE,
            FACE,
            SIZE,
            BOLD,
            ITALIC,
            CHARSET,
            UNICODE,
            STRETCH_H,
            SMOOTH,
            OUTLINE,
            LINE_HEIGHT,
            BASE,
            SCALE_W,
            SCALE_H,
            PACKED,
            ALPHA_CHNL,
            RED_CHNL,
            GREEN_CHNL,
            BLUE_CHNL,
            COUNT,
            ID,
            X,
            Y,
            WIDTH,
            HEIGHT,
            XOFFSET,
            YOFFSET,
            XADVANCE,
            CHNL,
            FIRST,
            SECOND,
            AMOUNT,
            FILE,
            DISTANCE,

            /// <summary>
            /// Count sentinel that must stay last; NodeName refuses every lookup if _nodeName does
            /// not have exactly this many entries.
            /// </summary>
            NUM_NODENAMES
        };

        //Internal Constants
        private const int buffer_capacity = 512;

        //Class Variables
        private Neuron _info;
        /// <summary>
        /// Holds the four comma-separated numbers of the info node's padding child as Rect(x, y,
        /// width, height), or all zeros when no padding is found.
        /// </summary>
        private Rect _padding;
        private FontPack _fontPack;
        /// <summary>
        /// The font set chosen by Initialise; it supplies the font text, the page textures and the
        /// scale, and stays null if no set matched.
        /// </summary>
        private FontSet _fontSet;
        /// <summary>
        /// The kernings branch found by InitialiseKerning; while it is null, glyphs are cached
        /// without kerning pairs.
        /// </summary>
        private Neuron _kernings;
        /// <summary>
        /// Per-line groups reused by FormatSpriteBlock so sprites can be moved one line at a time
        /// without allocating on each call.
        /// </summary>
        private BetterList<BetterList<GUIFontSpriteData>> _spritesInLine;

        private Neuron _rootFontNeuron;
        /// <summary>
        /// Created on demand by _pCashedData; setting it to null is enough to discard every cached
        /// glyph, page and property.
        /// </summary>
        private GUIFontCashedData _cashedData;
		private int _linkFacadePort;

        //Constructor
        public GUIFont(FontPack fontPack_)
        {
            // Only stores the pack; nothing is parsed until Initialise or LoadAndInitialise runs.
            _fontPack = fontPack_;
        }

        /// <summary>
        /// Names of the font nodes and attributes, indexed by XML_NODE; StaticInitialise registers
        /// each one with NeuronFactoryStore.
        /// </summary>
        internal static string[] _nodeName = new string[]{
            "font",
            "info",
            "common",
            "pages",
            "page",
            "chars",
            "char",
            "kernings",
            "kerning",
            "fontUplinkFacade",
            "face",
            "size",
            "bold",
            "italic",
            "charset",
            "unicode",
            "stretchH",
            "smooth",
            "outline",
            "lineHeight",
            "base",
            "scaleW",
            "scaleH",
            "packed",
            "alphaChnl",
            "redChnl",
            "greenChnl",
            "blueChnl",
            "count",
            "id",
            "x",
            "y",
            "width",
            "height",
            "xoffset",
            "yoffset",
            "xadvance",
            "chnl",
            "first",
            "second",
            "amount",
            "file",
            "distance"
        };

        //Public Methods
        public void Initialise()
        {
            // Both are reset so a repeated call starts clean: glyphs and textures cached from an
            // earlier font set are dropped and the cache is rebuilt on next access.
            _cashedData = null;
            _fontSet = null;

            // Every early return leaves _pRootFontNeuron as it was, so a failed re-initialise
            // keeps any earlier tree.
            if (_fontPack == null)
            {
                Debug.LogError("font pack is null!");
                return;
            }

            // Without a LocalisationFacade instance the language is taken as "EN_UK".
            string language = Facades<LocalisationFacade>.Instance == null? "EN_UK" : Facades<LocalisationFacade>.Instance.language;
            // The first set whose languages list contains the language wins; the inner break only
            // leaves the languages loop, so the check below ends the outer one.
            foreach (FontSet set in _fontPack.fontsets)
            {
                foreach (string lang in set.languages)
                {
                    if (lang == language)
                    {
                        _fontSet = set;
                        break;
                    }
                }
                if (_fontSet != null)
                {
                    break;
                }
            }

            // Only a set named exactly "default" is accepted as the fallback.
            if (_fontSet == null)
            {
                Debug.LogWarning(_fontPack.name + ": could not find font set for language '" + language + "'. Reverting to default.");

                foreach (FontSet set in _fontPack.fontsets)
                {
                    if (set.name == "default")
                    {
                        _fontSet = set;
                        break;
                    }
                }
            }

            if (_fontSet == null)
            {
                Debug.LogError(_fontPack.name + ": no font set named default either.");
                return;
            }

            Debug.Log("Using Font Set " + _fontSet.name);
            if (_fontSet.font == null)
            {
                Debug.Log("_fontSet.font == null");
                return;
            }
            else if (_fontSet.font.text == null)
            {
                Debug.Log("_fontSet.font.text == null");
                return;
            }

            // cheapMode is switched on only for this parse and then set to false, whatever value
            // it held before.
            Neuron.cheapMode = true;

            _pRootFontNeuron = Neuron.generate(_fontSet.font.text);

            Neuron.cheapMode = false;

            if (_pRootFontNeuron == null)
            {
                Debug.LogError("XJM - GUIFont::constructor() - the xml text was not generated into Neurons for font " + _fontPack.name);
                return;
            }

            // Only the first top-level "info" node is used, and padding comes from its "padding"
            // child.
            _info = null;
            Neuron padding = null;
            foreach (Neuron repeater in _pRootFontNeuron)
            {
                if (repeater.getType() == "info")
                {
                    _info = repeater;
                    padding = _info.tryGetChild("padding");
                    break;
                }
            }

            //default all padding to 0
            if (padding == null)
            {
                Debug.LogWarning("F  O  N  T  :   No padding info found for font");
                // MinMaxRect with all zeros gives a rect with no offset and no size, so padding
                // adds nothing.
                _padding = Rect.MinMaxRect(0, 0, 0, 0);
            }
            else
            {
                // A value such as "1,2,3,4" gives Rect(1, 2, 3, 4); fewer than four parts throws
                // an index exception, and float.Parse follows the current culture's number format.
                string[] _vals = padding.Value.String.Split(',');
                _padding = new Rect(float.Parse(_vals[0]), float.Parse(_vals[1]), float.Parse(_vals[2]), float.Parse(_vals[3]));
                Debug.Log("F  O  N  T  :   Found padding for font: " + _padding);
            }
        }

        /// <summary>
        /// Read-only; it stays all zeros until Initialise finds padding.
        /// </summary>
        public Rect padding
        {
            get
            {
                return _padding;
            }
        }

        private void InitialiseKerning()
        {
            // Must run after Initialise because it searches the root built there; only glyphs
            // cached after this call receive kerning pairs.
            _kernings = Extensions.FirstChildOfType(_pRootFontNeuron, NodeName(XML_NODE.KERNINGS));
        }

        private void InitialiseLineBuffer()
        {
            // Preallocates buffer_capacity lines of 64 sprites each, so FormatSpriteBlock can
            // index line slots directly.
            _spritesInLine = new BetterList<BetterList<GUIFontSpriteData>>(buffer_capacity);
            for (int i = 0; i < buffer_capacity; ++i)
            {
                _spritesInLine[i] = new BetterList<GUIFontSpriteData>(64);
            }
        }

        private void ClearLineBuffer()
        {
            // On the first call the freshly built buffer is already empty, so nothing is cleared.
            if (_spritesInLine == null)
            {
                InitialiseLineBuffer();
                return;
            }

            // Clears at least buffer_capacity slots, and every slot the list reports if it holds
            // more.
            int n = Mathf.Max(buffer_capacity, _spritesInLine.Count);

            for (int i = 0; i < n; ++i)
            {
                _spritesInLine[i].Clear();
            }
        }

        /// <summary>
        /// Expects sprites already processed by SeparateSpriteListIntoLines: in order, line numbers
        /// starting at 1, with x relative to the line start and y per line. Positions are moved in
        /// place and the three outputs report vertical distances used for anchoring.
        /// </summary>
        public void FormatSpriteBlock(
            BetterList<GUIFontSpriteData> sprites, 
            Rect availableSpace,
            GUIObjectTextData.Alignment alignment, 
            GUIObjectTextData.Anchor anchor, 
            float scale, 
            float lineHeightScale, 
            out float distToTop,
            out float distToBottom,
            out float distToCentreVertically)
        {
            distToTop = 0f;
            distToBottom = 0f;
            distToCentreVertically = 0f;

            // An empty list leaves all three outputs at zero and moves nothing.
            if (sprites.Count <= 0)
                return;

            int totalCharacters = sprites.Count;
            // The line count is read from the last sprite, so sprites must be ordered by ascending
            // line number.
            int numberOfLines = sprites[totalCharacters - 1]._lineNumber;
            int charactersPassed = 0;

            // Distance between baselines; for example line height 32, scale 0.5 and
            // lineHeightScale 1.5 give 24.
            float gapBetweenTheLinesBaseLine = _pFontLineHeight * scale * lineHeightScale;

            // The buffer is shared across calls, so groups from an earlier block must be removed
            // first.
            ClearLineBuffer();

            //group all the sprites into their lines
            for (int i = 1; i <= numberOfLines && i < buffer_capacity; i++)
            {
                // Line i goes into slot i - 1; lines numbered buffer_capacity or above are not
                // grouped and so are never moved.
                BetterList<GUIFontSpriteData> lineOfSprites = _spritesInLine[i - 1];
                // Takes consecutive sprites while their line number equals i; charactersPassed
                // carries over, so each sprite lands in exactly one group.
                for (; charactersPassed < totalCharacters && i == sprites[charactersPassed]._lineNumber; charactersPassed++)
                {
                    lineOfSprites.Add(sprites[charactersPassed]);
                }
            }

            // Top offset is the top of the available space plus the first glyph's y offset at this
            // scale.
            distToTop = availableSpace.y + sprites[0]._yOffset * scale;
            // Bottom offset is the last glyph's y plus its y offset, minus one line gap, measured
            // from the bottom edge (y - height) of the available space.
            distToBottom = sprites[totalCharacters - 1]._worldCoOrds.y
                + sprites[totalCharacters - 1]._yOffset * scale
                - gapBetweenTheLinesBaseLine
                - (availableSpace.y - availableSpace.height);

            // Simplifies to (distToTop - distToBottom) / 2; for example top 10 and bottom -30 give
            // 20.
            distToCentreVertically = (distToBottom + distToTop) * 0.5f - distToBottom;

            // TOP and any other anchor move lines by distToTop, BOTTOM by -distToBottom, CENTRE by
            // half their difference.
            float vert = distToTop;
            if (anchor == GUIObjectTextData.Anchor.BOTTOM)
            {
                vert = -distToBottom;
            }
            else if (anchor == GUIObjectTextData.Anchor.CENTRE)
            {
                vert = distToCentreVertically;
            }

            //loop through each line and position accordingly
            for (int i = 0; i < numberOfLines && i < buffer_capacity; i++)
            {
                // Slots can be empty when line numbers skip a value, so those are passed over.
                int lengthOfTheCurrentLine = _spritesInLine[i].Count;

                if (lengthOfTheCurrentLine <= 0)
                    continue;

                // Right edge of the line is the last sprite's x plus its quad width.
                float endOfLineInPixels = _spritesInLine[i][lengthOfTheCurrentLine - 1]._worldCoOrds.x + _spritesInLine[i][lengthOfTheCurrentLine - 1]._quadCoOrds.width;
                // Unused width to the right of the line; RIGHT alignment shifts the line by
                // exactly this.
                float overshoot = availableSpace.width - endOfLineInPixels;
                float horizBias = 0.0f;

                float horiz = availableSpace.x;
                // Centring moves the line by half the width minus half its length; width 200 and a
                // line ending at 120 give a shift of 40, so it spans 40 to 160.
                if (alignment == GUIObjectTextData.Alignment.CENTRE)
                {
                    float idealLineLength = endOfLineInPixels*0.5f;
                    float TrueCentre = availableSpace.width*0.5f;
                    horiz += TrueCentre - idealLineLength;
                }
                else if (alignment == GUIObjectTextData.Alignment.RIGHT)
                {
                    horiz += overshoot;
                }
                else
                {
                    // horizBias is always zero here, so left alignment only offsets by
                    // availableSpace.x.
                    horiz -= horizBias;
                }

                for (int j = 0; j < lengthOfTheCurrentLine; j++)
                {
                    // The buffer holds the same sprite objects as the caller's list, so these
                    // shifts change the caller's sprites directly.
                    _spritesInLine[i][j]._worldCoOrds.x += horiz;
                    _spritesInLine[i][j]._worldCoOrds.y += vert;
                }
            }
        }

        /// <summary>
        /// Height above the glyph's y offset; height 20 with y offset 4 gives 16, and an unknown
        /// character gives 0.
        /// </summary>
        public float GetCharacterFontHeight(short charId)
        {
            GUIFontChar gch = GetCharFromId(charId);
            if (gch == null)
            {
                return 0f;
            }
            return gch._height - gch._yOffset;
        }
        
        /// <summary>
        /// Kerning must be found after the tree is parsed and before glyphs are cached, so these
        /// calls must stay in this order.
        /// </summary>
        public void LoadAndInitialise()
        {
            Initialise();
            InitialiseKerning();
        }


        //Private Class Functions
        private GUIFontChar GetCharFromId(short charId)
        {
            // A missing dictionary or an unseen id both lead to a search of the parsed tree; later
            // calls are answered from the cache.
            if (_pCashedData._charDictionary == null || !_pCashedData._charDictionary.ContainsKey(charId))
            {
                if (_pCashedData._charDictionary == null)
                {
                    Debug.LogError("Font data cache not created -- shouldn't happen");
                }

                // Linear search of the chars branch for the first char node whose id matches; a
                // missing id attribute reads as 0.
                Neuron chars = Extensions.FirstChildOfType(_pRootFontNeuron, NodeName(XML_NODE.CHARS));
                if (chars != null)
                {
                    if (chars.numChildren > 0)
                    {
                        Neuron cChar = null;
                        string charNodeName = NodeName(XML_NODE.CHAR);

                        foreach (Neuron repeater in chars)
                        {
                            if (repeater.getType() == charNodeName)
                            {
                                short repeaterId = (short)LookUpValueFromNode(XML_NODE.ID, typeof(short), repeater);
                                if (repeaterId == charId)
                                {
                                    cChar = repeater;
                                    break;
                                }
                            }
                        }

                        if (cChar != null)
                        {
                            // Every glyph field is read from the node's attributes, and any
                            // missing one becomes 0.
                            GUIFontChar returnChar = new GUIFontChar();
                            returnChar._page = (byte)LookUpValueFromNode(XML_NODE.PAGE, typeof(byte), cChar);
                            returnChar._chnl = (byte)LookUpValueFromNode(XML_NODE.CHNL, typeof(byte), cChar);
                            returnChar._charId = charId;
                            returnChar._xOffset = (short)LookUpValueFromNode(XML_NODE.XOFFSET, typeof(short), cChar);
                            returnChar._yOffset = (short)LookUpValueFromNode(XML_NODE.YOFFSET, typeof(short), cChar);
                            returnChar._xCoOrd = (ushort)LookUpValueFromNode(XML_NODE.X, typeof(ushort), cChar);
                            returnChar._yCoOrd = (ushort)LookUpValueFromNode(XML_NODE.Y, typeof(ushort), cChar);
                            returnChar._width = (ushort)LookUpValueFromNode(XML_NODE.WIDTH, typeof(ushort), cChar);
                            returnChar._height = (ushort)LookUpValueFromNode(XML_NODE.HEIGHT, typeof(ushort), cChar);
                            returnChar._xAdvance = (ushort)LookUpValueFromNode(XML_NODE.XADVANCE, typeof(ushort), cChar);

                            // Copies the pairs whose first id is this glyph; the scan stops at the
                            // first larger id, so the kernings must be sorted by ascending first
                            // id.
                            if (_kernings != null)
                            {
                                string kerningNodeName = NodeName(XML_NODE.KERNING);

                                foreach (Neuron repeater in _kernings)
                                {
                                    if (repeater.getType() != kerningNodeName)
                                    {
                                        continue;
                                    }

                                    short left = (short)LookUpValueFromNode(XML_NODE.FIRST, typeof(short), repeater);
                                    if (left > charId)
                                    {
                                        // kernings are sorted so we dont need to continue searching this one
                                        break;
                                    }
                                    else if (left == charId)
                                    {
                                        short right = (short)LookUpValueFromNode(XML_NODE.SECOND, typeof(short), repeater);
                                        sbyte amount = (sbyte)LookUpValueFromNode(XML_NODE.AMOUNT, typeof(sbyte), repeater);
                                        // Pairs with a zero second id or zero amount are dropped;
                                        // a later pair with the same second id replaces an earlier
                                        // one.
                                        if (right != 0 && amount != 0)
                                        {
                                            returnChar._kerningDictionary[right] = amount;
                                        }
                                    }
                                }
                            }

                            // The finished glyph is cached so the tree is searched only once per
                            // id.
                            _pCashedData._charDictionary[charId] = returnChar;
                            return returnChar;
                        }
                        else
                        {
                            Debug.LogWarning("XJM - GUIFont::GetCharFromId - char requested can not be found. char: " + charId.ToString() + " Font: " + _pFontName);
                            // Storing null caches the miss too, so a missing character is logged
                            // and searched for only once and then returns null.
                            _pCashedData._charDictionary[charId] = null;
                        }
                    }
                    else
                    {
                        // A chars branch with no children also caches null for every id asked for.
                        Debug.LogWarning("XJM - GUIFont::GetCharFromId - we have no chars in this font: " + _pFontName);
                        _pCashedData._charDictionary[charId] = null;
                    }
                }
                else
                {
                    Debug.LogError("XJM - GUIFont::GetCharFromId - cant find the chars branch of the font neuron tree");
                    _pCashedData._charDictionary[charId] = null;
                }
            }

            // May return null; callers such as CreateSpriteList skip those characters.
            return _pCashedData._charDictionary[charId];
        }

        /// <summary>
        /// Same caching pattern as GetCharFromId, but for the texture of a page id; a failed lookup
        /// caches null.
        /// </summary>
        public Texture GetPageFromId(byte pageId)
        {
            if (_pCashedData._pageDictionary == null || !_pCashedData._pageDictionary.ContainsKey(pageId))
            {
                //Cached texture not found, make texture from page data

                Neuron pages = Extensions.FirstChildOfType(_pRootFontNeuron, NodeName(XML_NODE.PAGES));

                if (pages != null && pages.numChildren > 0)
                {
                    string pageNodeName = NodeName(XML_NODE.PAGE);
                    Neuron page = null;
                    foreach (Neuron repeater in pages)
                    {
                        if (repeater.getType() == pageNodeName)
                        {
                            // The page id attribute is read as a short and compared with the byte
                            // argument, so ids above 255 never match.
                            short repeaterId = (short)LookUpValueFromNode(XML_NODE.ID, typeof(short), repeater);

                            if (repeaterId == pageId)
                            {
                                page = repeater;
                                break;
                            }
                        }
                    }

                    if (page != null)
                    {
                        // The texture name is the file name up to its first dot, so "name_0.png"
                        // becomes "name_0"; a name without a dot makes IndexOf return -1, which
                        // Remove rejects with an exception.
                        string fileName = (string)LookUpValueFromNode(XML_NODE.FILE, typeof(string), page);
                        int i = fileName.IndexOf(".");

						string fontName = fileName.Remove(i);
                        // The font set's textures are checked first; a texture loaded from
                        // Resources is added to the set so later lookups find it there.
                        Texture2D fontTexture = _fontSet.FindTexture(fontName);

                        if (fontTexture == null)
                        {
							Debug.Log("GUIFont::GetPageFromId - font '" + fontName + "' not loaded, attempting resource load");
							fontTexture = Resources.Load(fontName, typeof(Texture2D)) as Texture2D;
							if (fontTexture != null)
							{
								_fontSet.AddTexture(fontTexture);
							}
                        }

                        if (fontTexture == null)
                        {
                            Debug.LogError("XJM - GUIFont::GetPageFromId - a font texture was not created successfully, is the image " + fileName.Remove(i) + " in a resources folder? ");
                        }

                        // Cached even when null, so a missing texture is reported once rather than
                        // on every call.
                        _pCashedData._pageDictionary[pageId] = fontTexture;

                    }
                    else
                    {
                        Debug.LogWarning("XJM - GUIFont::GetPageFromId - page requested can not be found. page: " + pageId.ToString() + " Font: " + _pFontName);
                        _pCashedData._pageDictionary[pageId] = null;
                    }

                }
                else
                {
                    Debug.LogError("XJM - GUIFont::GetPageFromId - cant find the pages branch of the font neuron tree");
                    _pCashedData._pageDictionary[pageId] = null;
                }
            }

            return _pCashedData._pageDictionary[pageId];
        }

        /// <summary>
        /// Finds the named node under parentNode, or under the root when none is given, and returns
        /// its value boxed as the requested type. Any failure returns "ERROR", false or 0 of that
        /// type. Callers must unbox to exactly returnType, since unboxing to a different type
        /// throws.
        /// </summary>
        private object LookUpValueFromNode(XML_NODE nodeName, Type returnType, Neuron parentNode = null)
        {
            bool hasError = false;

            if (parentNode == null)
            {
                parentNode = _pRootFontNeuron;
            }

            if (parentNode == null)
            {
                Debug.LogWarning("XJM - GUIFont::LookUpValueStringFromNode() - we dont seem to have a root node, no data will be found");
                hasError = true;
            }

            Neuron targetNode = null;

            if (!hasError)
            {
                targetNode = parentNode.tryFind(NodeName(nodeName));

                if (targetNode == null)
                {
                    // Only optional nodes fail quietly; all others log a warning, yet still return
                    // the default value.
                    if (!IsOptionalNode(nodeName))
                    {
                        Debug.LogWarning("XJM - GUIFont::LookUpValueStringFromNode() - cant find the node requested: " + nodeName);
                    }
                    hasError = true;
                }

                if (!hasError && targetNode.getValue() == null)
                {
                    if (!IsOptionalNode(nodeName))
                    {
                        Debug.LogWarning("XJM - GUIFont::LookUpValueStringFromNode() - node requested has no value set: " + nodeName);
                    }
                    hasError = true;
                }
            }

            if (returnType == typeof(string))
            {
                return hasError? "ERROR" : targetNode.getValue().getText();
            }

            if (returnType == typeof(bool))
            {
                return hasError? false : targetNode.getValue().getBoolean();
            }

            if (returnType == typeof(double))
            {
                return hasError? 0.0 : targetNode.getValue().getNumber();
            }
            
			if (returnType == typeof(float))
            {
                return hasError? 0f : (float)targetNode.getValue().getNumber();
            }

            if (returnType == typeof(int))
            {
                return hasError? 0 : (int)targetNode.getValue().getNumber();
            }

            if (returnType == typeof(byte))
            {
                return hasError? (byte)0 : (byte)targetNode.getValue().getNumber();
            }

            if (returnType == typeof(sbyte))
            {
                return hasError? (sbyte)0 : (sbyte)targetNode.getValue().getNumber();
            }

            if (returnType == typeof(ushort))
            {
                return hasError? (ushort)0 : (ushort)targetNode.getValue().getNumber();
            }

            if (returnType == typeof(short))
            {
                //  returns 0 on any error
                return hasError? (short)0 : (short)targetNode.getValue().getNumber();
            }

            // For any other type the result is a boxed int 0, which callers can only unbox as int.
            Debug.LogWarning("XJM - GUIFont::LookUpValueStringFromNode() - return type unhandled, we will need to add another clause to return statement: " + returnType);
            return 0;
        }

        //Properties      
        public Neuron _pRootFontNeuron
        {
            // Readable by anyone, but assigned only by Initialise.
            get
            {
                return _rootFontNeuron;
            }
            private set
            {
                _rootFontNeuron = value;
            }
        }

        private GUIFontCashedData _pCashedData
        {
            get
            {
                // Lazy creation lets Initialise and ClearCache drop cached data without rebuilding
                // it at once.
                if (_cashedData == null)
                {
                    _cashedData = new GUIFontCashedData();
                }

                return _cashedData;
            }
        }

        public bool _pFontBold
        {
            get
            {
                // Font-wide properties are read from the root on first access and stored boxed; a
                // failed lookup caches its default, so it is not retried until the cache is
                // cleared.
                if (_pCashedData._fontBold == null)
                {
                    _pCashedData._fontBold = LookUpValueFromNode(XML_NODE.BOLD, typeof(bool));
                }

                return (bool)_pCashedData._fontBold;
            }
        }

        public bool _pFontItalic
        {
            get
            {
                if (_pCashedData._fontItalic == null)
                {
                    _pCashedData._fontItalic = LookUpValueFromNode(XML_NODE.ITALIC, typeof(bool));
                }

                return (bool)_pCashedData._fontItalic;
            }
        }

        public bool _pFontUnicode
        {
            get
            {
                if (_pCashedData._fontUnicode == null)
                {
                    _pCashedData._fontUnicode = LookUpValueFromNode(XML_NODE.UNICODE, typeof(bool));
                }

                return (bool)_pCashedData._fontUnicode;
            }
        }

        public bool _pFontSmooth
        {
            get
            {
                if (_pCashedData._fontSmooth == null)
                {
                    _pCashedData._fontSmooth = LookUpValueFromNode(XML_NODE.SMOOTH, typeof(bool));
                }

                return (bool)_pCashedData._fontSmooth;
            }
        }

        public bool _pFontOutline
        {
            get
            {
                if (_pCashedData._fontOutline == null)
                {
                    _pCashedData._fontOutline = LookUpValueFromNode(XML_NODE.OUTLINE, typeof(bool));
                }

                return (bool)_pCashedData._fontOutline;
            }
        }

        public bool _pFontPacked
        {
            get
            {
                if (_pCashedData._fontPacked == null)
                {
                    _pCashedData._fontPacked = LookUpValueFromNode(XML_NODE.PACKED, typeof(bool));
                }

                return (bool)_pCashedData._fontPacked;
            }
        }

        public int _pFontSize
        {
            get
            {
                // Integer properties follow the same pattern, with 0 cached when the node is
                // missing or has no value.
                if (_pCashedData._fontSize == null)
                {   
                    _pCashedData._fontSize = LookUpValueFromNode(XML_NODE.SIZE, typeof(int));
                }

                return (int)_pCashedData._fontSize;
            }
        }

        public int _pFontStretchH
        {
            get
            {
                if (_pCashedData._fontStretchH == null)
                {
                    _pCashedData._fontStretchH = LookUpValueFromNode(XML_NODE.STRETCH_H, typeof(int));
                }

                return (int)_pCashedData._fontStretchH;
            }
        }

        public int _pFontLineHeight
        {
            get
            {
                if (_pCashedData._fontLineHeight == null)
                {
                    _pCashedData._fontLineHeight = LookUpValueFromNode(XML_NODE.LINE_HEIGHT, typeof(int));
                }

                return (int)_pCashedData._fontLineHeight;
            }
        }

        public int _pFontBase
        {
            get
            {
                if (_pCashedData._fontBase == null)
                {
                    _pCashedData._fontBase = LookUpValueFromNode(XML_NODE.BASE, typeof(int));
                }

                return (int)_pCashedData._fontBase;
            }
        }

        public int _pFontScaleW
        {
            get
            {
                if (_pCashedData._fontScaleW == null)
                {
                    _pCashedData._fontScaleW = LookUpValueFromNode(XML_NODE.SCALE_W, typeof(int));
                }

                return (int)_pCashedData._fontScaleW;
            }
        }

        public int _pFontScaleH
        {
            get
            {
                if (_pCashedData._fontScaleH == null)
                {
                    _pCashedData._fontScaleH = LookUpValueFromNode(XML_NODE.SCALE_H, typeof(int));
                }

                return (int)_pCashedData._fontScaleH;
            }
        }

        public int _pFontPages
        {
            get
            {
                if (_pCashedData._fontPages == null)
                {
                    _pCashedData._fontPages = LookUpValueFromNode(XML_NODE.PAGES, typeof(int));
                }

                return (int)_pCashedData._fontPages;
            }
        }

        public int _pFontAlphaChnl
        {
            get
            {
                if (_pCashedData._fontAlphaChnl == null)
                {
                    _pCashedData._fontAlphaChnl = LookUpValueFromNode(XML_NODE.ALPHA_CHNL, typeof(int));
                }

                return (int)_pCashedData._fontAlphaChnl;
            }
        }

        public int _pFontRedChnl
        {
            get
            {
                if (_pCashedData._fontRedChnl == null)
                {
                    _pCashedData._fontRedChnl = LookUpValueFromNode(XML_NODE.RED_CHNL, typeof(int));
                }

                return (int)_pCashedData._fontRedChnl;
            }
        }

        public int _pFontGreenChnl
        {
            get
            {
                if (_pCashedData._fontGreenChnl == null)
                {
                    _pCashedData._fontGreenChnl = LookUpValueFromNode(XML_NODE.GREEN_CHNL, typeof(int));
                }

                return (int)_pCashedData._fontGreenChnl;
            }
        }

        public int _pFontBlueChnl
        {
            get
            {
                if (_pCashedData._fontBlueChnl == null)
                {
                    _pCashedData._fontBlueChnl = LookUpValueFromNode(XML_NODE.BLUE_CHNL, typeof(int));
                }

                return (int)_pCashedData._fontBlueChnl;
            }
        }

        public int _pFontCharCount
        {
            get
            {
                if (_pCashedData._fontCharCount == null)
                {
                    _pCashedData._fontCharCount = LookUpValueFromNode(XML_NODE.COUNT, typeof(int));
                }

                return (int)_pCashedData._fontCharCount;
            }
        }

        public string _pFontName
        {
            get
            {
                // This is the font pack's name, not the face stored in the font data, which is
                // _pFontFace.
                if (_fontPack == null)
                    return null;

                return _fontPack.name;
            }
        }

        public string _pFontFace
        {
            get
            {
                // The face is cached in the _fontName field; on a failed lookup the string "ERROR"
                // is cached and returned.
                if (_pCashedData._fontName == null)
                {
                    _pCashedData._fontName = (string)LookUpValueFromNode(XML_NODE.FACE, typeof(string));
                }

                return _pCashedData._fontName;
            }
        }

        public string _pFontCharset
        {
            get
            {
                if (_pCashedData._fontCharset == null)
                {
                    _pCashedData._fontCharset = (string)LookUpValueFromNode(XML_NODE.CHARSET, typeof(string));
                }

                return _pCashedData._fontCharset;
            }
        }

        public bool _pFontDistance
        {
            get
            {
                if (_pCashedData._fontDistance == null)
                {
                    // DISTANCE is the only optional node, so a font without it reads false with no
                    // warning.
                    _pCashedData._fontDistance = LookUpValueFromNode(XML_NODE.DISTANCE, typeof(bool));
                }

                return (bool)_pCashedData._fontDistance;
            }
        }

        public float _pFontSetScale
        {
            get
            {
                // Without a selected font set the scale is 1.
                return _fontSet == null ? 1f : _fontSet.scale;
            }
        }

        //Statics
        static internal string NodeName(XML_NODE nodeName)
        {
            int nodeIndex = (int)nodeName;

            // Also checks that the array length matches the enum, so an edit to only one of them
            // fails every lookup.
            if (nodeIndex >= 0 && nodeIndex < (int)XML_NODE.NUM_NODENAMES && _nodeName.Length == (int)XML_NODE.NUM_NODENAMES)
            {
                return _nodeName[nodeIndex];
            }

            Debug.LogError("XJM - GUIFont::NodeName - the index passed for a name was invalid, or we have a data mismatch, returning error string. Node: " + nodeName);
            // The returned "ERROR" string can never match a real node type, so lookups using it
            // find nothing.
            return "ERROR";
        }

        static internal bool IsOptionalNode(XML_NODE nodeName)
        {
            // Optional nodes are the ones whose absence LookUpValueFromNode does not log.
            return (nodeName == XML_NODE.DISTANCE);
        }

        //Class Functions
        static public void StaticInitialise()
        {
            // Registers every node name with NeuronFactoryStore as a plain Neuron type.
            for (int i = 0; i < (int)XML_NODE.NUM_NODENAMES; i++)
            {
                NeuronFactoryStore.add<Neuron>(NodeName((XML_NODE)i));
            }
        }

        public void ClearCache()
        {
            // Removes cached glyphs, pages and properties, but keeps the parsed tree and the
            // selected font set.
            _pCashedData.ClearCashedData();
        }


        public void CreateSpriteList(string text, float scale, ref BetterList<GUIFontSpriteData> sprites)
		{
			// lineNumber stays 0 here; SeparateSpriteListIntoLines later assigns real line numbers
			// and y positions.
			int lineNumber = 0;
			float x = 0f;
			// The previous glyph drawn, whose kerning table adjusts the next glyph's x; it is not
			// reset by line breaks.
			GUIFontChar lastChar = null;
			char previousCharacter = '\0';
			
			foreach (char character in text)
			{				
				// Tabs add no sprite and no advance.
				if (character == '\t')
				{
					// tabs are a NOP (really bad pixel justification will occur)
                    previousCharacter = character;
					continue;
				}
				
				// A break is added to the last sprite unless this \r follows a \n, so "\n\r"
				// counts once; with no sprite yet the break is lost.
				if (character == '\r')
				{
					// multiple returns need to accumulate line breaks
					if (previousCharacter != '\n')
					{
						if (sprites.Count > 0)
						{
							sprites[sprites.Count-1]._break += 1;
						}
					}
					
                    previousCharacter = character;
					continue;
				}
				
				// A \n after \r adds nothing, so "\r\n" counts once while "\r\n\r\n" counts twice.
				if (character == '\n')
				{
					// multiple returns need to accumulate line breaks; the \n of a \r\n adds none
					if (sprites.Count > 0 && previousCharacter != '\r')
					{
						sprites[sprites.Count-1]._break += 1;
					}
					
                    // Clearing the previous character after \r\n lets a following \r start a new
                    // break.
                    previousCharacter = previousCharacter == '\r' ? '\0' : character;
					continue;
				}

                previousCharacter = character;
				
                // The char is cast to a short id, so characters above 32767 become negative ids.
                GUIFontChar gch = GetCharFromId((short)character);
				
				if (gch == null)
				{
					Debug.LogWarning("XJM - GUIFont::CreateSpriteList - the char supplied from the text sting cant be found in our font data. Char: " + character);
					continue;
				}
				
                Rect asset = new Rect(
                    gch._xCoOrd,
                    gch._yCoOrd,
                    gch._width,
                    gch._height
                );
				
				// Both densities divide by page size, so they turn glyph pixel coordinates into
				// fractions of the page.
				float texelDensityLocal = 1f / _pFontScaleH;
				float texelDensityLocalX = 1f / _pFontScaleW;
				
				// For a 256-pixel-wide page, a glyph at x 64 gets 0.25.
				asset.x = asset.x * texelDensityLocalX;
                asset.y = asset.y * texelDensityLocal;
				
				// Flips the vertical coordinate to count from the bottom of the page; a top edge
				// at 32 of 256 pixels gives 0.875.
				asset.y = 1f - asset.y;
				
				asset.width = asset.width * texelDensityLocalX;
				asset.height = asset.height * texelDensityLocal;

                // The kerning amount is in font pixels and scaled like the advance; it shifts the
                // pen before this glyph is placed.
                if (lastChar != null && lastChar._kerningDictionary.ContainsKey(gch._charId))
                {
                    x += lastChar._kerningDictionary[gch._charId]*scale;
                }

                // Quad offsets are the glyph's offsets at this scale, with y negated so positive y
                // offsets move the quad down.
                Rect quadCoords = new Rect(
                    gch._xOffset * scale,
                    -gch._yOffset * scale,
                    gch._width * scale,
                    gch._height * scale
                );

				GUIFontSpriteData sprite = new GUIFontSpriteData(
                    gch._charId,
					gch._width,
                    quadCoords,
                    asset,
                    new Vector2(x, 0f),
					gch._chnl,
					lineNumber,
					1,
					gch._page,
                    (byte)gch._yOffset
				);
				
				sprites.Add(sprite);
				
				// Moves the pen by the scaled advance; an advance of 20 at scale 0.5 moves it by
				// 10.
				x += gch._xAdvance*scale;

                lastChar = gch;
			}
		}

        /// <summary>
        /// Rewrites each sprite's line number (starting at 1), x relative to its line start and y
        /// (moving down one gap per line), and returns the number of lines. With wordwrap set and a
        /// positive width, a line that would overflow is wrapped back to after its last space.
        /// </summary>
        public int SeparateSpriteListIntoLines(
            ref BetterList<GUIFontSpriteData> sprites, 
            float availableWidth,
            float scale,
            float lineHeightScale,
            bool wordwrap)
        {
            // A null or empty list gives 0 lines and is left unchanged.
            if (sprites == null || sprites.Count == 0)
                return 0;

            int charactersPassed = 0;
            int numberOfLines = 1;
            int lastWhiteSpacePosition = -1;
            float x = 0;
            float y = 0;
            // Holds the previous sprite's x from CreateSpriteList, captured before that sprite was
            // overwritten.
            float xit = x;
            // Same baseline gap as FormatSpriteBlock, so both methods must get the same scale and
            // lineHeightScale.
            float gapBetweenTheLinesBaseLine = _pFontLineHeight * scale * lineHeightScale;

            //find all the x and y co-ords for each char
            int numSprites = sprites.Count;
            int finalIndex = numSprites - 1;
            GUIFontSpriteData lastSprite = null;

            foreach (GUIFontSpriteData sprite in sprites)
            {
                // work out X position, and store it in case we're wrapping with the new line
                float incremental = sprite._worldCoOrds.x - xit;
                // incremental is the original distance from the previous sprite, so x grows by the
                // same spacing while restarting at each new line.
                x += incremental;
                xit = sprite._worldCoOrds.x;

                //multiple returns are stored as 1 and increment the line count
                if (lastSprite != null && lastSprite._break > 0)
                {
                    // A break recorded on the previous sprite starts this one at x 0 and moves y
                    // down by one gap per break, so a break count of 2 with gap 24 lowers it by 48
                    // but adds just one line number.
                    x = 0;
                    numberOfLines++;
                    lastWhiteSpacePosition = -1;
                    y -= gapBetweenTheLinesBaseLine * lastSprite._break;
                }
                else if (availableWidth > 0.0f && wordwrap && x + sprite._charWidth*scale > availableWidth)
                {
                    // go back to working on this sprite - will be the first on a new line
                    if (charactersPassed != finalIndex)
                    {
						// The wrap happens when this sprite's right edge would pass
						// availableWidth; the final sprite never wraps.
						y -= gapBetweenTheLinesBaseLine;
                        numberOfLines++;
                        x = 0;
						
						// try to fall back to start activate last whitespace line boundary, unless there isn't one...
						if (lastWhiteSpacePosition == charactersPassed-1 ||
                            lastWhiteSpacePosition <= 0)
						{
							// immediate whitespace or end of this new line is going to be whitespace

                            x = 0f;
						}
						else
						{							
                            // Moves the word after the last space to the new line: its sprites get
                            // the new line number, drop one gap and shift left by the word's first
                            // x. With word sprites at 80, 90, 100 and an incremental of 10, they
                            // move to 0, 10, 20 and this sprite to 30.
                            GUIFontSpriteData whitespace = sprites[lastWhiteSpacePosition + 1];
							float bkd = whitespace._worldCoOrds.x;
							float yit = -gapBetweenTheLinesBaseLine;

                            for (int i = lastWhiteSpacePosition + 1; i < charactersPassed; i++)
							{
                                sprites[i]._lineNumber = numberOfLines;
                                sprites[i]._worldCoOrds.y += yit;
                                sprites[i]._worldCoOrds.x -= bkd;
                                x = sprites[i]._worldCoOrds.x;
							}
							x += incremental;
						}				
                        // Reset so the same space cannot start a second wrap.
                        lastWhiteSpacePosition = -1;
                    }				
                }
				
                // Overwrites the positions from CreateSpriteList, so later sprites rely on xit for
                // the original spacing.
                sprite._lineNumber = numberOfLines;
                sprite._worldCoOrds.x = x;
                sprite._worldCoOrds.y = y;
                				
                // Id 32 is the space character, and only it marks a place to wrap.
                if (sprite._charId == 32)
				{
					lastWhiteSpacePosition = charactersPassed;
				}

                charactersPassed++;

                lastSprite = sprite;
            }

            // Counts wraps and break groups plus one.
            return numberOfLines;
        }

    }
}
