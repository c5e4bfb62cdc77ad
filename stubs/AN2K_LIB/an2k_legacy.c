/*
 * Stand-in for the native AN2K_LIB.dll, which cannot be had here. The legacy record calls:
 * inserting and deleting records, and building and reading Type-2, 4, 14 and 15 records.
 */
#include "an2k.h"

#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

const int AMP_LAYOUT[] = {3, 3, -1};         /* FRC, ABC */
const int SEG_LAYOUT[] = {3, 5, 5, 5, 5, -1}; /* FRC, LHC, RHC, TVC, BVC */
const int NQM_LAYOUT[] = {3, 2, -1};         /* FRC, NQM */
const int ALT_LAYOUT[] = {3, 4, 6, 6, -1};   /* FRC, QVU, QAV, QAP */

static void remove_field(RECORD *record, unsigned int field_int)
{
    for (int i = 0; i < record->num_fields; i++)
        if (record->fields[i]->field_int == field_int)
        {
            free_field(record->fields[i]);
            memmove(record->fields + i, record->fields + i + 1, (record->num_fields - i - 1) * sizeof(FIELD *));
            record->num_fields--;
            return;
        }
}

static int replace_list(RECORD *record, unsigned int field_int, const LIST *list, const int *layout)
{
    if (list == NULL)
        return AN2K_OK;
    remove_field(record, field_int);
    return write_list(record, field_int, list, layout);
}

static int finish(RECORD *record, int failed, RECORD **orecord)
{
    if (failed)
    {
        free_record(record);
        return AN2K_MEMORY;
    }
    *orecord = record;
    return AN2K_OK;
}

/* Pixels per millimetre held as a scale in SLC units: 1 pixels per inch, 2 per centimetre. */
static int scale_value(int slc, double ppmm)
{
    return (int)lround(slc == 1 ? ppmm * 25.4 : ppmm * 10);
}

static double scale_ppmm(int slc, int value)
{
    return slc == 1 ? value / 25.4 : value / 10.0;
}

EXPORT int insert_ANSI_NIST_record_ETFS(int index, const RECORD *record, ANSI_NIST *ansi_nist)
{
    RECORD *copy;
    if (record == NULL || ansi_nist == NULL || index < 1 || index > ansi_nist->num_records)
        return AN2K_BAD_PARAMETER;
    if ((copy = malloc(sizeof(RECORD))) == NULL)
        return AN2K_MEMORY;
    *copy = *record;
    if (insert_record(ansi_nist, copy, index) != AN2K_OK)
    {
        free(copy);
        return AN2K_MEMORY;
    }
    return AN2K_OK;
}

EXPORT int delete_ANSI_NIST_record(int index, ANSI_NIST *ansi_nist)
{
    if (ansi_nist == NULL || index == 0)
        return AN2K_BAD_PARAMETER;
    if (index < 0 || index >= ansi_nist->num_records)
        return AN2K_NOT_FOUND;
    free_record(ansi_nist->records[index]);
    memmove(ansi_nist->records + index, ansi_nist->records + index + 1, (ansi_nist->num_records - index - 1) * sizeof(RECORD *));
    ansi_nist->num_records--;
    return AN2K_OK;
}

EXPORT int CreateETFStype_2(RECORD **orecord, const char *mak, const char *modl, const char *serno, const LIST *amp_list)
{
    RECORD *record = new_record(2);
    if (orecord == NULL || record == NULL)
        return finish(record, 1, orecord);
    return finish(record,
                  set_field(record, 1, "0") || set_field(record, 2, "00") ||
                      set_field(record, 67, "%s\x1f%s\x1f%s", text_or_empty(mak), text_or_empty(modl), text_or_empty(serno)) ||
                      write_list(record, 84, amp_list, AMP_LAYOUT),
                  orecord);
}

EXPORT int Get_EFTStype2_Info(const RECORD *record, char *mak, char *modl, char *serno, LIST **pamp_list)
{
    if (record == NULL || record->type != 2)
        return AN2K_BAD_PARAMETER;
    copy_out(mak, 25, item_text(record, 67, 0, 0));
    copy_out(modl, 25, item_text(record, 67, 0, 1));
    copy_out(serno, 50, item_text(record, 67, 0, 2));
    *pamp_list = read_list(record, 84, AMP_LAYOUT);
    return AN2K_OK;
}

EXPORT int image2ETFStype_4(RECORD **orecord, const unsigned char *image, int size, int impression, int fgp,
                            int resolution, int w, int h, const char *compression)
{
    int code = cga_code(compression);
    RECORD *record;
    if (orecord == NULL || code < 0 || size < 0 || (image == NULL && size > 0))
        return AN2K_BAD_PARAMETER;
    if ((record = new_record(4)) == NULL)
        return AN2K_MEMORY;
    return finish(record,
                  set_field(record, 1, "0") || set_field(record, 2, "0") || set_field(record, 3, "%d", impression) ||
                      set_field(record, 4, "%d\x1f%d\x1f%d\x1f%d\x1f%d\x1f%d", fgp, 255, 255, 255, 255, 255) ||
                      set_field(record, 5, "%d", resolution) || set_field(record, 6, "%d", w) ||
                      set_field(record, 7, "%d", h) || set_field(record, 8, "%d", code) || set_image(record, image, size),
                  orecord);
}

EXPORT int Get_EFTStype4_Info(const RECORD *record, unsigned char **image, int *size, int *impression, int *fgp,
                              int *resolution, int *w, int *h, char *compression)
{
    if (record == NULL || record->type != 4)
        return AN2K_BAD_PARAMETER;
    *impression = item_int(record, 3, 0, 0, 0);
    for (int i = 0; i < 6; i++)
        fgp[i] = item_int(record, 4, 0, i, 255);
    *resolution = item_int(record, 5, 0, 0, 0);
    *w = item_int(record, 6, 0, 0, 0);
    *h = item_int(record, 7, 0, 0, 0);
    copy_out(compression, 10, cga_name(item_int(record, 8, 0, 0, 0)));
    return get_image(record, image, size);
}

/* A legacy Type-14 or 15 record: IDC 0, captured today, its scale in pixels per centimetre. */
static RECORD *image_record(unsigned int type, const unsigned char *image, int size, int w, int h, int depth,
                            double ppmm, const char *compression, int impression, const char *source,
                            const char *comment, const char *position)
{
    char date[9];
    today(date);
    return new_image_record(type, 0, impression, source, date, w, h, 2, scale_value(2, ppmm), scale_value(2, ppmm),
                            compression, depth, position, comment, image, size);
}

static int image_info(const RECORD *record, unsigned char **image, int *size, int *w, int *h, int *depth, double *ppmm,
                      char *compression, int *impression, char *source, char *comment)
{
    *w = item_int(record, 6, 0, 0, 0);
    *h = item_int(record, 7, 0, 0, 0);
    *depth = item_int(record, 12, 0, 0, 0);
    *ppmm = scale_ppmm(item_int(record, 8, 0, 0, 0), item_int(record, 9, 0, 0, 0));
    copy_out(compression, 10, item_text(record, 11, 0, 0));
    *impression = item_int(record, 3, 0, 0, 0);
    copy_out(source, 44, item_text(record, 4, 0, 0));
    copy_out(comment, 136, item_text(record, 20, 0, 0));
    return get_image(record, image, size);
}

static int update_image(RECORD *record, const unsigned char *image, int size, int w, int h, double ppmm)
{
    int slc = item_int(record, 8, 0, 0, 2);
    return (image != NULL && size > 0 && set_image(record, image, size)) || (w > 0 && set_field(record, 6, "%d", w)) ||
           (h > 0 && set_field(record, 7, "%d", h)) ||
           (ppmm > 0 && (set_field(record, 9, "%d", scale_value(slc, ppmm)) || set_field(record, 10, "%d", scale_value(slc, ppmm))));
}

EXPORT int image2ETFStype_14(RECORD **orecord, const unsigned char *image, int size, int w, int h, int depth,
                             double ppmm, const char *compression, int impression, const char *source,
                             const char *comment, const char *fgp, const LIST *amp_list, const LIST *boundaries,
                             const LIST *qualities, const LIST *segqual, const LIST *altqual)
{
    RECORD *record;
    if (orecord == NULL || (record = image_record(14, image, size, w, h, depth, ppmm, compression, impression, source, comment, fgp)) == NULL)
        return AN2K_BAD_PARAMETER;
    return finish(record,
                  write_list(record, 18, amp_list, AMP_LAYOUT) || write_list(record, 21, boundaries, SEG_LAYOUT) ||
                      write_list(record, 22, qualities, NQM_LAYOUT) || write_list(record, 23, segqual, ALT_LAYOUT) ||
                      write_list(record, 24, altqual, ALT_LAYOUT),
                  orecord);
}

EXPORT int UpdateETFStype_14(RECORD *record, const unsigned char *image, int size, int w, int h, double ppmm,
                             const LIST *amp_list, const LIST *boundaries, const LIST *qualities, const LIST *segqual,
                             const LIST *altqual)
{
    if (record == NULL || record->type != 14)
        return AN2K_BAD_PARAMETER;
    if (update_image(record, image, size, w, h, ppmm) || replace_list(record, 18, amp_list, AMP_LAYOUT) ||
        replace_list(record, 21, boundaries, SEG_LAYOUT) || replace_list(record, 22, qualities, NQM_LAYOUT) ||
        replace_list(record, 23, segqual, ALT_LAYOUT) || replace_list(record, 24, altqual, ALT_LAYOUT))
        return AN2K_MEMORY;
    return AN2K_OK;
}

EXPORT int UpdateType1415ScaleUnits(RECORD *record, int new_scale)
{
    static const unsigned int SCALES[] = {9, 10, 16, 17};
    int slc;
    if (record == NULL || (record->type != 14 && record->type != 15) || (new_scale != 1 && new_scale != 2))
        return AN2K_BAD_PARAMETER;
    slc = item_int(record, 8, 0, 0, 0);
    if (slc != 1 && slc != 2)
        return AN2K_BAD_PARAMETER;
    for (int i = 0; i < 4; i++)
        if (find_field(record, SCALES[i]) != NULL &&
            set_field(record, SCALES[i], "%d", scale_value(new_scale, scale_ppmm(slc, item_int(record, SCALES[i], 0, 0, 0)))))
            return AN2K_MEMORY;
    return set_field(record, 8, "%d", new_scale);
}

EXPORT int Get_EFTStype14_Info(const RECORD *record, unsigned char **image, int *size, int *w, int *h, int *depth,
                               double *ppmm, char *compression, int *impression, char *source, char *comment,
                               char *fgp, LIST **pamp_list, LIST **pboundaries, LIST **pqualities, LIST **psegqual,
                               LIST **paltqual)
{
    FIELD *positions;
    if (record == NULL || record->type != 14)
        return AN2K_BAD_PARAMETER;
    memset(fgp, 0, 18);
    positions = find_field(record, 13);
    for (int i = 0; positions != NULL && i < positions->num_subfields && i < 6; i++)
    {
        char code[12];
        snprintf(code, sizeof(code), "%03d", item_int(record, 13, i, 0, 0) % 1000);
        memcpy(fgp + 3 * i, code, 3);
    }
    *pamp_list = read_list(record, 18, AMP_LAYOUT);
    *pboundaries = read_list(record, 21, SEG_LAYOUT);
    *pqualities = read_list(record, 22, NQM_LAYOUT);
    *psegqual = read_list(record, 23, ALT_LAYOUT);
    *paltqual = read_list(record, 24, ALT_LAYOUT);
    return image_info(record, image, size, w, h, depth, ppmm, compression, impression, source, comment);
}

EXPORT int image2ETFStype_15(RECORD **orecord, const unsigned char *image, int size, int w, int h, int depth,
                             double ppmm, const char *compression, int impression, const char *source,
                             const char *comment, const char *palm_position, const LIST *palm_qualities)
{
    RECORD *record;
    if (orecord == NULL || (record = image_record(15, image, size, w, h, depth, ppmm, compression, impression, source, comment, palm_position)) == NULL)
        return AN2K_BAD_PARAMETER;
    return finish(record, write_list(record, 24, palm_qualities, ALT_LAYOUT), orecord);
}

EXPORT int UpdateETFStype_15(RECORD *record, const unsigned char *image, int size, int w, int h, double ppmm,
                             const LIST *palm_qualities)
{
    if (record == NULL || record->type != 15)
        return AN2K_BAD_PARAMETER;
    if (update_image(record, image, size, w, h, ppmm) || replace_list(record, 24, palm_qualities, ALT_LAYOUT))
        return AN2K_MEMORY;
    return AN2K_OK;
}

EXPORT int Get_EFTStype15_Info(const RECORD *record, unsigned char **image, int *size, int *w, int *h, int *depth,
                               double *ppmm, char *compression, int *impression, char *source, char *comment,
                               char *palm_position, LIST **ppalm_qualities)
{
    if (record == NULL || record->type != 15)
        return AN2K_BAD_PARAMETER;
    copy_out(palm_position, 10, item_text(record, 13, 0, 0));
    *ppalm_qualities = read_list(record, 24, ALT_LAYOUT);
    return image_info(record, image, size, w, h, depth, ppmm, compression, impression, source, comment);
}

EXPORT void free_ANSI_NIST_amp_list(LIST *list)
{
    free_list(list);
}

EXPORT void free_FOUR_FING_BOUND(LIST *list)
{
    free_list(list);
}

EXPORT void free_FOUR_FING_QUALITY(LIST *list)
{
    free_list(list);
}

EXPORT void free_ANSI_NIST_alt_qual_list(LIST *list)
{
    free_list(list);
}

EXPORT void free_ANSI_NIST_palm_qual_list(LIST *list)
{
    free_list(list);
}
