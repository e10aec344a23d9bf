/*
 * Stand-in for the native production test library `prodtestlib`, which can't be had here.
 * It exports the entry points that ProductionTestLibrary declares and computes its results
 * from the images it is given. It models one sensor: 16 x 16 pixels, 8 bits each, row-major.
 * Structs are laid out as the C# declarations marshal them (src/NetStructWrapper.cs,
 * src/Struct/StructProdTestLib.cs, FpcCCore's dead_pixels_info_t).
 * adc_test's BWE data are n_adc_group_count groups of 8 float readings, group after group:
 * the reading of ADC a in group g is at g x 8 + a.
 */
#include <math.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

/* fpc_error_code, in the order of src/Enums/Enums.cs */
enum {
    FPC_OK = 0, FPC_PT_GENERAL_ERROR, FPC_UNDEFINED_SENSOR, FPC_WRONG_CHECKERBOARD_TYPE,
    FPC_IMAGE_QUALITY_SETTINGS_NOT_FOUND, FPC_INVALID_NUMBER_OF_LINES, FPC_IMAGE_QUALITY_ISSUE,
    FPC_PROBE_OUT_OF_RANGE, FPC_INCORRECT_VALUE, FPC_ADC_CRITERIA_FAILED,
    FPC_INPUT_PARAMETER_IS_NULL, FPC_PT_MALLOC_FAIL, FPC_PT_WRONG_INPUT_PARAMETER,
    FPC_PT_PIXEL_POSITION_OUTSIDE_MASKED_IMAGE
};

/* fpc_checkerboard_error_type_t */
enum {
    FPC_TYPE1_MEDIAN_ERROR = 1 << 0, FPC_TYPE2_MEDIAN_ERROR = 1 << 1,
    FPC_NBR_DEAD_PIXEL_ERROR = 1 << 2, FPC_NBR_DEAD_PIXEL_FD_ERROR = 1 << 3,
    FPC_HISTOGRAM_MEDIAN_ERROR = 1 << 4
};

/* fpc_checkerboard_t */
enum {
    FPC_IMAGE_TEST_CHESS = 3, FPC_IMAGE_TEST_CHESS_INV = 4,
    FPC_IMAGE_TEST_WHITE = 5, FPC_IMAGE_TEST_BLACK = 6
};

#define FPC_PRODUCT_TYPE_UNDEFINED 0
#define FPC_COMPANION_CHIP_UNDEFINED 0
#define COMPANION_CHIP_VDD_TX 3.3 /* the modelled companion chip's TX supply, volts */
#define SENSOR_HEIGHT 16
#define SENSOR_WIDTH 16
#define MAX_SIDE 256

typedef struct {
    uint16_t *dead_pixels_index_list;
    int32_t is_initialized;
    uint16_t list_max_size;
    uint16_t num_dead_pixels;
} dead_pixels_info_t;

/* The fields that fpc_checkerboard_config_t and fpc_gradient_checkerboard_config_t begin with. */
typedef struct {
    uint32_t area_height, area_width, pixel_count;
    uint32_t sub_area_height, sub_area_width, sub_area_nbr_rows, sub_area_nbr_cols;
    uint8_t sub_areas_row[4], sub_areas_col[4]; /* start row and column of each sub-area */
    uint32_t max_deviation, pixel_errors_upper_limit, sub_areas_errors_upper_limit;
} cb_geometry_t;

/* A median window: CB_/ICB_ typeN_median_min and _max. */
typedef struct { uint32_t min, max; } median_window_t;

typedef struct {
    cb_geometry_t g;
    median_window_t window[2][2]; /* [CB, ICB][type1, type2] */
} fpc_checkerboard_config_t;

typedef struct {
    cb_geometry_t g;
    uint32_t histogram_slot_length; /* rows per slot */
    median_window_t window[2][2];
    uint8_t histogram_deviation;
} fpc_gradient_checkerboard_config_t;

typedef struct {
    uint32_t pixel_errors, sub_area_errors;
    uint32_t type1_median, type2_median, type1_mean, type2_mean;
    uint32_t type1_deviation_max, type2_deviation_max;
    uint32_t result;
    uint8_t pass;
    uint8_t pixel_errors_per_row[256];
    uint8_t pixel_errors_per_col[256];
} fpc_checkerboard_result_t;

typedef struct {
    uint32_t pixel_errors, sub_area_errors, type1_deviation_max, type2_deviation_max;
    uint8_t type1_min_histogram_median, type2_min_histogram_median;
    uint8_t type1_max_histogram_median, type2_max_histogram_median;
    uint32_t result;
    uint8_t pass;
} fpc_gradient_checkerboard_result_t;

/* Adds a pixel index to a dead pixel list once, up to capacity entries. */
static void dead_pixel_add(dead_pixels_info_t *list, uint32_t capacity, uint32_t index)
{
    uint32_t i;
    if (!list)
        return;
    for (i = 0; i < list->num_dead_pixels; i++)
        if (list->dead_pixels_index_list[i] == index)
            return;
    if (list->num_dead_pixels < capacity)
        list->dead_pixels_index_list[list->num_dead_pixels++] = (uint16_t)index;
}

/* *list is the given list emptied, or NULL where none is given or it is not in use. */
static int dead_pixel_list(dead_pixels_info_t *given, dead_pixels_info_t **list)
{
    *list = NULL;
    if (!given || !given->is_initialized)
        return FPC_OK;
    if (!given->dead_pixels_index_list)
        return FPC_INPUT_PARAMETER_IS_NULL;
    given->num_dead_pixels = 0;
    *list = given;
    return FPC_OK;
}

/* Median of the values counted in hist, n of them. */
static uint32_t hist_median(const uint32_t hist[256], uint32_t n)
{
    uint32_t v, seen = 0;
    for (v = 0; v < 256; v++) {
        seen += hist[v];
        if (seen > n / 2)
            return v;
    }
    return 0;
}

/* The median windows that select_test checks, or NULL for WHITE and BLACK; -1 when unknown. */
static int median_windows(int select_test, median_window_t window[2][2], median_window_t **out)
{
    switch (select_test) {
    case FPC_IMAGE_TEST_CHESS: *out = window[0]; return 0;
    case FPC_IMAGE_TEST_CHESS_INV: *out = window[1]; return 0;
    case FPC_IMAGE_TEST_WHITE:
    case FPC_IMAGE_TEST_BLACK: *out = NULL; return 0;
    default: return -1;
    }
}

/* TYPE1 or TYPE2_MEDIAN_ERROR for a median outside its type's window. */
static uint32_t median_flags(const median_window_t *window, uint32_t type, uint32_t median)
{
    if (!window || (median >= window[type].min && median <= window[type].max))
        return 0;
    return type == 0 ? FPC_TYPE1_MEDIAN_ERROR : FPC_TYPE2_MEDIAN_ERROR;
}

/* Pixel (r, c) is type1 (0) where r + c is even, type2 (1) otherwise. */
#define PIXEL_TYPE(r, c) (((r) + (c)) & 1u)

typedef struct {
    uint32_t slots;
    uint32_t median[2][MAX_SIDE]; /* per type, per slot of rows */
    uint32_t mean[2], deviation_max[2];
    uint32_t pixel_errors, sub_area_errors;
    uint32_t flags; /* median flags of every slot and the dead pixel flags */
    uint8_t errors_per_row[MAX_SIDE], errors_per_col[MAX_SIDE];
} cb_analysis_t;

/*
 * The checkerboard computation: each type's median per slot of slot_length rows, checked
 * against select_test's window, each pixel's deviation from its type's median in its slot, the
 * pixel errors (deviation above max_deviation), the sub-areas holding one, and the dead pixel
 * flags.
 */
static int cb_analyse(const uint8_t *image, int select_test, median_window_t windows[2][2],
                      const cb_geometry_t *g, uint32_t slot_length,
                      cb_analysis_t *a, dead_pixels_info_t *list, uint32_t capacity)
{
    median_window_t *window;
    uint32_t r, c, t, s, k, h = g->area_height, w = g->area_width;
    uint64_t sum[2] = {0, 0};
    uint32_t n_all[2] = {0, 0};
    uint8_t *is_error;

    if (!image)
        return FPC_INPUT_PARAMETER_IS_NULL;
    if (median_windows(select_test, windows, &window) < 0)
        return FPC_WRONG_CHECKERBOARD_TYPE;
    if (h == 0 || w == 0 || h > MAX_SIDE || w > MAX_SIDE || slot_length == 0)
        return FPC_PT_WRONG_INPUT_PARAMETER;
    is_error = calloc((size_t)h * w, 1);
    if (!is_error)
        return FPC_PT_MALLOC_FAIL;
    memset(a, 0, sizeof *a);
    a->slots = (h + slot_length - 1) / slot_length;
    for (s = 0; s < a->slots; s++) {
        uint32_t hist[2][256], n[2] = {0, 0};
        memset(hist, 0, sizeof hist);
        for (r = s * slot_length; r < h && r < (s + 1) * slot_length; r++)
            for (c = 0; c < w; c++) {
                t = PIXEL_TYPE(r, c);
                hist[t][image[r * w + c]]++;
                n[t]++;
                sum[t] += image[r * w + c];
            }
        for (t = 0; t < 2; t++) {
            a->median[t][s] = hist_median(hist[t], n[t]);
            a->flags |= median_flags(window, t, a->median[t][s]);
            n_all[t] += n[t];
        }
    }
    for (t = 0; t < 2; t++)
        a->mean[t] = n_all[t] ? (uint32_t)(sum[t] / n_all[t]) : 0;

    for (r = 0; r < h; r++)
        for (c = 0; c < w; c++) {
            uint32_t median = a->median[PIXEL_TYPE(r, c)][r / slot_length];
            uint32_t p = image[r * w + c];
            uint32_t deviation = p > median ? p - median : median - p;
            t = PIXEL_TYPE(r, c);
            if (deviation > a->deviation_max[t])
                a->deviation_max[t] = deviation;
            if (deviation <= g->max_deviation)
                continue;
            is_error[r * w + c] = 1;
            a->pixel_errors++;
            if (a->errors_per_row[r] < 255)
                a->errors_per_row[r]++;
            if (a->errors_per_col[c] < 255)
                a->errors_per_col[c]++;
            dead_pixel_add(list, capacity, r * w + c);
        }

    for (k = 0; k < g->sub_area_nbr_rows * g->sub_area_nbr_cols && k < 4; k++) {
        int found = 0;
        for (r = g->sub_areas_row[k]; r < h && r < g->sub_areas_row[k] + g->sub_area_height && !found; r++)
            for (c = g->sub_areas_col[k]; c < w && c < g->sub_areas_col[k] + g->sub_area_width && !found; c++)
                found = is_error[r * w + c];
        a->sub_area_errors += found;
    }
    free(is_error);

    if (a->pixel_errors > g->pixel_errors_upper_limit)
        a->flags |= FPC_NBR_DEAD_PIXEL_ERROR;
    if (a->sub_area_errors > g->sub_areas_errors_upper_limit)
        a->flags |= FPC_NBR_DEAD_PIXEL_FD_ERROR;
    return FPC_OK;
}

/* Zeroes a config; undefined_code where the product is undefined. */
static int init_config(void *config, size_t size, int product_type, int undefined_code)
{
    if (!config)
        return FPC_INPUT_PARAMETER_IS_NULL;
    memset(config, 0, size);
    return product_type == FPC_PRODUCT_TYPE_UNDEFINED ? undefined_code : FPC_OK;
}

/* The modelled sensor's geometry, 2 x 2 sub-areas, and its default limits. */
static void init_geometry(cb_geometry_t *g)
{
    uint32_t k;
    g->area_height = SENSOR_HEIGHT;
    g->area_width = SENSOR_WIDTH;
    g->pixel_count = SENSOR_HEIGHT * SENSOR_WIDTH;
    g->sub_area_nbr_rows = 2;
    g->sub_area_nbr_cols = 2;
    g->sub_area_height = SENSOR_HEIGHT / 2;
    g->sub_area_width = SENSOR_WIDTH / 2;
    for (k = 0; k < 4; k++) {
        g->sub_areas_row[k] = (uint8_t)(k / 2 * g->sub_area_height);
        g->sub_areas_col[k] = (uint8_t)(k % 2 * g->sub_area_width);
    }
    g->max_deviation = 40;
    g->pixel_errors_upper_limit = 2;
    g->sub_areas_errors_upper_limit = 1;
}

/* CB_: type1 dark, type2 bright; ICB_ the other way round. */
static void init_windows(median_window_t window[2][2])
{
    const median_window_t dark = {0, 80}, bright = {170, 255};
    window[0][0] = dark;
    window[0][1] = bright;
    window[1][0] = bright;
    window[1][1] = dark;
}

int init_checkerboard_test(fpc_checkerboard_config_t *config, int product_type, uint16_t hwid)
{
    int rc = init_config(config, sizeof *config, product_type, FPC_UNDEFINED_SENSOR);
    (void)hwid;
    if (rc != FPC_OK)
        return rc;
    init_geometry(&config->g);
    init_windows(config->window);
    return FPC_OK;
}

/* checkerboard_test's computation, the dead pixel list already chosen. */
static int cb_test(const uint8_t *image, int select_test, fpc_checkerboard_config_t *config,
                   fpc_checkerboard_result_t *result, dead_pixels_info_t *list, uint32_t capacity)
{
    cb_analysis_t a;
    int rc;

    if (!config || !result)
        return FPC_INPUT_PARAMETER_IS_NULL;
    memset(result, 0, sizeof *result);
    rc = cb_analyse(image, select_test, config->window, &config->g, config->g.area_height, &a,
                    list, capacity);
    if (rc != FPC_OK)
        return rc;
    result->pixel_errors = a.pixel_errors;
    result->sub_area_errors = a.sub_area_errors;
    result->type1_median = a.median[0][0];
    result->type2_median = a.median[1][0];
    result->type1_mean = a.mean[0];
    result->type2_mean = a.mean[1];
    result->type1_deviation_max = a.deviation_max[0];
    result->type2_deviation_max = a.deviation_max[1];
    result->result = a.flags;
    result->pass = result->result == 0;
    memcpy(result->pixel_errors_per_row, a.errors_per_row, sizeof a.errors_per_row);
    memcpy(result->pixel_errors_per_col, a.errors_per_col, sizeof a.errors_per_col);
    return FPC_OK;
}

int checkerboard_test(const uint8_t *image, int select_test, fpc_checkerboard_config_t *config,
                      fpc_checkerboard_result_t *result, dead_pixels_info_t *dead_pixels_list)
{
    dead_pixels_info_t *list;
    int rc = dead_pixel_list(dead_pixels_list, &list);
    if (rc != FPC_OK)
        return rc;
    return cb_test(image, select_test, config, result, list, list ? list->list_max_size : 0);
}

/* The first image is tested as CHESS, the second as CHESS_INV; the list gets both's errors. */
int checkerboard_combined_test(const uint8_t *image, const uint8_t *image_inverted,
                               dead_pixels_info_t *dead_pixels_list, uint16_t dead_pixels_list_size,
                               fpc_checkerboard_config_t *config, fpc_checkerboard_result_t *result,
                               fpc_checkerboard_result_t *result_inverted)
{
    int rc;
    if (!dead_pixels_list || !dead_pixels_list->dead_pixels_index_list)
        return FPC_INPUT_PARAMETER_IS_NULL;
    dead_pixels_list->num_dead_pixels = 0;
    rc = cb_test(image, FPC_IMAGE_TEST_CHESS, config, result, dead_pixels_list, dead_pixels_list_size);
    if (rc != FPC_OK)
        return rc;
    return cb_test(image_inverted, FPC_IMAGE_TEST_CHESS_INV, config, result_inverted,
                   dead_pixels_list, dead_pixels_list_size);
}

int init_gradient_checkerboard_test(fpc_gradient_checkerboard_config_t *config, int product_type,
                                    uint16_t hwid)
{
    int rc = init_config(config, sizeof *config, product_type, FPC_UNDEFINED_SENSOR);
    (void)hwid;
    if (rc != FPC_OK)
        return rc;
    init_geometry(&config->g);
    init_windows(config->window);
    config->histogram_slot_length = 4;
    config->histogram_deviation = 40;
    return FPC_OK;
}

/* As checkerboard_test, with each type's median taken per slot of histogram_slot_length rows. */
int gradient_checkerboard_test(const uint8_t *image, int select_test,
                               fpc_gradient_checkerboard_config_t *config,
                               fpc_gradient_checkerboard_result_t *result,
                               dead_pixels_info_t *dead_pixels_list)
{
    cb_analysis_t a;
    dead_pixels_info_t *list;
    uint32_t t, s, lowest[2], highest[2];
    int rc;

    if (!config || !result)
        return FPC_INPUT_PARAMETER_IS_NULL;
    memset(result, 0, sizeof *result);
    rc = dead_pixel_list(dead_pixels_list, &list);
    if (rc == FPC_OK)
        rc = cb_analyse(image, select_test, config->window, &config->g,
                        config->histogram_slot_length, &a, list, list ? list->list_max_size : 0);
    if (rc != FPC_OK)
        return rc;

    result->result = a.flags;
    for (t = 0; t < 2; t++) {
        lowest[t] = highest[t] = a.median[t][0];
        for (s = 0; s < a.slots; s++) {
            if (a.median[t][s] < lowest[t])
                lowest[t] = a.median[t][s];
            if (a.median[t][s] > highest[t])
                highest[t] = a.median[t][s];
        }
        if (highest[t] - lowest[t] > config->histogram_deviation)
            result->result |= FPC_HISTOGRAM_MEDIAN_ERROR;
    }
    result->pixel_errors = a.pixel_errors;
    result->sub_area_errors = a.sub_area_errors;
    result->type1_deviation_max = a.deviation_max[0];
    result->type2_deviation_max = a.deviation_max[1];
    result->type1_min_histogram_median = (uint8_t)lowest[0];
    result->type2_min_histogram_median = (uint8_t)lowest[1];
    result->type1_max_histogram_median = (uint8_t)highest[0];
    result->type2_max_histogram_median = (uint8_t)highest[1];
    result->pass = result->result == 0;
    return FPC_OK;
}

typedef struct {
    int32_t mHorEdgeDisToCenter, mVerEdgeDisToCenter, mBlackAreaWidth, mNWindow, mNWindowCrop;
    int32_t mNLines, mRefVerEdge, mRefHorEdge, mAddPixelsSearchRange;
    float mThreshold, mLRRThreshold, mAlignmentThreshold;
    int32_t mEnableAlignmentEst, mEnableMinimumSubregionCheck, mNGroups;
} ImageQualitySettings_t;

typedef struct {
    ImageQualitySettings_t image_quality_settings;
    const uint8_t *template_image;
    uint32_t template_height, template_width;
    const uint8_t *refline1, *refline2;
} fpc_imagequality_config_t;

typedef struct {
    float CoatValue1, CoatValue2, CoatValue3, CoatValue4;
    float LlrSubAreas[8];
    float Value1SubAreas[8];
    uint8_t pass;
} fpc_imagequality_result_t;

int init_image_quality_test(fpc_imagequality_config_t *config, int product_type)
{
    int rc = init_config(config, sizeof *config, product_type, FPC_IMAGE_QUALITY_SETTINGS_NOT_FOUND);
    if (rc != FPC_OK)
        return rc;
    config->image_quality_settings.mNLines = SENSOR_HEIGHT;
    config->image_quality_settings.mThreshold = 10.0f;
    config->image_quality_settings.mLRRThreshold = 0.0f;
    config->template_height = SENSOR_HEIGHT;
    config->template_width = SENSOR_WIDTH;
    return FPC_OK;
}

/* The first mNLines rows of image and template, compared in 8 strips of columns. */
int prod_test_image_quality(const uint8_t *image, fpc_imagequality_config_t *config,
                            fpc_imagequality_result_t *result)
{
    const ImageQualitySettings_t *q;
    uint32_t i, r, c, w;

    if (!image || !config || !result || !config->template_image)
        return FPC_INPUT_PARAMETER_IS_NULL;
    memset(result, 0, sizeof *result);
    q = &config->image_quality_settings;
    w = config->template_width;
    if (q->mNLines < 1 || (uint32_t)q->mNLines > config->template_height)
        return FPC_INVALID_NUMBER_OF_LINES;
    result->pass = 1;
    for (i = 0; i < 8; i++) {
        uint32_t first = i * w / 8, end = (i + 1) * w / 8, n = (end - first) * q->mNLines;
        double sum = 0;
        for (r = 0; r < (uint32_t)q->mNLines; r++)
            for (c = first; c < end; c++)
                sum += abs((int)image[r * w + c] - (int)config->template_image[r * w + c]);
        result->Value1SubAreas[i] = n ? (float)(sum / n) : 0.0f;
        result->LlrSubAreas[i] = logf((q->mThreshold + 1) / (result->Value1SubAreas[i] + 1));
        if (result->LlrSubAreas[i] < q->mLRRThreshold)
            result->pass = 0;
    }
    result->CoatValue1 = (result->Value1SubAreas[0] + result->Value1SubAreas[1]) / 2;
    result->CoatValue2 = (result->Value1SubAreas[2] + result->Value1SubAreas[3]) / 2;
    result->CoatValue3 = (result->Value1SubAreas[4] + result->Value1SubAreas[5]) / 2;
    result->CoatValue4 = (result->Value1SubAreas[6] + result->Value1SubAreas[7]) / 2;
    return FPC_OK;
}

typedef struct {
    uint8_t pixel_gain, max_pixel_gain;
} fpc_pxl_ctrl_info_t;

typedef struct {
    double min, min5, median, max5, max, vdd_tx, uniformity_level, signal_strength;
    uint32_t capacitance_size;
    uint8_t *capacitance_image;
    float *capacitance_image_float;
} fpc_capacitance_result_t;

typedef struct {
    float blob_threshold;
    uint32_t max_number_of_blob_pixels;
} fpc_blob_config_t;

typedef struct {
    uint32_t number_of_blob_pixels;
    uint8_t *detection_image, *blob_image;
    uint32_t width, height;
    uint8_t pass;
} fpc_blob_result_t;

/* Buffers that results point to: the stand-in's own, reused from call to call. */
static struct own_buffer { void *data; size_t size; }
    capacitance_image, capacitance_image_float, detection_image, blob_image;

static void *own_buffer(struct own_buffer *b, size_t size)
{
    if (size > b->size) {
        void *data = realloc(b->data, size);
        if (!data)
            return NULL;
        b->data = data;
        b->size = size;
    }
    return b->data;
}

static int compare_float(const void *a, const void *b)
{
    float x = *(const float *)a, y = *(const float *)b;
    return (x > y) - (x < y);
}

/* A sorted copy of n floats, to be freed by the caller; NULL where it can't be had. */
static float *sorted_copy(const float *values, size_t n)
{
    float *sorted = malloc(n * sizeof *sorted);
    if (sorted) {
        memcpy(sorted, values, n * sizeof *sorted);
        qsort(sorted, n, sizeof *sorted, compare_float);
    }
    return sorted;
}

int calculate_capacitance(const uint8_t *white_image, const uint8_t *painted_image, int companion_type,
                          fpc_pxl_ctrl_info_t pxl_ctrl_info, int image_size,
                          fpc_capacitance_result_t *result)
{
    uint8_t *image;
    float *image_float, *sorted;
    size_t i, n = (size_t)image_size, uniform = 0;

    if (!white_image || !painted_image || !result)
        return FPC_INPUT_PARAMETER_IS_NULL;
    memset(result, 0, sizeof *result);
    if (image_size <= 0 || companion_type == FPC_COMPANION_CHIP_UNDEFINED)
        return FPC_PT_WRONG_INPUT_PARAMETER;
    if (pxl_ctrl_info.pixel_gain == 0 || pxl_ctrl_info.pixel_gain > pxl_ctrl_info.max_pixel_gain)
        return FPC_INCORRECT_VALUE;
    image = own_buffer(&capacitance_image, n);
    image_float = own_buffer(&capacitance_image_float, n * sizeof(float));
    if (!image || !image_float)
        return FPC_PT_MALLOC_FAIL;
    for (i = 0; i < n; i++) {
        float v = ((float)white_image[i] - painted_image[i]) * pxl_ctrl_info.max_pixel_gain
                  / pxl_ctrl_info.pixel_gain;
        image_float[i] = v;
        image[i] = v <= 0 ? 0 : v >= 255 ? 255 : (uint8_t)lroundf(v);
    }
    sorted = sorted_copy(image_float, n);
    if (!sorted)
        return FPC_PT_MALLOC_FAIL;
    result->min = sorted[0];
    result->min5 = sorted[(n - 1) * 5 / 100];
    result->median = sorted[n / 2];
    result->max5 = sorted[(n - 1) * 95 / 100];
    result->max = sorted[n - 1];
    free(sorted);
    for (i = 0; i < n; i++)
        uniform += fabs(image_float[i] - result->median) <= 0.1 * fabs(result->median);
    result->vdd_tx = COMPANION_CHIP_VDD_TX;
    result->uniformity_level = 100.0 * uniform / n;
    result->signal_strength = 100.0 * result->median / 255;
    result->capacitance_size = (uint32_t)n;
    result->capacitance_image = image;
    result->capacitance_image_float = image_float;
    return FPC_OK;
}

int init_blob_test(fpc_blob_config_t *config)
{
    if (!config)
        return FPC_INPUT_PARAMETER_IS_NULL;
    config->blob_threshold = 0.2f;
    config->max_number_of_blob_pixels = 30;
    return FPC_OK;
}

/* Whether an initialised dead pixel list holds index. */
static int is_dead_pixel(const dead_pixels_info_t *list, uint32_t index)
{
    uint32_t i;
    for (i = 0; list->is_initialized && i < list->num_dead_pixels; i++)
        if (list->dead_pixels_index_list[i] == index)
            return 1;
    return 0;
}

int calculate_blob(const float *capacitance_float, uint32_t width, uint32_t height,
                   fpc_blob_config_t *config, fpc_blob_result_t *result,
                   dead_pixels_info_t *dead_pixel_info)
{
    uint8_t *detection, *blob;
    float *sorted, median;
    uint32_t i, r, c, n = width * height;

    if (!capacitance_float || !config || !result || !dead_pixel_info)
        return FPC_INPUT_PARAMETER_IS_NULL;
    memset(result, 0, sizeof *result);
    if (n == 0)
        return FPC_PT_WRONG_INPUT_PARAMETER;
    if (dead_pixel_info->is_initialized && !dead_pixel_info->dead_pixels_index_list)
        return FPC_INPUT_PARAMETER_IS_NULL;
    for (i = 0; dead_pixel_info->is_initialized && i < dead_pixel_info->num_dead_pixels; i++)
        if (dead_pixel_info->dead_pixels_index_list[i] >= n)
            return FPC_PT_PIXEL_POSITION_OUTSIDE_MASKED_IMAGE;
    detection = own_buffer(&detection_image, n);
    blob = own_buffer(&blob_image, n);
    sorted = sorted_copy(capacitance_float, n);
    if (!detection || !blob || !sorted) {
        free(sorted);
        return FPC_PT_MALLOC_FAIL;
    }
    median = sorted[n / 2];
    free(sorted);
    memset(detection, 0, n);
    memset(blob, 0, n);
    for (i = 0; i < n; i++)
        if (!is_dead_pixel(dead_pixel_info, i)
            && fabsf(capacitance_float[i] - median) > config->blob_threshold * fabsf(median))
            detection[i] = 0xff;
    /* Each detection grows by 2 pixels on each side. */
    for (i = 0; i < n; i++) {
        if (!detection[i])
            continue;
        for (r = i / width < 2 ? 0 : i / width - 2; r <= i / width + 2 && r < height; r++)
            for (c = i % width < 2 ? 0 : i % width - 2; c <= i % width + 2 && c < width; c++)
                blob[r * width + c] = 0xff;
    }
    for (i = 0; i < n; i++)
        result->number_of_blob_pixels += blob[i] != 0;
    result->detection_image = detection;
    result->blob_image = blob;
    result->width = width;
    result->height = height;
    result->pass = result->number_of_blob_pixels <= config->max_number_of_blob_pixels;
    return FPC_OK;
}

/* AdcTestErrorType and AdcTestCriteriaType (src/Enums/Enums.cs) */
typedef struct {
    int32_t adcTestCriteria, adcIndex, bweIndex;
    float adcValue, boundaryValue;
    uint8_t saturated;
} adc_test_error_t;

enum { ADC_DCVA_LOWER, ADC_DCVA_UPPER, ADC_DCVR_UPPER, ADC_SATURATED };

/* The modelled sensor's ADC: readings a group, full scale, DCVA bounds, DCVR bound. */
#define ADC_GROUP_SIZE 8
#define ADC_FULL_SCALE 1023.0f
#define ADC_DCVA_LOWER_BOUND 100.0f
#define ADC_DCVA_UPPER_BOUND 900.0f
#define ADC_DCVR_UPPER_BOUND 50.0f

/* A group's first fault, checked in criteria order; 0 where it has none. */
static int adc_group_fault(const float *v, adc_test_error_t *e)
{
    int a, lowest = 0, highest = 0;
    for (a = 0; a < ADC_GROUP_SIZE; a++)
        if (v[a] >= ADC_FULL_SCALE) {
            *e = (adc_test_error_t){ADC_SATURATED, a, 0, v[a], ADC_FULL_SCALE, 1};
            return 1;
        }
    for (a = 0; a < ADC_GROUP_SIZE; a++)
        if (v[a] < ADC_DCVA_LOWER_BOUND) {
            *e = (adc_test_error_t){ADC_DCVA_LOWER, a, 0, v[a], ADC_DCVA_LOWER_BOUND, 0};
            return 1;
        }
    for (a = 0; a < ADC_GROUP_SIZE; a++) {
        if (v[a] > ADC_DCVA_UPPER_BOUND) {
            *e = (adc_test_error_t){ADC_DCVA_UPPER, a, 0, v[a], ADC_DCVA_UPPER_BOUND, 0};
            return 1;
        }
        lowest = v[a] < v[lowest] ? a : lowest;
        highest = v[a] > v[highest] ? a : highest;
    }
    /* The range is given at the group's highest reading, against the highest it may be. */
    if (v[highest] - v[lowest] > ADC_DCVR_UPPER_BOUND) {
        *e = (adc_test_error_t){ADC_DCVR_UPPER, highest, 0, v[highest],
                                v[lowest] + ADC_DCVR_UPPER_BOUND, 0};
        return 1;
    }
    return 0;
}

int adc_test(const float *bwe_data, int product_type, uint16_t hwid, uint32_t n_adc_group_count,
             adc_test_error_t *errors)
{
    uint32_t g, failed = 0;
    (void)hwid;
    if (!bwe_data || !errors)
        return FPC_INPUT_PARAMETER_IS_NULL;
    if (product_type == FPC_PRODUCT_TYPE_UNDEFINED)
        return FPC_UNDEFINED_SENSOR;
    for (g = 0; g < n_adc_group_count; g++)
        if (adc_group_fault(bwe_data + (size_t)g * ADC_GROUP_SIZE, &errors[failed])) {
            errors[failed].bweIndex = (int32_t)g;
            failed++;
        }
    return failed ? FPC_ADC_CRITERIA_FAILED : FPC_OK;
}

typedef struct {
    uint16_t lower_limit_from_median, higer_limit_from_median, reset_error_upper_limit;
} reset_pixel_config_t;

typedef struct {
    uint8_t median;
    uint16_t pixels_outside_limit, pixels_under_limit, pixels_over_limit, min_value, max_value;
    uint8_t pass;
} reset_pixels_result_t;

int init_reset_pixel_test(reset_pixel_config_t *config)
{
    if (!config)
        return FPC_INPUT_PARAMETER_IS_NULL;
    config->lower_limit_from_median = 30;
    config->higer_limit_from_median = 30;
    config->reset_error_upper_limit = 2;
    return FPC_OK;
}

/* The image is the modelled sensor's: the call carries no size. */
int reset_pixel_test(const uint8_t *image, dead_pixels_info_t *dead_pixels_list,
                     reset_pixel_config_t *config, reset_pixels_result_t *result)
{
    uint32_t hist[256] = {0}, i, n = SENSOR_HEIGHT * SENSOR_WIDTH;
    dead_pixels_info_t *list;
    int rc;

    if (!image || !config || !result)
        return FPC_INPUT_PARAMETER_IS_NULL;
    rc = dead_pixel_list(dead_pixels_list, &list);
    if (rc != FPC_OK)
        return rc;
    memset(result, 0, sizeof *result);
    result->min_value = 255;
    for (i = 0; i < n; i++) {
        hist[image[i]]++;
        result->min_value = image[i] < result->min_value ? image[i] : result->min_value;
        result->max_value = image[i] > result->max_value ? image[i] : result->max_value;
    }
    result->median = (uint8_t)hist_median(hist, n);
    for (i = 0; i < n; i++) {
        int under = image[i] + config->lower_limit_from_median < result->median;
        int over = image[i] > result->median + config->higer_limit_from_median;
        result->pixels_under_limit += under;
        result->pixels_over_limit += over;
        if (under || over)
            dead_pixel_add(list, list ? list->list_max_size : 0, i);
    }
    result->pixels_outside_limit = result->pixels_under_limit + result->pixels_over_limit;
    result->pass = result->pixels_outside_limit <= config->reset_error_upper_limit;
    return FPC_OK;
}

typedef struct {
    uint32_t area_height, area_width, pixel_count;
    double mismatch_weight, top_noise_weight, bottom_noise_weight, slope_weight;
} fpc_pixel_calibration_config_t;

typedef struct {
    double performance_indicator, mismatch, top_noise, bottom_noise, slope;
} fpc_pixel_calibration_result_t;

int init_pixel_calibration_test(fpc_pixel_calibration_config_t *config, int product_type)
{
    int rc = init_config(config, sizeof *config, product_type, FPC_UNDEFINED_SENSOR);
    if (rc != FPC_OK)
        return rc;
    config->area_height = SENSOR_HEIGHT;
    config->area_width = SENSOR_WIDTH;
    config->pixel_count = SENSOR_HEIGHT * SENSOR_WIDTH;
    config->mismatch_weight = 1.0;
    config->top_noise_weight = 0.5;
    config->bottom_noise_weight = 0.5;
    config->slope_weight = 2.0;
    return FPC_OK;
}

/* Standard deviation of the pixels in rows first to end - 1. */
static double rows_deviation(const uint8_t *image, uint32_t width, uint32_t first, uint32_t end)
{
    size_t i, n = (size_t)(end - first) * width;
    double sum = 0, squares = 0, mean;
    if (n == 0)
        return 0;
    for (i = (size_t)first * width; i < (size_t)end * width; i++) {
        sum += image[i];
        squares += (double)image[i] * image[i];
    }
    mean = sum / n;
    return sqrt(fmax(squares / n - mean * mean, 0));
}

int pixel_calibration_test(const uint8_t *image, fpc_pixel_calibration_config_t *config,
                           fpc_pixel_calibration_result_t *result)
{
    uint32_t r, c, h, w;
    double row_index_mean, covariance = 0, variance = 0;

    if (!image || !config || !result)
        return FPC_INPUT_PARAMETER_IS_NULL;
    memset(result, 0, sizeof *result);
    h = config->area_height;
    w = config->area_width;
    if (h == 0 || w == 0)
        return FPC_PT_WRONG_INPUT_PARAMETER;
    result->mismatch = rows_deviation(image, w, 0, h);
    result->top_noise = rows_deviation(image, w, 0, h / 2);
    result->bottom_noise = rows_deviation(image, w, h / 2, h);

    /* Least-squares slope of the row means over the row index; the offsets from the mean row
     * index add up to 0, so the row means need no centring. */
    row_index_mean = (h - 1) / 2.0;
    for (r = 0; r < h; r++) {
        double row_mean = 0;
        for (c = 0; c < w; c++)
            row_mean += image[r * w + c] / (double)w;
        covariance += (r - row_index_mean) * row_mean;
        variance += (r - row_index_mean) * (r - row_index_mean);
    }
    result->slope = variance > 0 ? covariance / variance : 0;
    result->performance_indicator = config->mismatch_weight * result->mismatch
                                    + config->top_noise_weight * result->top_noise
                                    + config->bottom_noise_weight * result->bottom_noise
                                    + config->slope_weight * fabs(result->slope);
    return FPC_OK;
}
