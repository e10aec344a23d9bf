/*
 * Tests the image quality, capacitance and blob wrappers. Image quality compares the strip values
 * of an image with a template set in the config. Capacitance turns a white image and a painted
 * image into a gain-scaled difference, with statistics and two output images. Blob detection grows
 * a detected pixel into a blob unless that pixel is listed dead. Bad settings are expected to
 * throw with the fpc_error_code name.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using FpcCCore;
using ProdTestLibNet;
using ProdTestLibNet.Enums;
using ProdTestLibNet.Struct;
using Xunit;
using static CheckerboardTests;

public unsafe class ImageQualityCapacitanceBlobTests
{
    private readonly ProductionTestLibrary _lib = new ProductionTestLibrary();

    [Fact]
    public void ImageQualityComparesStripsWithTheTemplate()
    {
        var template = new byte[256];
        var image = new byte[256];
        for (int r = 0; r < 16; r++)
            image[r * 16 + 4] = image[r * 16 + 5] = 100; // strip 2: columns 4 and 5
        _lib.InitImageQualityTest(out var config, Sensor);
        fpc_imagequality_result_t same, changed;
        fixed (byte* t = template, p = image)
        {
            config.template_image = (IntPtr)t;
            // The template compared with itself gives zero in all 8 strips and passes.
            _lib.ProdTestImageQuality((IntPtr)t, ref config, out same);
            _lib.ProdTestImageQuality((IntPtr)p, ref config, out changed);

            // mNLines is set to 0 only after the good runs, so only the third call sees it.
            config.image_quality_settings.mNLines = 0;
            var ip = (IntPtr)p;
            var ex = Assert.Throws<Exception>(() => _lib.ProdTestImageQuality(ip, ref config, out _));
            Assert.Contains(nameof(fpc_error_code.FPC_INVALID_NUMBER_OF_LINES), ex.Message);
        }
        Assert.True(same.pass);
        Assert.Equal(new float[8], same.Value1SubAreas);
        // Columns 4 and 5 at 100 against a zero template give 100 in strip 2 and leave strip 3 at
        // 0.
        Assert.Equal(100f, changed.Value1SubAreas[2]);
        Assert.Equal(0f, changed.Value1SubAreas[3]);
        Assert.Equal(50f, changed.CoatValue2);
        Assert.Equal(MathF.Log(11f / 101f), changed.LlrSubAreas[2], 5);
        Assert.False(changed.pass);
    }

    [Fact]
    public void CapacitanceIsTheGainScaledDifference()
    {
        var white = new byte[256];
        var painted = new byte[256];
        for (int i = 0; i < 256; i++)
        {
            white[i] = 255;
            painted[i] = (byte)(255 - i);
        }
        var gain = new fpc_pxl_ctrl_info_t { pixel_gain = 2, max_pixel_gain = 4 };
        fpc_capacitance_result_t result;
        fixed (byte* w = white, p = painted)
        {
            _lib.CalculateCapacitance((IntPtr)w, (IntPtr)p, fpc_companion_chip_type_t.FPC_COMPANION_CHIP_MODELLED, ref gain, 256, out result);

            var zero = new fpc_pxl_ctrl_info_t { max_pixel_gain = 4 };
            IntPtr iw = (IntPtr)w, ip = (IntPtr)p;
            var ex = Assert.Throws<Exception>(() => _lib.CalculateCapacitance(iw, ip,
                fpc_companion_chip_type_t.FPC_COMPANION_CHIP_MODELLED, ref zero, 256, out _));
            Assert.Contains(nameof(fpc_error_code.FPC_INCORRECT_VALUE), ex.Message);
        }
        // Capacitance 2 x i for pixel i: 0 to 510.
        Assert.Equal((0.0, 24.0, 256.0, 484.0, 510.0), (result.min, result.min5, result.median, result.max5, result.max));
        Assert.Equal(25 * 100.0 / 256, result.uniformity_level);
        Assert.Equal(256 * 100.0 / 255, result.signal_strength, 6);
        Assert.Equal(256u, result.capacitance_size);
        var floats = new float[256];
        Marshal.Copy(result.capacitance_image_float, floats, 0, 256);
        Assert.Equal(200f, floats[100]);
        var bytes = new byte[256];
        Marshal.Copy(result.capacitance_image, bytes, 0, 256);
        // The byte output matches the float up to 255; pixel 200 would be 400 and is expected
        // capped at 255.
        Assert.Equal((byte)200, bytes[100]);
        Assert.Equal((byte)255, bytes[200]);
    }

    [Fact]
    public void BlobGrowsDetectionsAndPassesOverDeadPixels()
    {
        var image = new float[256];
        Array.Fill(image, 100f);
        image[8 * 16 + 8] = 200f;
        _lib.InitBlobTest(out var config);
        var result = new fpc_blob_result_t();
        var list = new ushort[] { 8 * 16 + 8 };
        fixed (float* p = image)
        fixed (ushort* l = list)
        {
            // A default dead_pixels_info_t has is_initialized 0, so no dead pixel list applies.
            var none = new dead_pixels_info_t();
            _lib.CalculateBlob((IntPtr)p, 16, 16, ref config, ref result, ref none);
            // The blob is expected to be 25 pixels, while the detection image marks only (8, 8),
            // which gives a sum of one 0xff.
            Assert.Equal(25u, result.number_of_blob_pixels);
            Assert.True(result.pass);
            var detection = new byte[256];
            Marshal.Copy(result.detection_image, detection, 0, 256);
            Assert.Equal(0xff, detection[8 * 16 + 8]);
            Assert.Equal(0xff, detection.Sum(b => b));

            // Listing (8, 8) as dead is expected to remove the only detection, leaving no blob.
            var dead = new dead_pixels_info_t { dead_pixels_index_list = (IntPtr)l, is_initialized = 1, list_max_size = 1, num_dead_pixels = 1 };
            _lib.CalculateBlob((IntPtr)p, 16, 16, ref config, ref result, ref dead);
            Assert.Equal(0u, result.number_of_blob_pixels);

            // Index 256 lies past the end of the 256-pixel image.
            list[0] = 256;
            var ip = (IntPtr)p;
            var ex = Assert.Throws<Exception>(() => _lib.CalculateBlob(ip, 16, 16, ref config, ref result, ref dead));
            Assert.Contains(nameof(fpc_error_code.FPC_PT_PIXEL_POSITION_OUTSIDE_MASKED_IMAGE), ex.Message);
        }
    }
}
