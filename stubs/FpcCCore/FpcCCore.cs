// Stand-in for the core .NET library FpcCCore, which can't be had here: only the members that
// ProdTestLibNet and its callers use. The enums name the one sensor and the one companion chip
// that the native stand-in (stubs/prodtestlib) models.
using System;
using System.Runtime.InteropServices;
using FpcCCore.Imaging.Interface;

namespace FpcCCore
{
    public enum fpc_product_type_t
    {
        FPC_PRODUCT_TYPE_UNDEFINED = 0,
        FPC_PRODUCT_TYPE_SENSOR_16X16 = 1
    }

    public enum fpc_companion_chip_type_t
    {
        FPC_COMPANION_CHIP_UNDEFINED = 0,
        FPC_COMPANION_CHIP_MODELLED = 1
    }

    /// <summary>
    /// dead_pixels_index_list points to list_max_size uint16 pixel indices (row x width + col), of
    /// which num_dead_pixels are in use; the list is used only where is_initialized is non-zero.
    /// </summary>
    public struct dead_pixels_info_t
    {
        public IntPtr dead_pixels_index_list;
        public int is_initialized;
        public ushort list_max_size;
        public ushort num_dead_pixels;
    }
}

namespace FpcCCore.Imaging.Interface
{
    public interface IFpcBitmap
    {
        /// <summary>8-bit pixels, row-major.</summary>
        byte[] Pixels { get; }
    }
}

namespace FpcCCore.Imaging
{
    public struct FpcImage
    {
        public IntPtr buffer;
    }

    /// <summary>
    /// Pins the bitmap's pixel array for its lifetime; FpcImage.buffer is its address.
    /// </summary>
    public sealed class FpcImageLock : IDisposable
    {
        private GCHandle _handle;

        public FpcImageLock(IFpcBitmap bitmap)
        {
            _handle = GCHandle.Alloc(bitmap.Pixels, GCHandleType.Pinned);
            FpcImage = new FpcImage { buffer = _handle.AddrOfPinnedObject() };
        }

        public FpcImage FpcImage { get; }

        public void Dispose()
        {
            if (_handle.IsAllocated)
                _handle.Free();
        }
    }
}
