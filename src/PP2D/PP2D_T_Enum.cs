/*
 * Declares the PP2D tool types (single or rectangle) and bit types (none, 4 or 8).
 */
namespace PP2D
{
    public enum PP2D_ToolType { Single, Rectangle }
    public enum PP2D_BitType { None, Bit4, Bit8 }
}
