/*
 * Wraps the native prodtestlib test functions through P/Invoke and exposes them as
 * IProductionTestLibrary instance methods. Each public method calls one native function and passes
 * structs by ref or out so the native side can fill them in. It turns any status other than FPC_OK
 * into a System.Exception whose message carries the status name. Structs go in and come back
 * through the marshaller, while images and buffers stay unmanaged and are passed as raw pointers
 * that the caller must keep valid for the call. The overloads that take an IFpcBitmap lock it and
 * reuse the pointer overloads.
 */
using System;
using System.Runtime.InteropServices;
using FpcCCore;
using FpcCCore.Imaging;
using FpcCCore.Imaging.Interface;
using ProdTestLibNet.Enums;
using ProdTestLibNet.Interface;
using ProdTestLibNet.Struct;

namespace ProdTestLibNet
{
    public class ProductionTestLibrary : IProductionTestLibrary
    {
        private IProductionTestLibrary _productionTestLibraryImplementation;
        /// <summary>
        /// DllImport resolves this base name with the platform's usual naming, for example
        /// prodtestlib.dll on Windows or libprodtestlib.so on Linux.
        /// </summary>
        private const string ProdTestLibNative = "prodtestlib";
        #region Native methods

        /// <summary>
        /// Every import uses Cdecl and returns the native status as fpc_error_code, so the native
        /// signatures and enum values must match these declarations exactly.
        /// </summary>
        [DllImport(ProdTestLibNative, CallingConvention = CallingConvention.Cdecl)]
        private static extern fpc_error_code init_checkerboard_test(out fpc_checkerboard_config_t checkerboardConfig,
            fpc_product_type_t product_type, ushort hwid);

        /// <summary>
        /// The dead-pixel list is a pointer rather than a ref so that null can be passed; this
        /// needs unsafe code enabled in the project.
        /// </summary>
        [DllImport(ProdTestLibNative, CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe fpc_error_code checkerboard_test(
            IntPtr image,
            fpc_checkerboard_t select_test,
            ref fpc_checkerboard_config_t cb_config,
            out fpc_checkerboard_result_t cb_result,
            dead_pixels_info_t* dead_pixels_list);

        [DllImport(ProdTestLibNative, CallingConvention = CallingConvention.Cdecl)]
        private static extern fpc_error_code checkerboard_combined_test(IntPtr image, IntPtr image_inverted,
            ref dead_pixels_info_t dead_pixels_list, ushort dead_pixels_list_size,
            ref fpc_checkerboard_config_t cb_config,
            out fpc_checkerboard_result_t cb_result, out fpc_checkerboard_result_t cb_result_inverted);

        [DllImport(ProdTestLibNative, CallingConvention = CallingConvention.Cdecl)]
        private static extern fpc_error_code init_image_quality_test(out fpc_imagequality_config_t iq_config,
            fpc_product_type_t product_type);

        [DllImport(ProdTestLibNative, CallingConvention = CallingConvention.Cdecl)]
        private static extern fpc_error_code prod_test_image_quality(IntPtr pImage,
            ref fpc_imagequality_config_t iq_config, out fpc_imagequality_result_t iq_result);

        /// <summary>
        /// pxl_ctrl_info is passed by value here, so the native function works on a copy.
        /// </summary>
        [DllImport(ProdTestLibNative, CallingConvention = CallingConvention.Cdecl)]
        private static extern fpc_error_code calculate_capacitance(IntPtr white_image,
            IntPtr painted_image,
            fpc_companion_chip_type_t companion_type,
            fpc_pxl_ctrl_info_t pxl_ctrl_info,
            int image_size,
            out fpc_capacitance_result_t capacitanceResult);

        [DllImport(ProdTestLibNative, CallingConvention = CallingConvention.Cdecl)]
        private static extern fpc_error_code init_blob_test(out fpc_blob_config_t config);

        [DllImport(ProdTestLibNative, CallingConvention = CallingConvention.Cdecl)]
        private static extern fpc_error_code calculate_blob(
            IntPtr capacitance_float,
            uint width, uint height,
            ref fpc_blob_config_t config, ref fpc_blob_result_t result,
            ref dead_pixels_info_t dead_pixel_info);

        /// <summary>
        /// Both pointers are passed straight through; the buffer sizes are known only to the caller
        /// and the native code, and n_adc_group_count is the only count given.
        /// </summary>
        [DllImport(ProdTestLibNative, CallingConvention = CallingConvention.Cdecl)]
        private static extern fpc_error_code adc_test(
            IntPtr bweDataPtr,
            fpc_product_type_t productType,
            ushort hwid,
            uint n_adc_group_count,
            IntPtr adcTestErrorPtr);

        [DllImport(ProdTestLibNative, CallingConvention = CallingConvention.Cdecl)]
        private static extern fpc_error_code init_reset_pixel_test(ref reset_pixel_config_t config);

        /// <summary>
        /// The native parameter order is image, dead-pixel info, config, result, which differs from
        /// the order of the public ResetPixelTest.
        /// </summary>
        [DllImport(ProdTestLibNative, CallingConvention = CallingConvention.Cdecl)]
        private static extern fpc_error_code reset_pixel_test(IntPtr image,
            ref dead_pixels_info_t dead_pixels_list, ref reset_pixel_config_t config, ref reset_pixels_result_t result);

        [DllImport(ProdTestLibNative, CallingConvention = CallingConvention.Cdecl)]
        private static extern fpc_error_code init_gradient_checkerboard_test(out fpc_gradient_checkerboard_config_t config,
            fpc_product_type_t product_type, ushort hwid);

        /// <summary>
        /// Unlike checkerboard_test, the dead-pixel info here is a ref and cannot be null, so
        /// callers without a list must still pass a struct.
        /// </summary>
        [DllImport(ProdTestLibNative, CallingConvention = CallingConvention.Cdecl)]
        private static extern fpc_error_code gradient_checkerboard_test(
           IntPtr image,
           fpc_checkerboard_t select_test,
           ref fpc_gradient_checkerboard_config_t config,
           out fpc_gradient_checkerboard_result_t result,
           ref dead_pixels_info_t dead_pixels_list);

        /// <summary>
        /// Takes the config by ref, not out, so the public wrapper needs an assigned struct from
        /// its caller.
        /// </summary>
        [DllImport(ProdTestLibNative, CallingConvention = CallingConvention.Cdecl)]
        private static extern fpc_error_code init_pixel_calibration_test(ref fpc_pixel_calibration_config_t config, fpc_product_type_t product_type);

        [DllImport(ProdTestLibNative, CallingConvention = CallingConvention.Cdecl)]
        private static extern fpc_error_code pixel_calibration_test(IntPtr image,
           ref fpc_pixel_calibration_config_t config,
           ref fpc_pixel_calibration_result_t result);

        #endregion

        #region Public netbindings

        /// <summary>
        /// Like the other native wrappers here, it calls native code, compares the status with
        /// FPC_OK and throws otherwise. Enum formatting puts the member name in the message, so
        /// status 2 gives "Could not init checkerboard (FPC_UNDEFINED_SENSOR)"; a value with no
        /// member appears as its number.
        /// </summary>
        public void InitCheckerBoardTest(
            out fpc_checkerboard_config_t cbConfig, fpc_product_type_t product_type, ushort hwid)
        {

            var rc = init_checkerboard_test(out cbConfig, product_type, hwid);

            if (rc != fpc_error_code.FPC_OK)
                throw new Exception("Could not init checkerboard (" + rc + ")");
        }

        /// <summary>
        /// The lock is held only while the pointer overload runs, and the using block disposes it
        /// even if that call throws.
        /// </summary>
        public void CheckerBoardTest(IFpcBitmap fpcBitmap, fpc_checkerboard_t selectTest,
            ref fpc_checkerboard_config_t cbConfig, out fpc_checkerboard_result_t cbResult)
        {
            using (var img = new FpcImageLock(fpcBitmap))
            {
                CheckerBoardTest(img.FpcImage.buffer, selectTest, ref cbConfig, out cbResult);
            }
        }

        /// <summary>
        /// Passes null for the dead-pixel list, so this overload never gives the native test any
        /// dead pixels.
        /// </summary>
        public unsafe void CheckerBoardTest(IntPtr image, fpc_checkerboard_t selectTest,
            ref fpc_checkerboard_config_t cbConfig, out fpc_checkerboard_result_t cbResult)
        {
            var rc = checkerboard_test(
                image, selectTest, ref cbConfig, out cbResult, null);

            if (rc != fpc_error_code.FPC_OK)
                throw new Exception("Could not analyze checkerboard (" + rc + ")");
        }

        /// <summary>
        /// Both images go to one native call that fills both results and returns a single status,
        /// so the pair produces one exception message.
        /// </summary>
        public void CheckerboardCombinedTest(IntPtr checkerboardImage, IntPtr invertedCheckerboardImage,
           ref dead_pixels_info_t deadPixelInfo, ushort deadPixelListSize,
           ref fpc_checkerboard_config_t cbConfig, out fpc_checkerboard_result_t cbResult, out fpc_checkerboard_result_t cbInvertedResult)
        {

            var rc = checkerboard_combined_test(
                checkerboardImage, invertedCheckerboardImage, ref deadPixelInfo, deadPixelListSize, ref cbConfig, out cbResult, out cbInvertedResult);

            if (rc != fpc_error_code.FPC_OK)
                throw new Exception("Could not analyze checkerboard (" + rc + ")");
        }

        /// <summary>
        /// The message here puts two newlines before the status, unlike the other wrappers.
        /// </summary>
        public void InitImageQualityTest(out fpc_imagequality_config_t iqConfig, fpc_product_type_t productType)

        {
            var rc = init_image_quality_test(out iqConfig, productType);

            if (rc != fpc_error_code.FPC_OK)
                throw new Exception("Could not init image quality test:\n\n (" + rc + ")");
        }

        public void ProdTestImageQuality(IntPtr pImage, ref fpc_imagequality_config_t iq_config,
            out fpc_imagequality_result_t iq_result)

        {
            var rc = prod_test_image_quality(pImage, ref iq_config, out iq_result);

            if (rc != fpc_error_code.FPC_OK)
                throw new Exception("Could not run image quality test (" + rc + ")");

        }

        /// <summary>
        /// The caller's ref struct is copied into the by-value native parameter, so the caller's
        /// struct is never updated by this call.
        /// </summary>
        public void CalculateCapacitance(IntPtr white_image, IntPtr painted_image,
            fpc_companion_chip_type_t companion_type, ref fpc_pxl_ctrl_info_t pxl_ctrl_info,
            int image_size, out fpc_capacitance_result_t capacitanceResult)
        {
            var rc = calculate_capacitance(white_image, painted_image, companion_type, pxl_ctrl_info, image_size,
                out capacitanceResult);

            if (rc != fpc_error_code.FPC_OK)
                throw new Exception("Could not calculate capacitance (" + rc + ")");
        }

        public void InitBlobTest(out fpc_blob_config_t config)
        {
            var rc = init_blob_test(out config);

            if (rc != fpc_error_code.FPC_OK)
                throw new Exception("Could not init blob test (" + rc + ")");
        }

        /// <summary>
        /// All three structs are ref, so the native code can both read and update config, result
        /// and deadPixelsInfo.
        /// </summary>
        public void CalculateBlob(IntPtr capacitanceFloat,
            uint width, uint height, ref fpc_blob_config_t config, ref fpc_blob_result_t result,
            ref dead_pixels_info_t deadPixelsInfo)
        {
            var rc = calculate_blob(
                capacitanceFloat, width, height,
                ref config, ref result, ref deadPixelsInfo);

            if (rc != fpc_error_code.FPC_OK)
                throw new Exception("Could not calculate blob(" + rc + ")");
        }

        /// <summary>
        /// Any status other than FPC_OK, including FPC_ADC_CRITERIA_FAILED, throws; the wrapper
        /// itself reads nothing from adcTestErrorPtr.
        /// </summary>
        public void AdcTest(IntPtr bweDataPtr, fpc_product_type_t productType, ushort hwid, uint adc_count,
            IntPtr adcTestErrorPtr)
        {
            var rc = adc_test(bweDataPtr, productType, hwid, adc_count, adcTestErrorPtr);

            if (rc != fpc_error_code.FPC_OK)
                throw new Exception("ADC Test failed (" + rc + ")");
        }

        /// <summary>
        /// Unlike most Init methods, the config is ref, so the caller supplies the struct and the
        /// native initializer updates it in place.
        /// </summary>
        public void InitResetPixelTest(ref reset_pixel_config_t resetPixelConfig)
        {
            var rc = init_reset_pixel_test(ref resetPixelConfig);
            if (rc != fpc_error_code.FPC_OK)
                throw new Exception("Could not init reset pixel test (" + rc + ")");
        }

        public void ResetPixelTest(IntPtr resetPixelImage,
           ref reset_pixel_config_t config,
           ref reset_pixels_result_t result,
           ref dead_pixels_info_t deadPixelsInfo)
        {
            // Arguments are reordered to the native order, with deadPixelsInfo second.
            var rc = reset_pixel_test(
              resetPixelImage,
              ref deadPixelsInfo,
              ref config, ref result);

            if (rc != fpc_error_code.FPC_OK)
                throw new Exception("Could not run reset pixel test (" + rc + ")");
        }

        public void InitGradientCheckerBoardTest(out fpc_gradient_checkerboard_config_t cbConfig, fpc_product_type_t product_type, ushort hwid)
        {
            var rc = init_gradient_checkerboard_test(out cbConfig, product_type, hwid);

            if (rc != fpc_error_code.FPC_OK)
                throw new Exception("Could not init gradient checkerboard (" + rc + ")");
        }

        /// <summary>
        /// Bitmap form: locks the image and forwards its buffer to the pointer overload without a
        /// dead-pixel list.
        /// </summary>
        public void GradientCheckerBoardTest(IFpcBitmap fpcBitmap, fpc_checkerboard_t selectTest,
            ref fpc_gradient_checkerboard_config_t config, out fpc_gradient_checkerboard_result_t result)
        {
            using (var img = new FpcImageLock(fpcBitmap))
            {
                GradientCheckerBoardTest(img.FpcImage.buffer, selectTest, ref config, out result);
            }
        }

        public void GradientCheckerBoardTest(IntPtr image, fpc_checkerboard_t selectTest, 
            ref fpc_gradient_checkerboard_config_t config, out fpc_gradient_checkerboard_result_t result)
        {
            // Builds an empty dead-pixel struct (zero list pointer, zero sizes, not initialized)
            // because the native call takes it by ref and cannot receive null.
            var deadPixelsInfo = new dead_pixels_info_t {dead_pixels_index_list = IntPtr.Zero, is_initialized = 0, list_max_size = 0, num_dead_pixels = 0};
            var rc = gradient_checkerboard_test(
                image, selectTest, ref config, out result, ref deadPixelsInfo);

            if (rc != fpc_error_code.FPC_OK)
                throw new Exception("Could not analyze gradient checkerboard (" + rc + ")");
        } 

        /// <summary>
        /// Same native call as above but with the caller's dead-pixel struct, which the native side
        /// can update through the ref.
        /// </summary>
        public void GradientCheckerBoardTest(IntPtr image, fpc_checkerboard_t selectTest, ref fpc_gradient_checkerboard_config_t config,
            out fpc_gradient_checkerboard_result_t result, ref dead_pixels_info_t deadPixelsInfo)
        {
            var rc = gradient_checkerboard_test(
                image, selectTest, ref config, out result, ref deadPixelsInfo);

            if (rc != fpc_error_code.FPC_OK)
                throw new Exception("Could not analyze gradient checkerboard (" + rc + ")");
        }

        /// <summary>
        /// The config is ref, so the caller must assign it first; the native initializer then fills
        /// it for productType.
        /// </summary>
        public void InitPixelCalibrationTest(ref fpc_pixel_calibration_config_t pixelCalibrationConfig, fpc_product_type_t productType)
        {
            var rc = init_pixel_calibration_test(ref pixelCalibrationConfig, productType);
            if (rc != fpc_error_code.FPC_OK)
                throw new Exception("Could not init pixel calibration test (" + rc + ")");
        }

        public void PixelCalibrationTest(IntPtr pixelCalibrationImage, ref fpc_pixel_calibration_config_t config, 
            ref fpc_pixel_calibration_result_t result)
        {
            // result is ref rather than out, so the caller must assign it before the call.
            var rc = pixel_calibration_test(pixelCalibrationImage, ref config, ref result);

            if (rc != fpc_error_code.FPC_OK)
                throw new Exception("Could not calibrate pixels (" + rc + ")");
        }

        #endregion
    }
}
