// Structs of another version of the native library. They clash with the ones this version
// uses (src/NetStructWrapper.cs), so this file is kept out of the build.
using System;
using System.Runtime.InteropServices;

namespace ProdTestLibNet.Struct
{
    /// <summary>
    /// Sequential layout in field order. pass is one byte, so the struct size depends on native
    /// padding after it.
    /// </summary>
    public struct fpc_checkerboard_result_t
    {
        [MarshalAs(UnmanagedType.R8)] public double type1_median;
        [MarshalAs(UnmanagedType.R8)] public double type1_mad;
        [MarshalAs(UnmanagedType.R8)] public double type1_sigma;

        [MarshalAs(UnmanagedType.R8)] public double type2_median;
        [MarshalAs(UnmanagedType.R8)] public double type2_mad;
        [MarshalAs(UnmanagedType.R8)] public double type2_sigma;

        [MarshalAs(UnmanagedType.R8)] public double histogram_median;
        [MarshalAs(UnmanagedType.R8)] public double histogram_mad;
        [MarshalAs(UnmanagedType.R8)] public double histogram_sigma;

        [MarshalAs(UnmanagedType.U1)] public bool pass;
    };

    /// <summary>
    /// Single-byte bools and ushorts are packed in native field order. Reordering fields, or
    /// changing a U1 to a default bool, shifts every later offset.
    /// </summary>
    public struct reset_pixel_config_t
    {
        [MarshalAs(UnmanagedType.U1)] public bool include_dps;
        [MarshalAs(UnmanagedType.U1)] public bool test_all_dps;
        [MarshalAs(UnmanagedType.U2)] public ushort dps_check_neighbouring_pixels;

        /*!
		* Threshold for hot pixels, low threshold since PRNU on reset pixel image should be zero
		*/
        [MarshalAs(UnmanagedType.R8)] public double hot_threshold;

        /*!
		* Threshold for cold pixels is the number of standard deviations less than the mean
		*/
        [MarshalAs(UnmanagedType.R8)] public double cold_threshold;

        /*!
		* Maximum allowed number of cold pixels on the reset pixel image
		*/
        [MarshalAs(UnmanagedType.U2)] public ushort max_cold_pixels;

        /*!
		* Maximum allowed number of hot pixels on the reset pixel image
		*/
        [MarshalAs(UnmanagedType.U2)] public ushort max_hot_pixels;

        /*!
		* Margins of the cropped working image in the left end
		*/
        [MarshalAs(UnmanagedType.U2)] public ushort left_margin;

        /*!
		* Margins of the cropped working image in the right end
		*/
        [MarshalAs(UnmanagedType.U2)] public ushort right_margin;

        /*!
		* Use a ignore ROI in the analysis
		*/
        [MarshalAs(UnmanagedType.U1)] public bool use_ignore_roi;

        /*!
		* Threshold for ignore ROI (pixel values equal to or above the threshold will be set to zero)
		*/
        [MarshalAs(UnmanagedType.U2)] public ushort ignore_roi_threshold;

        /*!
		* Missing columns on the left end, 0 means no missing columns and 1 means column 0 is missing
		*/
        [MarshalAs(UnmanagedType.U1)] public bool left_missing;

        /*!
		* Missing columns on the right end, 0 means no missing columns and 1 means the last column is missing
		*/
        [MarshalAs(UnmanagedType.U1)] public bool right_missing;
    };

    public struct reset_pixels_result_t
    {
        [MarshalAs(UnmanagedType.R8)] public double ResetPixelCentMean;

        [MarshalAs(UnmanagedType.R8)] public double ResetPixel15108Data;

        // Color chart defect ratio
        [MarshalAs(UnmanagedType.R8)] public double ResetPixelRowCheckRatio;

        [MarshalAs(UnmanagedType.R8)] public double ResetPixelColCheckRatio;

        [MarshalAs(UnmanagedType.R8)] public double ResetPixelPercentile99;

        [MarshalAs(UnmanagedType.R8)] public double ResetPixelPercentile01;

        [MarshalAs(UnmanagedType.R8)] public double ResetPixelMedian;

        [MarshalAs(UnmanagedType.R8)] public double ResetPixelMean;

        [MarshalAs(UnmanagedType.R8)] public double ResetPixelPercentage;

        [MarshalAs(UnmanagedType.U1)] public bool Pass;
    };

    /// <summary>
    /// pass sits between the doubles and the pointers, so native padding decides where the heatmap
    /// pointers begin. The heatmap buffers belong to native memory.
    /// </summary>
    public struct fpc_gradient_checkerboard_result_t
    {
        [MarshalAs(UnmanagedType.R8)] public double method1;

        [MarshalAs(UnmanagedType.R8)] public double method2;

        [MarshalAs(UnmanagedType.R8)] public double method3;

        [MarshalAs(UnmanagedType.U1)] public bool pass;

        [MarshalAs(UnmanagedType.SysInt)] public IntPtr method1_heatmap;

        [MarshalAs(UnmanagedType.SysInt)] public IntPtr method1_smoothed_heatmap;

        [MarshalAs(UnmanagedType.SysInt)] public IntPtr method2_heatmap;

        [MarshalAs(UnmanagedType.SysInt)] public IntPtr method3_heatmap;

        [MarshalAs(UnmanagedType.SysInt)] public IntPtr method3_data;
    };

    public struct fpc_pixel_calibration_result_t
    {
        [MarshalAs(UnmanagedType.R8)] public double pixel_calibration_gradient;
        [MarshalAs(UnmanagedType.R8)] public double pixel_calibration_offset;
    };
}
