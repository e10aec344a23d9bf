/*
 * Sequential-layout struct holding the area geometry and pass limits for an image-constant check,
 * with fields kept in declared order so it can be marshaled to native code.
 */
using System;
using System.Runtime.InteropServices;

namespace ProdTestLibNet.Struct;

[StructLayout(LayoutKind.Sequential)]
public struct fpc_image_constant_config_t
{
    public UInt32 area_height;
    public UInt32 area_width;
    public UInt32 sub_area_height;
    public UInt32 sub_area_width;
    public UInt32 sub_area_nbr_rows;
    public UInt32 sub_area_nbr_cols;
    /// <summary>
    /// Marshaled inline as exactly four bytes, not as a pointer.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
    public byte[] sub_areas_row;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
    public byte[] sub_areas_col;
    public UInt32 pixel_errors_upper_limit;
    public UInt32 median_lower_limit;
    public UInt32 median_upper_limit;
    public UInt32 max_median_deviation;
}
