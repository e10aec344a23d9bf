using System;
using System.Runtime.InteropServices;

namespace ProdTestLibNet.Struct
{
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
}
