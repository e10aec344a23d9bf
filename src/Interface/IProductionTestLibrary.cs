/*
 * Declares the production test operations as an interface, which ProductionTestLibrary implements
 * by calling native code. Most tests come in pairs: an Init method fills a config struct for a
 * product type, and the matching test takes that config by ref, reads an image from an unmanaged
 * pointer and writes a result struct. Some tests also take a dead-pixel info struct. The
 * checkerboard tests have overloads that take an IFpcBitmap instead of a raw pointer.
 */
using System;
using FpcCCore;
using FpcCCore.Imaging.Interface;
using ProdTestLibNet.Enums;
using ProdTestLibNet.Struct;

namespace ProdTestLibNet.Interface
{
    public interface IProductionTestLibrary
    {
        void InitCheckerBoardTest(
            out fpc_checkerboard_config_t cbConfig,
            fpc_product_type_t product_type,
            ushort hwid);

        /// <summary>
        /// Bitmap overload; ProductionTestLibrary locks the bitmap and passes its buffer to the
        /// IntPtr overload.
        /// </summary>
        void CheckerBoardTest(IFpcBitmap fpcBitmap, fpc_checkerboard_t selectTest,
            ref fpc_checkerboard_config_t cbConfig,
            out fpc_checkerboard_result_t cbResult);

        void CheckerBoardTest(
            IntPtr image,
            fpc_checkerboard_t selectTest,
            ref fpc_checkerboard_config_t cbConfig,
            out fpc_checkerboard_result_t cbResult);

        /// <summary>
        /// Evaluates a checkerboard image and its inverted counterpart in one call and returns a
        /// separate result for each; deadPixelListSize is passed alongside the dead-pixel struct.
        /// </summary>
        void CheckerboardCombinedTest(
            IntPtr checkerboardImage,
            IntPtr invertedCheckerboardImage,
            ref dead_pixels_info_t deadPixelInfo,
            ushort deadPixelListSize,
            ref fpc_checkerboard_config_t cbConfig,
            out fpc_checkerboard_result_t cbResult,
            out fpc_checkerboard_result_t cbInvertedResult);

        void InitImageQualityTest(
            out fpc_imagequality_config_t iqConfig, fpc_product_type_t productType);

        void ProdTestImageQuality(
            IntPtr pImage,
            ref fpc_imagequality_config_t iq_config,
            out fpc_imagequality_result_t iq_result);

        void CalculateCapacitance(
            IntPtr white_image,
            IntPtr painted_image,
            fpc_companion_chip_type_t companion_type,
            ref fpc_pxl_ctrl_info_t pxl_ctrl_info,
            int image_size,
            out fpc_capacitance_result_t capacitanceResult);

        void InitBlobTest(out fpc_blob_config_t config);

        void CalculateBlob(
            IntPtr capacitance_float,
            uint width, uint height,
            ref fpc_blob_config_t config,
            ref fpc_blob_result_t result,
            ref dead_pixels_info_t deadPixelsInfo);

        /// <summary>
        /// Returns nothing. Both pointers refer to unmanaged memory supplied by the caller, and
        /// adc_count is passed through unchanged.
        /// </summary>
        void AdcTest(
            IntPtr bweDataPtr,
            fpc_product_type_t productType, ushort hwid,
            uint adc_count,
            IntPtr adcTestErrorPtr);

        void InitResetPixelTest(ref reset_pixel_config_t resetPixelConfig);

        void ResetPixelTest(IntPtr resetPixelImage,
            ref reset_pixel_config_t config,
            ref reset_pixels_result_t result,
            ref dead_pixels_info_t deadPixelsInfo);

        void InitGradientCheckerBoardTest(out fpc_gradient_checkerboard_config_t cbConfig,
            fpc_product_type_t product_type, ushort hwid);

        void GradientCheckerBoardTest(IFpcBitmap fpcBitmap, fpc_checkerboard_t selectTest,
            ref fpc_gradient_checkerboard_config_t config, out fpc_gradient_checkerboard_result_t result);

        void GradientCheckerBoardTest(IntPtr image, fpc_checkerboard_t selectTest,
            ref fpc_gradient_checkerboard_config_t config, out fpc_gradient_checkerboard_result_t result);

        /// <summary>
        /// Same as the overload above but with a caller-supplied dead-pixel struct; in
        /// ProductionTestLibrary the overload without it passes an empty one.
        /// </summary>
        void GradientCheckerBoardTest(IntPtr image, fpc_checkerboard_t selectTest,
            ref fpc_gradient_checkerboard_config_t config, out fpc_gradient_checkerboard_result_t result,
           ref dead_pixels_info_t deadPixelsInfo);

        void InitPixelCalibrationTest(ref fpc_pixel_calibration_config_t pixelCalibrationConfig, fpc_product_type_t productType);

        void PixelCalibrationTest(IntPtr pixelCalibrationImage, ref fpc_pixel_calibration_config_t config,
           ref fpc_pixel_calibration_result_t result);
    }
}
