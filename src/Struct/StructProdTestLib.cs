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
    /// The field order and types must match the native settings struct exactly, because the layout
    /// is positional.
    /// </summary>
    public struct ImageQualitySettings_t
    {
        public int mHorEdgeDisToCenter;
        public int mVerEdgeDisToCenter;
        public int mBlackAreaWidth;
        public int mNWindow;
        public int mNWindowCrop;
        public int mNLines;
        public int mRefVerEdge;
        public int mRefHorEdge;
        public int mAddPixelsSearchRange;
        public float mThreshold;
        public float mLRRThreshold;
        public float mAlignmentThreshold;
        public int mEnableAlignmentEst;
        public int mEnableMinimumSubregionCheck;
        public int mNGroups;
    }

    /// <summary>
    /// The two image pointers refer to native memory that holds capacitance_size elements each.
    /// This wrapper does not free them.
    /// </summary>
    public struct fpc_capacitance_result_t
    {
        [MarshalAs(UnmanagedType.R8)] public double min;
        [MarshalAs(UnmanagedType.R8)] public double min5;
        [MarshalAs(UnmanagedType.R8)] public double median;
        [MarshalAs(UnmanagedType.R8)] public double max5;
        [MarshalAs(UnmanagedType.R8)] public double max;
        [MarshalAs(UnmanagedType.R8)] public double vdd_tx;

        /*!
		* Percentage of clear pixels out of all pixels expressed as percentage
		*/
        [MarshalAs(UnmanagedType.R8)] public double uniformity_level;

        /*!
		* Signal strength expressed as a percentage.
		*/
        [MarshalAs(UnmanagedType.R8)] public double signal_strength;

        /*!
		* The number of elements in the c_image and c_image_float images
		*/
        [MarshalAs(UnmanagedType.U4)] public uint capacitance_size;

        /*!
		* The column major distribution of each decryption with pixel valiues not correctable. Numbers are (r,c) indexed
		*/
        [MarshalAs(UnmanagedType.SysInt)] public IntPtr capacitance_image;

        /*!
		* The column major distribution of each decryption with capacitanse values for each pixel (not yet normalized over vdd_tx). Numbers are (r,c) indexed
		*/
        [MarshalAs(UnmanagedType.SysInt)] public IntPtr capacitance_image_float;
    };

    public struct fpc_blob_config_t
    {
        [MarshalAs(UnmanagedType.R4)] public float blob_threshold;

        /*!
        * Maximum number of extra pixels to investigate.
        */
        [MarshalAs(UnmanagedType.U4)] public uint max_number_of_blob_pixels;
    };

    /// <summary>
    /// detection_image and blob_image point to native buffers of width by height. The managed side
    /// does not copy them.
    /// </summary>
    public struct fpc_blob_result_t
    {
        [MarshalAs(UnmanagedType.U4)] public uint number_of_blob_pixels;

        /*!
        * The width of a sensor image with centrally located detections equal to 0xff
        */
        [MarshalAs(UnmanagedType.SysInt)] public IntPtr detection_image;

        /*!
        * The width of a sensor image with blob 2 pixels either side equal to 0xff
        */
        [MarshalAs(UnmanagedType.SysInt)] public IntPtr blob_image;

        /*!
        * The width of detection_image, detection_image2, and detection_image4
        */
        [MarshalAs(UnmanagedType.U4)] public uint width;

        /*!
        * The height of detection_image, detection_image2, and detection_image4
        */
        [MarshalAs(UnmanagedType.U4)] public uint height;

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
