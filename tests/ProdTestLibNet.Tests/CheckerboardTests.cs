/*
 * Tests the checkerboard wrappers on 16 x 16 chess images: a clean image passes, altered pixels
 * are counted per row, column and sub-area, the median windows follow the selected test, and
 * errors surface as exceptions carrying the code name. The Sensor constant and the Bitmap and
 * Chess helpers are shared with the other test classes through using static.
 */
using System;
using FpcCCore;
using FpcCCore.Imaging.Interface;
using ProdTestLibNet;
using ProdTestLibNet.Enums;
using ProdTestLibNet.Struct;
using Xunit;

public unsafe class CheckerboardTests
{
    internal const fpc_product_type_t Sensor = fpc_product_type_t.FPC_PRODUCT_TYPE_SENSOR_16X16;
    private readonly ProductionTestLibrary _lib = new ProductionTestLibrary();

    internal class Bitmap : IFpcBitmap
    {
        public byte[] Pixels { get; init; }
    }

    /// <summary>A 16 x 16 chess image: dark where r + c is even, bright otherwise.</summary>
    internal static byte[] Chess(byte dark = 30, byte bright = 220)
    {
        var image = new byte[256];
        for (int i = 0; i < 256; i++)
            image[i] = (i / 16 + i % 16) % 2 == 0 ? dark : bright;
        return image;
    }

    /// <summary>
    /// Re-initialises the config on each call, so every run starts from the library defaults for
    /// Sensor.
    /// </summary>
    private fpc_checkerboard_result_t Run(byte[] image, fpc_checkerboard_t test = fpc_checkerboard_t.FPC_IMAGE_TEST_CHESS)
    {
        _lib.InitCheckerBoardTest(out var config, Sensor, 0);
        fpc_checkerboard_result_t result;
        fixed (byte* p = image)
            _lib.CheckerBoardTest((IntPtr)p, test, ref config, out result);
        return result;
    }

    [Fact]
    public void ChessImageWithBadPixelsFails()
    {
        Assert.True(Run(Chess()).pass);

        var image = Chess();
        image[0] = 200;      // (0, 0), dark type, in sub-area 0
        image[2] = 200;      // (0, 2), same row
        image[9 * 16 + 10] = 0; // (9, 10), bright type, in sub-area 3
        var result = Run(image);

        // Three bad pixels among 128 of each type leave the medians at 30 and 220.
        Assert.Equal(30u, result.type1_median);
        Assert.Equal(220u, result.type2_median);
        // The largest deviation comes from the bright pixel set to 0: |0 - 220| = 220.
        Assert.Equal(220u, result.type2_deviation_max);
        Assert.Equal(3u, result.pixel_errors);
        // (0, 0) and (0, 2) share sub-area 0 and (9, 10) lies in sub-area 3, which gives two.
        Assert.Equal(2u, result.sub_area_errors);
        Assert.Equal(2, result.pixel_errors_per_row[0]);
        Assert.Equal(1, result.pixel_errors_per_row[9]);
        Assert.Equal(1, result.pixel_errors_per_col[10]);
        Assert.Equal(fpc_checkerboard_error_type_t.FPC_NBR_DEAD_PIXEL_ERROR | fpc_checkerboard_error_type_t.FPC_NBR_DEAD_PIXEL_FD_ERROR,
            (fpc_checkerboard_error_type_t)result.result);
        Assert.False(result.pass);
    }

    [Fact]
    public void MedianWindowFollowsTheSelectedTest()
    {
        // A chess image read as inverted chess: both medians leave the ICB_ windows.
        Assert.Equal(fpc_checkerboard_error_type_t.FPC_TYPE1_MEDIAN_ERROR | fpc_checkerboard_error_type_t.FPC_TYPE2_MEDIAN_ERROR,
            (fpc_checkerboard_error_type_t)Run(Chess(), fpc_checkerboard_t.FPC_IMAGE_TEST_CHESS_INV).result);
        // Swapping dark and bright makes the same layout a valid inverted chess image.
        Assert.True(Run(Chess(220, 30), fpc_checkerboard_t.FPC_IMAGE_TEST_CHESS_INV).pass);
        Assert.True(Run(Chess(), fpc_checkerboard_t.FPC_IMAGE_TEST_WHITE).pass);
    }

    [Fact]
    public void BitmapOverloadReadsThePixels()
    {
        var image = Chess();
        // Index 17 is (1, 1); 1 + 1 is even, so a dark pixel is raised to 200.
        image[17] = 200;
        _lib.InitCheckerBoardTest(out var config, Sensor, 0);
        _lib.CheckerBoardTest(new Bitmap { Pixels = image }, fpc_checkerboard_t.FPC_IMAGE_TEST_CHESS, ref config, out var result);
        Assert.Equal(1u, result.pixel_errors);
        Assert.Equal(1, result.pixel_errors_per_col[1]);
    }

#pragma warning disable CS0618 // the static API is deprecated, and still used
    [Fact]
    public void StaticApiRunsTheSameTest()
    {
        // Same calls through the static ProdTestLib class, expected to give the same result as the
        // instance API.
        ProdTestLib.InitCheckerBoardTest(out var config, Sensor, 0);
        fpc_checkerboard_result_t result;
        fixed (byte* p = Chess())
            ProdTestLib.CheckerBoardTest((IntPtr)p, fpc_checkerboard_t.FPC_IMAGE_TEST_CHESS, ref config, out result);
        Assert.True(result.pass);
        // Every dark pixel is 30, so the mean equals the median here.
        Assert.Equal(30u, result.type1_mean);
    }
#pragma warning restore CS0618

    [Fact]
    public void ErrorsSurfaceWithTheirCode()
    {
        var ex = Assert.Throws<Exception>(() => _lib.InitCheckerBoardTest(out _, fpc_product_type_t.FPC_PRODUCT_TYPE_UNDEFINED, 0));
        Assert.Contains(nameof(fpc_error_code.FPC_UNDEFINED_SENSOR), ex.Message);

        // The value 7 is expected to be rejected with FPC_WRONG_CHECKERBOARD_TYPE.
        ex = Assert.Throws<Exception>(() => Run(Chess(), (fpc_checkerboard_t)7));
        Assert.Contains(nameof(fpc_error_code.FPC_WRONG_CHECKERBOARD_TYPE), ex.Message);
    }
}
