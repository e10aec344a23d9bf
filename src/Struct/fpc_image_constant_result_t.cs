/*
 * Sequential-layout struct receiving an image-constant check's outcome across the native boundary.
 */
using System;
using System.Runtime.InteropServices;

namespace ProdTestLibNet.Struct;

[StructLayout(LayoutKind.Sequential)]
public struct fpc_image_constant_result_t
{
    public IntPtr image_constant_medians;
    public uint number_of_medians;
    public uint pixel_errors;
    public uint sub_area_errors;
    /// <summary>
    /// Marshaled as one byte, not the default four-byte bool.
    /// </summary>
    [MarshalAs(UnmanagedType.U1)]
    public bool pass;
}
