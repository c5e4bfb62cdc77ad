/*
 * Stand-in for the native AN2K_LIB.dll, which cannot be had here. The ANSI/NIST-ITL 1-2011
 * calls: the Type-1 header, and the Type-4, 14 and 15 records.
 */
#include "an2k.h"

#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#pragma pack(push, 1)
typedef struct
{
    int year, month, day;
} DATE_2011;

typedef struct
{
    int year, month, day, hour, minute, second;
} GMT_2011;

typedef struct
{
    char *org, *name, *version;
} APS_2011;

typedef struct
{
    int horizontal, vertical;
} POINT_2011;

typedef struct
{
    int frc, num_points;
    POINT_2011 *points;
} ASEG_2011;
#pragma pack(pop)

/* The 2011 structs of src/An2k_2011_Net_Wrapper_Utilities, by member (0 int, n char[n]). */
static const int PPD_LAYOUT[] = {0, 10, -1};              /* FGP, FIC */
static const int PPC_LAYOUT[] = {10, 10, 0, 0, 0, 0, -1}; /* FVC, LOS, LHC, RHC, TVC, BVC */
static const int AMP_2011_LAYOUT[] = {0, 10, -1};         /* FRC, ABC */
static const int SEG_2011_LAYOUT[] = {0, 0, 0, 0, 0, -1}; /* FRC, LHC, RHC, TVC, BVC */
static const int NQM_2011_LAYOUT[] = {0, 0, -1};          /* FRC, NQM */
static const int QM_2011_LAYOUT[] = {0, 0, 0, 0, -1};     /* FRC, QVU, QAV, QAP */

/* Reads YYYYMMDD, or YYYYMMDDhhmmss, into consecutive ints. */
static void read_date(const RECORD *record, unsigned int field_int, int *date, int parts)
{
    const char *text = item_text(record, field_int, 0, 0);
    for (int i = 0, offset = 0; text != NULL && i < parts; offset += i == 0 ? 4 : 2, i++)
    {
        char digits[5] = {0};
        int width = i == 0 ? 4 : 2;
        if ((int)strlen(text) < offset + width)
            return;
        memcpy(digits, text + offset, width);
        date[i] = atoi(digits);
    }
}

EXPORT int GB_AN2011_CreateAnsiNistStruct(ANSI_NIST **oansi_nist, const char *tot, const DATE_2011 *dat, int priority,
                                         const char *dai, const char *ori, const char *tcn, const char *tcr, float nsr,
                                         float ntr, const char *domain_name, const char *domain_version,
                                         const GMT_2011 *gmt, int encoding_index, const char *encoding_name,
                                         const char *encoding_version, const APS_2011 *aps, int aps_num,
                                         const char *dan, const char *oan)
{
    RECORD *record;
    char date[40];
    int res;
    if (dat == NULL)
        return AN2K_BAD_PARAMETER;
    snprintf(date, sizeof(date), "%04d%02d%02d", dat->year, dat->month, dat->day);
    if ((res = new_transaction(oansi_nist, 500, tot, date, priority, dai, ori, tcn, tcr, nsr, ntr)) != AN2K_OK)
        return res;
    record = (*oansi_nist)->records[0];
    res = (has_text(domain_name) && set_field(record, 13, has_text(domain_version) ? "%s\x1f%s" : "%s", domain_name, domain_version)) ||
          (gmt != NULL && gmt->year > 0 &&
           set_field(record, 14, "%04d%02d%02d%02d%02d%02dZ", gmt->year, gmt->month, gmt->day, gmt->hour, gmt->minute, gmt->second)) ||
          (encoding_index >= 0 && set_field(record, 15, has_text(encoding_version) ? "%d\x1f%s\x1f%s" : "%d\x1f%s", encoding_index,
                                            text_or_empty(encoding_name), encoding_version)) ||
          ((dan != NULL || oan != NULL) && set_field(record, 17, "%s\x1f%s", text_or_empty(dan), text_or_empty(oan)));
    for (int i = 0; !res && aps != NULL && i < aps_num; i++)
        res = add_entry(record, 16, "%s\x1f%s\x1f%s", text_or_empty(aps[i].org), text_or_empty(aps[i].name), text_or_empty(aps[i].version));
    if (res)
    {
        free_ansi_nist(*oansi_nist);
        return AN2K_MEMORY;
    }
    return AN2K_OK;
}

EXPORT int GB_AN2011_GetType1RecordInfo(const RECORD *record, int *version, char **tot, DATE_2011 *dat, int *priority,
                                       char **dai, char **ori, char **tcn, char **tcr, float *nsr, float *ntr,
                                       char **domain_name, char **domain_version, GMT_2011 *gmt, int *encoding_index,
                                       char **encoding_name, char **encoding_version, APS_2011 **paps, int *aps_num,
                                       char **dan, char **oan)
{
    FIELD *profiles;
    if (record == NULL || record->type != 1)
        return AN2K_BAD_PARAMETER;
    *version = item_int(record, 2, 0, 0, 0);
    take_text(record, 4, 0, 0, tot);
    read_date(record, 5, &dat->year, 3);
    *priority = item_int(record, 6, 0, 0, 0);
    take_text(record, 7, 0, 0, dai);
    take_text(record, 8, 0, 0, ori);
    take_text(record, 9, 0, 0, tcn);
    take_text(record, 10, 0, 0, tcr);
    *nsr = item_float(record, 11);
    *ntr = item_float(record, 12);
    take_text(record, 13, 0, 0, domain_name);
    take_text(record, 13, 0, 1, domain_version);
    read_date(record, 14, &gmt->year, 6);
    *encoding_index = item_int(record, 15, 0, 0, -1);
    take_text(record, 15, 0, 1, encoding_name);
    take_text(record, 15, 0, 2, encoding_version);
    take_text(record, 17, 0, 0, dan);
    take_text(record, 17, 0, 1, oan);
    *aps_num = 0;
    if ((profiles = find_field(record, 16)) != NULL)
    {
        APS_2011 *aps = calloc(profiles->num_subfields, sizeof(APS_2011));
        if (aps == NULL)
            return AN2K_MEMORY;
        for (int i = 0; i < profiles->num_subfields; i++)
        {
            take_text(record, 16, i, 0, &aps[i].org);
            take_text(record, 16, i, 1, &aps[i].name);
            take_text(record, 16, i, 2, &aps[i].version);
        }
        *paps = aps;
        *aps_num = profiles->num_subfields;
    }
    return AN2K_OK;
}

EXPORT int GB_AN2011_GetType4RecordInfo(const RECORD *record, int *idc, int *impression, unsigned char *fgp,
                                       int *resolution, int *w, int *h, int *compression, unsigned char **image, int *len)
{
    if (record == NULL || record->type != 4)
        return AN2K_BAD_PARAMETER;
    *idc = record_idc(record);
    *impression = item_int(record, 3, 0, 0, 0);
    *fgp = (unsigned char)item_int(record, 4, 0, 0, 255);
    *resolution = item_int(record, 5, 0, 0, 0);
    *w = item_int(record, 6, 0, 0, 0);
    *h = item_int(record, 7, 0, 0, 0);
    *compression = item_int(record, 8, 0, 0, 0);
    return get_image(record, image, len);
}

/* A 2011 Type-14 or 15 record: the shared fields, the scanned scales, AMP and DMM. */
static RECORD *image_record_2011(unsigned int type, int idc, int impression, const char *source, const DATE_2011 *date,
                                 int w, int h, int slc, int thps, int tvps, int compression, int bpx, int fgp, int shps,
                                 int svps, const void *amp, int amp_num, const char *comment, const char *dmm,
                                 const unsigned char *image, int len)
{
    char date_text[40], position[16];
    RECORD *record;
    if (date == NULL)
        return NULL;
    snprintf(date_text, sizeof(date_text), "%04d%02d%02d", date->year, date->month, date->day);
    snprintf(position, sizeof(position), "%d", fgp);
    if ((record = new_image_record(type, idc, impression, source, date_text, w, h, slc, thps, tvps, cga_name(compression),
                                   bpx, position, comment, image, len)) == NULL)
        return NULL;
    if ((shps > 0 && set_field(record, 16, "%d", shps)) || (svps > 0 && set_field(record, 17, "%d", svps)) ||
        write_array(record, 18, amp, amp_num, AMP_2011_LAYOUT) || (dmm != NULL && set_field(record, 30, "%s", dmm)))
    {
        free_record(record);
        return NULL;
    }
    return record;
}

static int image_info_2011(const RECORD *record, int *idc, int *impression, char **source, DATE_2011 *date, int *w,
                           int *h, int *slc, int *thps, int *tvps, int *compression, int *bpx, int *fgp, int *shps,
                           int *svps, void **amp, int *amp_num, char **comment, char **dmm, unsigned char **image, int *len)
{
    *idc = record_idc(record);
    *impression = item_int(record, 3, 0, 0, 0);
    take_text(record, 4, 0, 0, source);
    read_date(record, 5, &date->year, 3);
    *w = item_int(record, 6, 0, 0, 0);
    *h = item_int(record, 7, 0, 0, 0);
    *slc = item_int(record, 8, 0, 0, 0);
    *thps = item_int(record, 9, 0, 0, 0);
    *tvps = item_int(record, 10, 0, 0, 0);
    *compression = cga_code(item_text(record, 11, 0, 0));
    *bpx = item_int(record, 12, 0, 0, 0);
    *fgp = item_int(record, 13, 0, 0, 0);
    *shps = item_int(record, 16, 0, 0, -1);
    *svps = item_int(record, 17, 0, 0, -1);
    *amp = read_array(record, 18, AMP_2011_LAYOUT, amp_num);
    take_text(record, 20, 0, 0, comment);
    take_text(record, 30, 0, 0, dmm);
    return get_image(record, image, len);
}

static int write_aseg(RECORD *record, const ASEG_2011 *aseg, int num)
{
    for (int i = 0; aseg != NULL && i < num; i++)
    {
        /* Each point takes at most two separators and two ints of 11 characters. */
        size_t size = 24 * (size_t)((aseg[i].num_points > 0 ? aseg[i].num_points : 0) + 1);
        char *text = malloc(size);
        if (text == NULL)
            return AN2K_MEMORY;
        int n = snprintf(text, size, "%d%c%d", aseg[i].frc, US_CHAR, aseg[i].num_points);
        for (int p = 0; p < aseg[i].num_points; p++)
            n += snprintf(text + n, size - n, "%c%d%c%d", US_CHAR, aseg[i].points[p].horizontal, US_CHAR, aseg[i].points[p].vertical);
        int res = add_entry(record, 25, "%s", text);
        free(text);
        if (res)
            return AN2K_MEMORY;
    }
    return AN2K_OK;
}

static ASEG_2011 *read_aseg(const RECORD *record, int *num)
{
    FIELD *field = find_field(record, 25);
    ASEG_2011 *aseg;
    *num = 0;
    if (field == NULL || (aseg = calloc(field->num_subfields, sizeof(ASEG_2011))) == NULL)
        return NULL;
    for (; *num < field->num_subfields; (*num)++)
    {
        ASEG_2011 *entry = aseg + *num;
        entry->frc = item_int(record, 25, *num, 0, 0);
        entry->num_points = (field->subfields[*num]->num_items - 2) / 2;
        if (entry->num_points < 0 || (entry->points = calloc(entry->num_points + 1, sizeof(POINT_2011))) == NULL)
            entry->num_points = 0;
        for (int p = 0; p < entry->num_points; p++)
        {
            entry->points[p].horizontal = item_int(record, 25, *num, 2 + 2 * p, 0);
            entry->points[p].vertical = item_int(record, 25, *num, 3 + 2 * p, 0);
        }
    }
    return aseg;
}

EXPORT int GB_AN2011_CreateType14Record(RECORD **orecord, int idc, int impression, const char *source,
                                       const DATE_2011 *date, int w, int h, int slc, int thps, int tvps,
                                       int compression, int bpx, int fgp, const void *ppd, const void *ppc,
                                       int ppc_num, int shps, int svps, const void *amp, int amp_num,
                                       const char *comment, const void *seg, int seg_num, const void *nqm,
                                       int nqm_num, const void *sqm, int sqm_num, const void *fqm, int fqm_num,
                                       const ASEG_2011 *aseg, int aseg_num, int scf, int sif, const char *dmm,
                                       int fap, const unsigned char *image, int len)
{
    RECORD *record = image_record_2011(14, idc, impression, source, date, w, h, slc, thps, tvps, compression, bpx, fgp,
                                       shps, svps, amp, amp_num, comment, dmm, image, len);
    if (orecord == NULL || record == NULL)
    {
        free_record(record);
        return AN2K_BAD_PARAMETER;
    }
    if (write_array(record, 14, ppd, 1, PPD_LAYOUT) || write_array(record, 15, ppc, ppc_num, PPC_LAYOUT) ||
        write_array(record, 21, seg, seg_num, SEG_2011_LAYOUT) || write_array(record, 22, nqm, nqm_num, NQM_2011_LAYOUT) ||
        write_array(record, 23, sqm, sqm_num, QM_2011_LAYOUT) || write_array(record, 24, fqm, fqm_num, QM_2011_LAYOUT) ||
        write_aseg(record, aseg, aseg_num) || (scf > 0 && set_field(record, 26, "%d", scf)) ||
        (sif && set_field(record, 27, "Y")) || (fap > 0 && set_field(record, 31, "%d", fap)))
    {
        free_record(record);
        return AN2K_MEMORY;
    }
    *orecord = record;
    return AN2K_OK;
}

EXPORT int GB_AN2011_GetType14RecordInfo(const RECORD *record, int *idc, int *impression, char **source,
                                        DATE_2011 *date, int *w, int *h, int *slc, int *thps, int *tvps,
                                        int *compression, int *bpx, int *fgp, unsigned char *ppd, void **ppc,
                                        int *ppc_num, int *shps, int *svps, void **amp, int *amp_num, char **comment,
                                        void **seg, int *seg_num, void **nqm, int *nqm_num, void **sqm, int *sqm_num,
                                        void **fqm, int *fqm_num, ASEG_2011 **aseg, int *aseg_num, int *scf, int *sif,
                                        char **dmm, int *fap, unsigned char **image, int *len)
{
    FIELD *descriptors;
    if (record == NULL || record->type != 14)
        return AN2K_BAD_PARAMETER;
    if ((descriptors = find_field(record, 14)) != NULL)
        read_struct(descriptors->subfields[0], ppd, PPD_LAYOUT);
    *ppc = read_array(record, 15, PPC_LAYOUT, ppc_num);
    *seg = read_array(record, 21, SEG_2011_LAYOUT, seg_num);
    *nqm = read_array(record, 22, NQM_2011_LAYOUT, nqm_num);
    *sqm = read_array(record, 23, QM_2011_LAYOUT, sqm_num);
    *fqm = read_array(record, 24, QM_2011_LAYOUT, fqm_num);
    *aseg = read_aseg(record, aseg_num);
    *scf = item_int(record, 26, 0, 0, -1);
    *sif = find_field(record, 27) != NULL;
    *fap = item_int(record, 31, 0, 0, -1);
    return image_info_2011(record, idc, impression, source, date, w, h, slc, thps, tvps, compression, bpx, fgp, shps,
                           svps, amp, amp_num, comment, dmm, image, len);
}

EXPORT int GB_AN2011_CreateType15Record(RECORD **orecord, int idc, int impression, const char *source,
                                       const DATE_2011 *date, int w, int h, int slc, int thps, int tvps,
                                       int compression, int bpx, int position, int shps, int svps, const void *amp,
                                       int amp_num, const char *comment, const void *pqm, int pqm_num,
                                       const char *dmm, const unsigned char *image, int len)
{
    RECORD *record = image_record_2011(15, idc, impression, source, date, w, h, slc, thps, tvps, compression, bpx,
                                       position, shps, svps, amp, amp_num, comment, dmm, image, len);
    if (orecord == NULL || record == NULL)
    {
        free_record(record);
        return AN2K_BAD_PARAMETER;
    }
    if (write_array(record, 24, pqm, pqm_num, QM_2011_LAYOUT))
    {
        free_record(record);
        return AN2K_MEMORY;
    }
    *orecord = record;
    return AN2K_OK;
}

EXPORT int GB_AN2011_GetType15RecordInfo(const RECORD *record, int *idc, int *impression, char **source,
                                        DATE_2011 *date, int *w, int *h, int *slc, int *thps, int *tvps,
                                        int *compression, int *bpx, int *position, int *shps, int *svps, void **amp,
                                        int *amp_num, char **comment, void **pqm, int *pqm_num, char **dmm,
                                        unsigned char **image, int *len)
{
    if (record == NULL || record->type != 15)
        return AN2K_BAD_PARAMETER;
    *pqm = read_array(record, 24, QM_2011_LAYOUT, pqm_num);
    return image_info_2011(record, idc, impression, source, date, w, h, slc, thps, tvps, compression, bpx, position,
                           shps, svps, amp, amp_num, comment, dmm, image, len);
}

EXPORT void GB_AN2011_FreeAsegArray(ASEG_2011 *aseg, int num)
{
    for (int i = 0; aseg != NULL && i < num; i++)
        free(aseg[i].points);
    free(aseg);
}
