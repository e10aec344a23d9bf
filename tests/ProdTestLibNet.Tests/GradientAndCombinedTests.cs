/*
 * Tests the combined checkerboard test, which runs a chess image and its inverse together, and the
 * gradient checkerboard test on chess images whose rows brighten steadily. Both write faulty pixel
 * indices into a caller-owned dead pixel list and report num_dead_pixels. The gradient test also
 * judges the spread of its per-slot histogram medians.
 */
using System;
using System.Linq;
using FpcCCore;
using ProdTestLibNet;
using ProdTestLibNet.Enums;
using ProdTestLibNet.Struct;
using Xunit;
using static CheckerboardTests;

public unsafe class GradientAndCombinedTests
{
    private readonly ProductionTestLibrary _lib = new ProductionTestLibrary();

    [Fact]
    public void CombinedTestListsTheErrorsOfBothImagesOnce()
    {
        var chess = Chess();
        var inverted = Chess(220, 30);
        chess[3] = 100;      // (0, 3), bright
        chess[34] = 150;     // (2, 2), dark
        // Pixel 34 is faulty in both images but is expected only once in the list.
        inverted[34] = 60;   // the same pixel, bright in the inverted image
        inverted[255] = 130; // (15, 15), bright
        _lib.InitCheckerBoardTest(out var config, Sensor, 0);
        var list = new ushort[8];
        fpc_checkerboard_result_t result, invertedResult;
        fixed (byte* p = chess, q = inverted)
        fixed (ushort* l = list)
        {
            var dead = new dead_pixels_info_t { dead_pixels_index_list = (IntPtr)l, is_initialized = 1, list_max_size = 8 };
            _lib.CheckerboardCombinedTest((IntPtr)p, (IntPtr)q, ref dead, 8, ref config, out result, out invertedResult);
            // Indices come out ascending: 3 from the chess image, 34 from both images, 255 from
            // the inverse.
            Assert.Equal(3, dead.num_dead_pixels);
            Assert.Equal(new ushort[] { 3, 34, 255 }, list.Take(3));

            // With the fourth argument lowered from 8 to 2, only two of the three faults are
            // expected in the list.
            _lib.CheckerboardCombinedTest((IntPtr)p, (IntPtr)q, ref dead, 2, ref config, out result, out invertedResult);
            Assert.Equal(2, dead.num_dead_pixels);
        }
        Assert.Equal(2u, result.pixel_errors);
        Assert.Equal(30u, result.type1_median);
        Assert.Equal(2u, invertedResult.pixel_errors);
        // Type 1 means r + c even in both images, so the type1 median of the inverse is its bright
        // 220.
        Assert.Equal(220u, invertedResult.type1_median);
        Assert.True(result.pass);
        Assert.Equal((uint)fpc_checkerboard_error_type_t.FPC_NBR_DEAD_PIXEL_FD_ERROR, invertedResult.result);
    }

    /// <summary>A chess image whose rows brighten by step per row.</summary>
    private static byte[] GradientChess(int step)
    {
        var image = new byte[256];
        for (int i = 0; i < 256; i++)
            image[i] = (byte)((i / 16 + i % 16) % 2 == 0 ? 5 + step * (i / 16) : 170 + step * (i / 16));
        return image;
    }

    private fpc_gradient_checkerboard_result_t Run(byte[] image, ushort[] list, ref dead_pixels_info_t dead)
    {
        _lib.InitGradientCheckerBoardTest(out var config, Sensor, 0);
        fpc_gradient_checkerboard_result_t result;
        fixed (byte* p = image)
        fixed (ushort* l = list)
        {
            // The list pointer is valid only inside fixed, so it is set just before the call; dead
            // is passed by ref so the caller sees num_dead_pixels.
            dead.dead_pixels_index_list = (IntPtr)l;
            _lib.GradientCheckerBoardTest((IntPtr)p, fpc_checkerboard_t.FPC_IMAGE_TEST_CHESS, ref config, out result, ref dead);
        }
        return result;
    }

    [Fact]
    public void GradientTestTakesMediansPerSlot()
    {
        var list = new ushort[4];
        var dead = new dead_pixels_info_t { is_initialized = 1, list_max_size = 4 };
        // A step of 2 keeps the slot medians close enough to pass, with no dead pixels.
        var result = Run(GradientChess(2), list, ref dead);
        Assert.True(result.pass);
        Assert.Equal(0, dead.num_dead_pixels);

        // Slot medians 13 to 61 spread beyond histogram_deviation 40; two bad pixels in sub-area 0.
        var image = GradientChess(4);
        // (0, 1) is a bright pixel dropped to 5, and (5, 5) is a dark one, normally 25, raised to
        // 150.
        image[1] = 5;
        image[16 * 5 + 5] = 150;
        result = Run(image, list, ref dead);
        // Dark rows run 5, 9, ..., 65 and bright rows 170 to 230; 13, 61 and 226 are the upper
        // middle values of rows 0 to 3 and of rows 12 to 15.
        Assert.Equal(13, result.type1_min_histogram_median);
        Assert.Equal(61, result.type1_max_histogram_median);
        Assert.Equal(226, result.type2_max_histogram_median);
        Assert.Equal(2u, result.pixel_errors);
        Assert.Equal(1u, result.sub_area_errors);
        Assert.Equal(fpc_checkerboard_error_type_t.FPC_HISTOGRAM_MEDIAN_ERROR, (fpc_checkerboard_error_type_t)result.result);
        // The bright slot medians also move, yet no type 2 median error is expected.
        Assert.False(((fpc_checkerboard_error_type_t)result.result).HasFlag(fpc_checkerboard_error_type_t.FPC_TYPE2_MEDIAN_ERROR));
        Assert.False(result.pass);
        Assert.Equal(2, dead.num_dead_pixels);
        Assert.Equal(new ushort[] { 1, 85 }, list.Take(2));
    }

    [Fact]
    public void GradientBitmapOverloadAndItsErrors()
    {
        _lib.InitGradientCheckerBoardTest(out var config, Sensor, 0);
        var bitmap = new Bitmap { Pixels = GradientChess(4) };
        _lib.GradientCheckerBoardTest(bitmap, fpc_checkerboard_t.FPC_IMAGE_TEST_CHESS, ref config, out var result);
        Assert.Equal(fpc_checkerboard_error_type_t.FPC_HISTOGRAM_MEDIAN_ERROR, (fpc_checkerboard_error_type_t)result.result);

        // A slot length of 0 is expected to be rejected as a wrong input parameter.
        config.histogram_slot_length = 0;
        var ex = Assert.Throws<Exception>(() => _lib.GradientCheckerBoardTest(bitmap, fpc_checkerboard_t.FPC_IMAGE_TEST_CHESS, ref config, out result));
        Assert.Contains(nameof(fpc_error_code.FPC_PT_WRONG_INPUT_PARAMETER), ex.Message);
    }
}
