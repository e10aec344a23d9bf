/*
 * Defines the shared enums and one struct used between the managed wrappers and the native test
 * library: checkerboard error bits, checkerboard test kinds, native status codes and ADC criteria
 * records.
 */
using System;
using System.Runtime.InteropServices;

namespace ProdTestLibNet.Enums
{
    /// <summary>
    /// Each value is a single bit, so the values can be combined.
    /// </summary>
    [Flags]
    public enum fpc_checkerboard_error_type_t
    {
        /// <summary>
        /// Bits combine by OR, so a value of 5 means FPC_TYPE1_MEDIAN_ERROR (1) plus
        /// FPC_NBR_DEAD_PIXEL_ERROR (4).
        /// </summary>
        FPC_TYPE1_MEDIAN_ERROR = (1 << 0),
        FPC_TYPE2_MEDIAN_ERROR = (1 << 1),
        FPC_NBR_DEAD_PIXEL_ERROR = (1 << 2),
        FPC_NBR_DEAD_PIXEL_FD_ERROR = (1 << 3),
        FPC_HISTOGRAM_MEDIAN_ERROR = (1 << 4)
    };

    public enum fpc_checkerboard_t
    {
        FPC_IMAGE_TEST_CHESS = 3,
        FPC_IMAGE_TEST_CHESS_INV = 4,
        FPC_IMAGE_TEST_WHITE = 5,
        FPC_IMAGE_TEST_BLACK = 6
    };

    public enum fpc_error_code
    {
        /// <summary>
        /// Members after FPC_OK count up implicitly, and the blank line below does not restart
        /// them, so FPC_INPUT_PARAMETER_IS_NULL is 10; inserting or reordering members shifts the
        /// values matched against native return codes.
        /// </summary>
        FPC_OK = 0,
        FPC_PT_GENERAL_ERROR,
        FPC_UNDEFINED_SENSOR,
        FPC_WRONG_CHECKERBOARD_TYPE,
        FPC_IMAGE_QUALITY_SETTINGS_NOT_FOUND,
        FPC_INVALID_NUMBER_OF_LINES,
        FPC_IMAGE_QUALITY_ISSUE,
        FPC_PROBE_OUT_OF_RANGE,
        FPC_INCORRECT_VALUE,
        FPC_ADC_CRITERIA_FAILED,

        FPC_INPUT_PARAMETER_IS_NULL,
        FPC_PT_MALLOC_FAIL,
        FPC_PT_WRONG_INPUT_PARAMETER,
        FPC_PT_PIXEL_POSITION_OUTSIDE_MASKED_IMAGE
    };

    public enum AdcTestCriteriaType
    {
        DcvaLower, DcvaUpper, DcvrUpper, Saturated
    }

    public struct AdcTestErrorType
    {
        public AdcTestCriteriaType adcTestCriteria;
        public Int32 adcIndex;
        public Int32 bweIndex;
        [MarshalAs(UnmanagedType.R4)]
        public float adcValue;
        [MarshalAs(UnmanagedType.R4)]
        public float boundaryValue;
        [MarshalAs(UnmanagedType.U1)]
        public bool saturated;
    };
}
