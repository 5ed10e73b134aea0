using System.Collections.Generic;
using UnityEngine;

namespace SRF
{
    /// <summary>
    /// One character of a bitmap font, as its char node gives it.
    /// </summary>
    public class GUIFontChar
    {
        public byte _page;
        public byte _chnl;
        public short _charId;
        public short _xOffset;
        public short _yOffset;
        public ushort _xCoOrd;
        public ushort _yCoOrd;
        public ushort _width;
        public ushort _height;
        public ushort _xAdvance;
        /// <summary>
        /// Kerning amount by the id of the character that follows.
        /// </summary>
        public Dictionary<short, sbyte> _kerningDictionary = new Dictionary<short, sbyte>();
    }

    /// <summary>
    /// One laid-out character. A class, so that the layout can change it through the list.
    /// </summary>
    public class GUIFontSpriteData
    {
        public short _charId;
        public ushort _charWidth;
        public Rect _quadCoOrds;
        public Rect _uvCoOrds;
        public Vector2 _worldCoOrds;
        public byte _chnl;
        public int _lineNumber;
        public float _alpha;
        public byte _page;
        public byte _yOffset;
        /// <summary>
        /// Line breaks that follow this character.
        /// </summary>
        public int _break;

        public GUIFontSpriteData(short charId, ushort charWidth, Rect quadCoOrds, Rect uvCoOrds, Vector2 worldCoOrds,
            byte chnl, int lineNumber, float alpha, byte page, byte yOffset)
        {
            _charId = charId;
            _charWidth = charWidth;
            _quadCoOrds = quadCoOrds;
            _uvCoOrds = uvCoOrds;
            _worldCoOrds = worldCoOrds;
            _chnl = chnl;
            _lineNumber = lineNumber;
            _alpha = alpha;
            _page = page;
            _yOffset = yOffset;
        }
    }

    /// <summary>
    /// Values read from the font file, kept so that each is read once.
    /// </summary>
    public class GUIFontCashedData
    {
        public Dictionary<short, GUIFontChar> _charDictionary;
        public Dictionary<byte, Texture> _pageDictionary;

        public object _fontBold, _fontItalic, _fontUnicode, _fontSmooth, _fontOutline, _fontPacked, _fontDistance;
        public object _fontSize, _fontStretchH, _fontLineHeight, _fontBase, _fontScaleW, _fontScaleH, _fontPages;
        public object _fontAlphaChnl, _fontRedChnl, _fontGreenChnl, _fontBlueChnl, _fontCharCount;
        public string _fontName, _fontCharset;

        public GUIFontCashedData()
        {
            ClearCashedData();
        }

        public void ClearCashedData()
        {
            _charDictionary = new Dictionary<short, GUIFontChar>();
            _pageDictionary = new Dictionary<byte, Texture>();
            _fontBold = _fontItalic = _fontUnicode = _fontSmooth = _fontOutline = _fontPacked = _fontDistance = null;
            _fontSize = _fontStretchH = _fontLineHeight = _fontBase = _fontScaleW = _fontScaleH = _fontPages = null;
            _fontAlphaChnl = _fontRedChnl = _fontGreenChnl = _fontBlueChnl = _fontCharCount = null;
            _fontName = _fontCharset = null;
        }
    }
}
