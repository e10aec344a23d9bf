/*
 * Declares managed copies of native configuration and result structs for the checkerboard,
 * gradient checkerboard, image quality, pixel calibration, pixel control and reset-pixel tests, so
 * they can cross the interop boundary by value. C# lays these structs out sequentially, so field
 * order, field types and the MarshalAs sizes must match the native declarations exactly. Config
 * structs carry limits and geometry into native code, and result structs carry measured values and
 * a pass flag back. XmlIgnore marks fields that XmlSerializer leaves out, so only the rest survive
 * an XML round trip.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;


namespace ProdTestLibNet {
  namespace Struct {
    /// <summary>
    /// Every geometry field here is XmlIgnore, so XML holds only the deviation limits, error limits
    /// and median ranges. After deserialization the geometry fields are zero and the arrays are
    /// null until code sets them.
    /// </summary>
    public struct fpc_checkerboard_config_t {
      [XmlIgnore] public uint area_height;
      [XmlIgnore] public uint area_width;
      [XmlIgnore] public uint pixel_count;
      [XmlIgnore] public uint sub_area_height;
      [XmlIgnore] public uint sub_area_width;
      [XmlIgnore] public uint sub_area_nbr_rows;
      [XmlIgnore] public uint sub_area_nbr_cols;
      /// <summary>
      /// ByValArray with SizeConst 4 embeds four bytes inline in the native struct instead of a
      /// pointer, so this field takes exactly four bytes of layout.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst=4)]
      [XmlIgnore] public byte[] sub_areas_row;

      [MarshalAs(UnmanagedType.ByValArray, SizeConst=4)]
      [XmlIgnore] public byte[] sub_areas_col;
      public uint max_deviation;
      public uint pixel_errors_upper_limit;
      public uint sub_areas_errors_upper_limit;
      public uint CB_type1_median_min;
      public uint CB_type1_median_max;
      public uint CB_type2_median_min;
      public uint CB_type2_median_max;
      public uint ICB_type1_median_min;
      public uint ICB_type1_median_max;
      public uint ICB_type2_median_min;
      public uint ICB_type2_median_max;
    }

    /// <summary>
    /// Holds the measured checkerboard statistics returned by native code.
    /// </summary>
    public struct fpc_checkerboard_result_t {
      public uint pixel_errors;
      public uint sub_area_errors;
      public uint type1_median;
      public uint type2_median;
      public uint type1_mean;
      public uint type2_mean;
      public uint type1_deviation_max;
      public uint type2_deviation_max;
      public uint result;
      [MarshalAs(UnmanagedType.U1)]
      public bool pass;
      /// <summary>
      /// Each per-row and per-col array is 256 bytes inline, so together they add 512 bytes to the
      /// native size of the struct.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst=256)]
      public byte[] pixel_errors_per_row;

      [MarshalAs(UnmanagedType.ByValArray, SizeConst=256)]
      public byte[] pixel_errors_per_col;
    }

    /// <summary>
    /// Unlike the plain checkerboard config, no field here is XmlIgnore, so geometry and sub-area
    /// arrays are serialized as well.
    /// </summary>
    public struct fpc_gradient_checkerboard_config_t {
      public uint area_height;
      public uint area_width;
      public uint pixel_count;
      public uint sub_area_height;
      public uint sub_area_width;
      public uint sub_area_nbr_rows;
      public uint sub_area_nbr_cols;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst=4)]
      public byte[] sub_areas_row;

      [MarshalAs(UnmanagedType.ByValArray, SizeConst=4)]
      public byte[] sub_areas_col;
      public uint max_deviation;
      public uint pixel_errors_upper_limit;
      public uint sub_areas_errors_upper_limit;
      public uint histogram_slot_length;
      public uint CB_type1_median_min;
      public uint CB_type1_median_max;
      public uint CB_type2_median_min;
      public uint CB_type2_median_max;
      public uint ICB_type1_median_min;
      public uint ICB_type1_median_max;
      public uint ICB_type2_median_min;
      public uint ICB_type2_median_max;
      /// <summary>
      /// The trailing byte follows the uint fields, so natural alignment adds padding after it to
      /// round up the native struct size.
      /// </summary>
      public byte histogram_deviation;
    }

    public struct fpc_gradient_checkerboard_result_t {
      public uint pixel_errors;
      public uint sub_area_errors;
      public uint type1_deviation_max;
      public uint type2_deviation_max;
      public byte type1_min_histogram_median;
      public byte type2_min_histogram_median;
      public byte type1_max_histogram_median;
      public byte type2_max_histogram_median;
      public uint result;
      /// <summary>
      /// U1 makes this a one-byte bool to match the native layout.
      /// </summary>
      [MarshalAs(UnmanagedType.U1)]
      public bool pass;
    }

    /// <summary>
    /// The IntPtr fields hold unmanaged addresses, which are only meaningful inside the running
    /// process, so they are kept out of XML.
    /// </summary>
    public struct fpc_imagequality_config_t {
      /// <summary>
      /// The nested settings struct is embedded by value, so its layout becomes part of this
      /// struct's layout.
      /// </summary>
      public ImageQualitySettings_t image_quality_settings;
      [XmlIgnore] public System.IntPtr template_image;
      public uint template_height;
      public uint template_width;
      [XmlIgnore] public System.IntPtr refline1;
      [XmlIgnore] public System.IntPtr refline2;
    }

    public struct fpc_imagequality_result_t {
      public float CoatValue1;
      public float CoatValue2;
      public float CoatValue3;
      public float CoatValue4;
      /// <summary>
      /// Each float array is eight floats inline, which is 32 bytes.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst=8)]
      public float[] LlrSubAreas;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst=8)]
      public float[] Value1SubAreas;
      [MarshalAs(UnmanagedType.U1)]
      public bool pass;
    }

    public struct fpc_pixel_calibration_config_t {
      public uint area_height;
      public uint area_width;
      public uint pixel_count;
      public double mismatch_weight;
      public double top_noise_weight;
      public double bottom_noise_weight;
      public double slope_weight;
    }

    public struct fpc_pixel_calibration_result_t {
      public double performance_indicator;
      public double mismatch;
      public double top_noise;
      public double bottom_noise;
      public double slope;
    }

    public struct fpc_pxl_ctrl_info_t {
      public byte pixel_gain;
      public byte max_pixel_gain;
    }

    public struct reset_pixel_config_t {
      public ushort lower_limit_from_median;
      public ushort higer_limit_from_median;
      public ushort reset_error_upper_limit;
    }

    /// <summary>
    /// With sequential layout and natural alignment, one padding byte follows the byte median so
    /// the first ushort starts on a two-byte boundary.
    /// </summary>
    public struct reset_pixels_result_t {
      public byte median;
      public ushort pixels_outside_limit;
      public ushort pixels_under_limit;
      public ushort pixels_over_limit;
      public ushort min_value;
      public ushort max_value;
      /// <summary>
      /// U1 keeps pass at one byte to match the native layout, instead of the four-byte default
      /// used for bool.
      /// </summary>
      [MarshalAs(UnmanagedType.U1)]
      public bool pass;
    }
  }
}
