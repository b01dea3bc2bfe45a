/*
 * Declares plain data types that TextMeshPro text handling shares. The enums cover caret side,
 * overflow, masking, texture mapping and tag value kinds. The structs record page bounds, sprite
 * positions and parsed tag attributes by start index, length and hash. The ITextElement contract
 * is for objects that have a shared material and rebuild on canvas updates.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace TMPro
{
    public enum CaretPosition { None, Left, Right }

    [System.Serializable] public struct TMP_FontWeights
    {
        public TMP_FontAsset regularTypeface;
        public TMP_FontAsset italicTypeface;
    }

    public struct TMP_PageInfo
    {
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public float ascender;
        public float baseLine;
        public float descender;
    }

    public struct TMP_SpriteInfo
    {
        public int spriteIndex;
        public int characterIndex;
        public int vertexIndex;
    }

    public enum TMP_TextElementType { Character, Sprite };

    /// <summary>
    /// Each value is a distinct bit, so kinds can be combined: NumericalValue | ColorValue gives 5,
    /// and None (0) means no bit is set.
    /// </summary>
    public enum TagType
    {
        None =              0,
        NumericalValue =    1 << 0,
        StringValue =       1 << 1,
        ColorValue =        1 << 2
    }
    
    public enum TagUnits
    {
        Pixels,
        FontUnits,
        Percentage
    }
    
    public enum TextOverflowModes { Overflow, Ellipsis, Masking, Truncate, ScrollRect, Page };
    /// <summary>
    /// Render is 0xFF, with every bit of the low byte set, so it is a nonzero value, unlike
    /// DontRender at zero.
    /// </summary>
    public enum TextRenderFlags { DontRender = 0x0, Render = 0xFF }
    public enum MaskingTypes { MaskOff, MaskHard, MaskSoft };
    public enum MaskingOffsetMode { Percentage, Pixel };

    public enum TextureMappingOptions { Character, Line, Paragraph, MatchAspect };

    public enum Compute_DistanceTransform_EventTypes { Processing, Completed };

    public interface ITextElement
    {
        Material sharedMaterial { get; }
        void Rebuild(CanvasUpdate update);

        int GetInstanceID();
    }

    /// <summary>
    /// Holds TagAttribute parameters.
    /// </summary>
    public struct TagAttribute
    {
        public int startIndex;
        public int length;
        public int hashCode;
    }

    /// <summary>
    /// Holds XML_Tag parameters.
    /// </summary>
    public struct XML_TagAttribute
    {
        public int nameHashCode;
        public TagType valueType;
        public int valueStartIndex;
        public int valueDecimalIndex;
        public int valueLength;
        public int valueHashCode;
    }
}
