/*
 * Keeps an older static entry point working by forwarding each static method, with the same
 * arguments, to one shared ProductionTestLibrary instance. The methods add no checks of their own,
 * so the exceptions thrown on non-OK native status codes reach static callers unchanged. Every
 * method carries Obsolete without the error flag, so calls still compile but produce a warning
 * that points to the instance class.
 */
using System;
using FpcCCore;
using ProdTestLibNet.Enums;
using ProdTestLibNet.Struct;

namespace ProdTestLibNet
{
    public static class ProdTestLib
    {
        /// <summary>
        /// Created once, when the static class is first used, and reused by every static call.
        /// </summary>
        private static readonly ProductionTestLibrary ProductionTest = new ProductionTestLibrary();
        #region Public netbindings

        [Obsolete("static method Deprecated, use nonstatic version instead (ProductionTestLibrary), 2016-01-04")]
        public static void InitCheckerBoardTest(
            out fpc_checkerboard_config_t cbConfig, fpc_product_type_t product_type, ushort hwid)
        {
            ProductionTest.InitCheckerBoardTest(out cbConfig, product_type, hwid);
        }

        [Obsolete("static method Deprecated, use nonstatic version instead (ProductionTestLibrary), 2016-01-04")]
        public static void CheckerBoardTest(IntPtr image, fpc_checkerboard_t selectTest,
            ref fpc_checkerboard_config_t cbConfig, out fpc_checkerboard_result_t cbResult)
        {
            // Goes to the IntPtr overload, which passes no dead-pixel list to the native test.
            ProductionTest.CheckerBoardTest(image, selectTest, ref cbConfig, out cbResult);
        }

        [Obsolete("static method Deprecated, use nonstatic version instead (ProductionTestLibrary), 2016-01-04")]
        public static void InitImageQualityTest(out fpc_imagequality_config_t iqConfig, fpc_product_type_t productType)
        {
            ProductionTest.InitImageQualityTest(out iqConfig, productType);
        }

        [Obsolete("static method Deprecated, use nonstatic version instead (ProductionTestLibrary), 2016-01-04")]
        public static void ProdTestImageQuality(IntPtr pImage, ref fpc_imagequality_config_t iq_config,
            out fpc_imagequality_result_t iq_result)
        {
            ProductionTest.ProdTestImageQuality(pImage, ref iq_config, out iq_result);
        }

        [Obsolete("static method Deprecated, use nonstatic version instead (ProductionTestLibrary), 2016-01-04")]
        public static void CalculateCapacitance(IntPtr white_image, IntPtr painted_image,
            fpc_companion_chip_type_t companion_type, ref fpc_pxl_ctrl_info_t pxl_ctrl_info,
            int image_size, out fpc_capacitance_result_t capacitanceResult)
        {
            // pxl_ctrl_info is taken by ref here and in the instance method, but the native call
            // receives it by value, so nothing the native code does to it reaches the caller's
            // struct.
            ProductionTest.CalculateCapacitance(white_image, painted_image, companion_type, ref pxl_ctrl_info, image_size,
                out capacitanceResult);
        }

        [Obsolete("static method Deprecated, use nonstatic version instead (ProductionTestLibrary), 2016-01-04")]
        public static void InitBlobTest(out fpc_blob_config_t config)
        {
            ProductionTest.InitBlobTest(out config);
        }

        [Obsolete("static method Deprecated, use nonstatic version instead (ProductionTestLibrary), 2016-01-04")]
        public static void CalculateBlob(IntPtr capacitance_float,
            uint width, uint height, ref fpc_blob_config_t config, ref fpc_blob_result_t result,
            ref dead_pixels_info_t deadPixelsInfo)
        {
            // Forwards all three ref structs, so any native changes to config, result and
            // deadPixelsInfo are visible to the caller afterwards.
            ProductionTest.CalculateBlob(capacitance_float, width, height, ref config, ref result, ref deadPixelsInfo);
        }

        [Obsolete("static method Deprecated, use nonstatic version instead (ProductionTestLibrary), 2016-01-04")]
        public static void AdcTest(IntPtr bweDataPtr, fpc_product_type_t productType, ushort hwid, uint adcCount,
            IntPtr adcTestErrorPtr)
        {
            // The ADC buffers are raw pointers; neither this method nor the instance method it
            // calls allocates or frees them.
            ProductionTest.AdcTest(bweDataPtr, productType, hwid, adcCount, adcTestErrorPtr);
        }

        [Obsolete("static method Deprecated, use nonstatic version instead (ProductionTestLibrary), 2016-01-04")]
        public static void InitResetPixelTest(ref reset_pixel_config_t resetPixelConfig)
        {
            // The config is passed by ref, so the caller must assign it before calling and gets
            // back whatever the native initializer writes into it.
            ProductionTest.InitResetPixelTest(ref resetPixelConfig);
        }

        [Obsolete("static method Deprecated, use nonstatic version instead (ProductionTestLibrary), 2016-01-04")]
        public static void ResetPixelTest(IntPtr resetPixelImage,
            ref reset_pixel_config_t config,
            ref reset_pixels_result_t result,
            ref dead_pixels_info_t deadPixelsInfo)
        {
            // Arguments are forwarded in this order; the instance method reorders them to the
            // native order, which puts the dead-pixel info second.
            ProductionTest.ResetPixelTest(resetPixelImage, ref config, ref result, ref deadPixelsInfo);
        }

        [Obsolete("static method Deprecated, use nonstatic version instead (ProductionTestLibrary), 2016-01-04")]
        public static void InitGradientCheckerBoardTest(out fpc_gradient_checkerboard_config_t cbConfig, fpc_product_type_t product_type, ushort hwid)
        {
            ProductionTest.InitGradientCheckerBoardTest(out cbConfig, product_type, hwid);
        }

        [Obsolete("static method Deprecated, use nonstatic version instead (ProductionTestLibrary), 2016-01-04")]
        public static void GradientCheckerBoardTest(IntPtr image, fpc_checkerboard_t selectTest,
            ref fpc_gradient_checkerboard_config_t config, out fpc_gradient_checkerboard_result_t result)
        {
            // Uses the overload that builds an empty dead-pixel struct, so no dead pixels are
            // given to the native test.
            ProductionTest.GradientCheckerBoardTest(image, selectTest, ref config, out result);
        }


        #endregion
    }
}
