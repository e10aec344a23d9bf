/*
 * Builds a chess image sized by the config that InitCheckerBoardTest fills, alters one pixel, runs
 * the checkerboard test on the pinned buffer and prints the medians, error counts and pass flag.
 */
using System;
using FpcCCore;
using ProdTestLibNet;
using ProdTestLibNet.Enums;
using ProdTestLibNet.Struct;

// Runs the checkerboard test on a made 16 x 16 chess image with one bad pixel.
var lib = new ProductionTestLibrary();
lib.InitCheckerBoardTest(out var config, fpc_product_type_t.FPC_PRODUCT_TYPE_SENSOR_16X16, 0);

var image = new byte[config.pixel_count];
for (int i = 0; i < image.Length; i++)
    image[i] = (i / config.area_width + i % config.area_width) % 2 == 0 ? (byte)30 : (byte)220;
// Row 5, column 7 sums to 12, which is even, so a dark 30 pixel becomes 120.
image[5 * config.area_width + 7] = 120;

fpc_checkerboard_result_t result;
unsafe
{
    fixed (byte* p = image)
        lib.CheckerBoardTest((IntPtr)p, fpc_checkerboard_t.FPC_IMAGE_TEST_CHESS, ref config, out result);
}
Console.WriteLine($"type1 median {result.type1_median}, type2 median {result.type2_median}");
Console.WriteLine($"pixel errors {result.pixel_errors}, sub-area errors {result.sub_area_errors}");
Console.WriteLine($"pass {result.pass}");
