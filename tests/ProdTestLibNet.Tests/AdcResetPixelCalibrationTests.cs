/*
 * Checks the ADC, reset pixel and pixel calibration wrappers of ProductionTestLibrary, passing
 * pinned managed arrays as IntPtr. A fault is expected as a thrown Exception whose message names
 * the fpc_error_code, with details written into caller buffers such as the AdcTestErrorType array
 * and the dead pixel list.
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

public unsafe class AdcResetPixelCalibrationTests
{
    private readonly ProductionTestLibrary _lib = new ProductionTestLibrary();

    [Fact]
    public void AdcTestWritesEachFailingGroupsFirstFault()
    {
        // Three groups of eight readings, flattened as group * 8 + ADC index; errors holds one
        // AdcTestErrorType per group, back to back.
        var readings = Enumerable.Repeat(500f, 3 * 8).ToArray();
        var errors = new byte[3 * Marshal.SizeOf<AdcTestErrorType>()];
        fixed (float* p = readings)
        fixed (byte* e = errors)
        {
            IntPtr bwe = (IntPtr)p, errorPtr = (IntPtr)e;
            // All readings at 500 are expected to pass without throwing.
            _lib.AdcTest(bwe, Sensor, 0, 3, errorPtr);

            readings[1 * 8 + 3] = 50f;   // group 1: below the DCVA lower bound
            readings[2 * 8 + 1] = 50f;   // group 2: low too, but saturated first
            readings[2 * 8 + 6] = 1023f;
            var ex = Assert.Throws<Exception>(() => _lib.AdcTest(bwe, Sensor, 0, 3, errorPtr));
            Assert.Contains(nameof(fpc_error_code.FPC_ADC_CRITERIA_FAILED), ex.Message);

            var first = Marshal.PtrToStructure<AdcTestErrorType>(errorPtr);
            Assert.Equal((AdcTestCriteriaType.DcvaLower, 3, 1, 50f, 100f, false),
                (first.adcTestCriteria, first.adcIndex, first.bweIndex, first.adcValue, first.boundaryValue, first.saturated));
            // Group 2's record lies one struct size further on and names ADC 6, so the saturated
            // reading is expected to be reported ahead of the low one at ADC 1.
            var second = Marshal.PtrToStructure<AdcTestErrorType>(errorPtr + Marshal.SizeOf<AdcTestErrorType>());
            Assert.Equal((AdcTestCriteriaType.Saturated, 6, 2, true), (second.adcTestCriteria, second.adcIndex, second.bweIndex, second.saturated));
        }
    }

    [Fact]
    public void ResetPixelTestCountsPixelsOutsideTheLimits()
    {
        var image = Enumerable.Repeat((byte)100, 256).ToArray();
        image[10] = 200;
        image[20] = 10;
        image[30] = 60;
        var config = new reset_pixel_config_t();
        _lib.InitResetPixelTest(ref config);
        var result = new reset_pixels_result_t();
        var list = new ushort[8];
        fixed (byte* p = image)
        fixed (ushort* l = list)
        {
            // num_dead_pixels starts at 0 and the call is expected to fill it, with room for 8
            // indices.
            var dead = new dead_pixels_info_t { dead_pixels_index_list = (IntPtr)l, is_initialized = 1, list_max_size = 8 };
            _lib.ResetPixelTest((IntPtr)p, ref config, ref result, ref dead);
            Assert.Equal(3, dead.num_dead_pixels);
        }
        // 60 and 10 are expected under the limit and 200 over, three in all, while the median
        // stays at 100.
        Assert.Equal((100, 2, 1, 3, 10, 200), ((int)result.median, (int)result.pixels_under_limit, (int)result.pixels_over_limit,
            (int)result.pixels_outside_limit, (int)result.min_value, (int)result.max_value));
        Assert.False(result.pass);
        Assert.Equal(new ushort[] { 10, 20, 30 }, list.Take(3));
    }

    [Fact]
    public void PixelCalibrationFitsTheRowSlope()
    {
        var image = new byte[256];
        for (int i = 0; i < 256; i++)
            image[i] = (byte)(70 - 4 * (i / 16)); // darker by 4 each row
        var config = new fpc_pixel_calibration_config_t();
        _lib.InitPixelCalibrationTest(ref config, Sensor);
        var result = new fpc_pixel_calibration_result_t();
        fixed (byte* p = image)
            _lib.PixelCalibrationTest((IntPtr)p, ref config, ref result);

        Assert.Equal(-4.0, result.slope, 9);
        // Rows hold 16 levels 4 apart, whose spread is 4 * sqrt((16^2 - 1) / 12); top_noise uses
        // the same formula over 8 rows, where 8^2 - 1 = 63.
        Assert.Equal(4 * Math.Sqrt(255 / 12.0), result.mismatch, 9);
        Assert.Equal(4 * Math.Sqrt(63 / 12.0), result.top_noise, 9);
        Assert.Equal(config.mismatch_weight * result.mismatch + config.top_noise_weight * result.top_noise
            + config.bottom_noise_weight * result.bottom_noise + config.slope_weight * 4.0, result.performance_indicator, 9);
    }
}
