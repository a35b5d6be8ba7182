/*
 * Holds shell image-list size selectors and bit flags whose values match the Windows shell and
 * image-list API constants.
 */
using System;

namespace Ixnerix.Breezer.Converters
{
    public enum SysImageListSize
    {
        largeIcons = 0x0,
        smallIcons = 0x1,
        extraLargeIcons = 0x2,
        jumbo = 0x4,
    }

    /// <summary>
    /// Flag values combine with bitwise OR, e.g. ShellIconStateSelected | ShellIconStateOpen is
    /// 0x10002; the Normal member is zero and adds no bits.
    /// </summary>
    [Flags()]
    public enum ShellIconStateConstants
    {
        ShellIconStateNormal = 0x0,
        ShellIconStateLinkOverlay = 0x8000,
        ShellIconStateSelected = 0x10000,
        ShellIconStateOpen = 0x2,
        ShellIconAddOverlays = 0x20,
    }

    [Flags]
    public enum ImageListDrawItemConstants
    {
        ILD_NORMAL = 0x0,
        ILD_TRANSPARENT = 0x1,
        ILD_BLEND25 = 0x2,
        ILD_SELECTED = 0x4,
        ILD_MASK = 0x10,
        ILD_IMAGE = 0x20,
        ILD_ROP = 0x40,
        ILD_PRESERVEALPHA = 0x1000,
        ILD_SCALE = 0x2000,
        ILD_DPISCALE = 0x4000,
    }

    [Flags()]
    public enum ImageListDrawStateConstants
    {
        ILS_NORMAL = 0x0,
        ILS_GLOW = 0x1,
        ILS_SHADOW = 0x2,
        ILS_SATURATE = 0x4,
        ILS_ALPHA = 0x8,
    } 
}
