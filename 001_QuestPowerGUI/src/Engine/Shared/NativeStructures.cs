using System;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// Integer x/y pair with the same field layout as the native POINT structure.
    /// </summary>
    public struct POINT
    {
        public int x;
        public int y;

        public POINT(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

#pragma warning disable 3001 // Overloaded int.

    /// <summary>This CLR structure is an image of the unmanaged RECT 
    /// structure defined in winuser.h. A RECT defines a source or 
    /// destination rectangle (left, top, right, bottom).</summary>
    [CLSCompliant(false)]
    public struct RECT
    {
        public uint left;
        public uint top;
        public uint right;
        public uint bottom;
        
        /// <summary>The upper left corner.</summary>
        public POINT Location
        {
            get
            {
                return new POINT((int)this.left, (int)this.top);
            }
            set
            {
                // Moves the rectangle without resizing it: right and bottom shift by the same
                // offset as left and top. With left 10, right 50 and a new x of 30, right becomes
                // 70 through unchecked uint wraparound, so the width stays 40.
                this.right -= (this.left - (uint)value.x);
                this.bottom -= (this.top - (uint)value.y);
                this.left = (uint)value.x;
                this.top = (uint)value.y;
            }
        }
        /// <summary>The width (x axis) in pixels.</summary>
        public uint Width
        {
            get
            {
                // For example, left 10 and right 50 give 40.
                return (uint)(this.right - this.left);
            }
            set
            {
                // Only the right edge moves; left stays fixed.
                this.right = this.left + value;
            }
        }
        /// <summary>The height (y axis) in pixels.</summary>
        public uint Height
        {
            get
            {
                return (uint)(this.bottom - this.top);
            }
            set
            {
                this.bottom = this.top + value;
            }
        }
        public override string ToString()
        {
            // For example, "10:20:50:80" for left, top, right and bottom.
            return this.left + ":" + this.top + ":" +
                this.right + ":" + this.bottom;
        }
    }

    /// <summary>This CLR structure is an image of the unmanaged 
    /// WINDOWPOS structure defined in winuser.h. A WINDOWPOS describes the 
    /// size and position of a window.</summary>
    [CLSCompliant(false)]
    public struct WINDOWPOS
    {
        public IntPtr hwnd;
        /// <summary>The window that precedes this window in the Z order.</summary>
        public IntPtr hwndAfter;
        public int x;
        public int y;
        public int cx;
        public int cy;
        /// <summary>Combination of the SWP.</summary>
        public uint flags;

        public override string ToString()
        {
            // The SWP_Flags cast prints the flags by name rather than as a raw number.
            return this.x + ":" + this.y + ":" + this.cx + ":" +
                this.cy + ":" + (SWP_Flags)this.flags;
        }
    }

#pragma warning restore 3001 // Overloaded int.
}
