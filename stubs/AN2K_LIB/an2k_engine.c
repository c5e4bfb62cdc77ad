/*
 * Stand-in for the native AN2K_LIB.dll, which cannot be had here. The tagged-record engine:
 * building transactions, records, fields and subfields piece by piece, and reading them back.
 * Its transactions are the core's structures, written by write_ANSI_NIST_2_buffer.
 */
#include "an2k.h"

#include <stdlib.h>
#include <string.h>

static SUBFIELD *make_subfield(char **values, int num)
{
    SUBFIELD *subfield;
    if (num < 0 || (values == NULL && num > 0) || (subfield = calloc(1, sizeof(SUBFIELD))) == NULL)
        return NULL;
    subfield->rs_char = RS_CHAR;
    for (int i = 0; i < num; i++)
    {
        const char *value = values[i] != NULL ? values[i] : "";
        if (append_item(subfield, new_item(value, strlen(value))))
        {
            free_subfield(subfield);
            return NULL;
        }
    }
    return subfield;
}

static int give(void **out, void *made)
{
    if (made == NULL)
        return AN2K_BAD_PARAMETER;
    *out = made;
    return AN2K_OK;
}

static int set_idc(RECORD *record, int idc)
{
    return set_field(record, 2, "%02d", idc);
}

/* A malloc'd array of malloc'd copies of the items of the given subfields. */
static int values_of(SUBFIELD **subfields, int num_subfields, char ***pvalues, int *pnum)
{
    int num = 0, n = 0;
    char **values;
    for (int s = 0; s < num_subfields; s++)
        num += subfields[s]->num_items;
    if ((values = calloc(num + 1, sizeof(char *))) == NULL)
        return AN2K_MEMORY;
    for (int s = 0; s < num_subfields; s++)
        for (int i = 0; i < subfields[s]->num_items; i++)
            values[n++] = strdup((const char *)subfields[s]->items[i]->value);
    *pvalues = values;
    *pnum = num;
    return AN2K_OK;
}

EXPORT int GB_AN_ENGINE_CreateSubFieldFromValuesForTaggedRecords(SUBFIELD **osubfield, char **values, int num)
{
    return give((void **)osubfield, make_subfield(values, num));
}

EXPORT int GB_AN_ENGINE_CreateEmptyFieldForTaggedRecords(FIELD **ofield, int record_type, int field_id)
{
    return give((void **)ofield, new_field(record_type, field_id));
}

EXPORT int GB_AN_ENGINE_InsertSubfieldIntoFieldForTaggedRecords(FIELD *field, SUBFIELD *subfield)
{
    if (field == NULL || subfield == NULL)
        return AN2K_BAD_PARAMETER;
    return append_subfield(field, subfield);
}

EXPORT int GB_AN_ENGINE_CreateFieldFromValuesForTaggedRecords(FIELD **ofield, int record_type, int field_id, char **values, int num)
{
    FIELD *field = new_field(record_type, field_id);
    SUBFIELD *subfield = make_subfield(values, num);
    if (field == NULL || subfield == NULL || append_subfield(field, subfield))
    {
        free_field(field);
        free_subfield(subfield);
        return AN2K_BAD_PARAMETER;
    }
    *ofield = field;
    return AN2K_OK;
}

EXPORT int GB_AN_ENGINE_CreateImageFieldForTaggedRecord(FIELD **ofield, int record_type, const unsigned char *image, int len)
{
    if (len < 0 || (image == NULL && len > 0))
        return AN2K_BAD_PARAMETER;
    return give((void **)ofield, parse_field_value(record_type, IMAGE_FIELD, image, len));
}

EXPORT int GB_AN_ENGINE_CreateEmptyTaggedRecord(RECORD **orecord, int record_type, int idc)
{
    RECORD *record = new_record(record_type);
    if (record == NULL || is_binary_type(record_type) || set_field(record, 1, "0") || (record_type != 1 && set_idc(record, idc)))
    {
        free_record(record);
        return AN2K_BAD_PARAMETER;
    }
    *orecord = record;
    return AN2K_OK;
}

EXPORT int GB_AN_ENGINE_InsertFieldIntoTaggedRecord(RECORD *record, FIELD *field)
{
    if (record == NULL || field == NULL)
        return AN2K_BAD_PARAMETER;
    return insert_field(record, field);
}

EXPORT int GB_AN_ENGINE_CreateBinaryRecord(RECORD **orecord, int record_type, int idc, int impression,
                                          const unsigned char *fgp, int resolution, int w, int h, int compression,
                                          const unsigned char *image, int len)
{
    RECORD *record;
    if (!is_binary_type(record_type) || fgp == NULL || len < 0 || (image == NULL && len > 0) || (record = new_record(record_type)) == NULL)
        return AN2K_BAD_PARAMETER;
    if (set_field(record, 1, "0") || set_idc(record, idc) || set_field(record, 3, "%d", impression) ||
        set_field(record, 4, "%d\x1f%d\x1f%d\x1f%d\x1f%d\x1f%d", fgp[0], fgp[1], fgp[2], fgp[3], fgp[4], fgp[5]) ||
        set_field(record, 5, "%d", resolution) || set_field(record, 6, "%d", w) || set_field(record, 7, "%d", h) ||
        set_field(record, 8, "%d", compression) || set_image(record, image, len))
    {
        free_record(record);
        return AN2K_MEMORY;
    }
    *orecord = record;
    return AN2K_OK;
}

EXPORT int GB_AN_ENGINE_CreateEmptyAnsiNistStruct(ANSI_NIST **oansi_nist)
{
    return give((void **)oansi_nist, calloc(1, sizeof(ANSI_NIST)));
}

EXPORT int GB_AN_ENGINE_InsertRecordInAnsiNist(RECORD *record, ANSI_NIST *ansi_nist, int index, int auto_idc)
{
    if (record == NULL || ansi_nist == NULL || index < 0 || index > ansi_nist->num_records)
        return AN2K_BAD_PARAMETER;
    if (auto_idc && record->type != 1 && set_idc(record, next_idc(ansi_nist)))
        return AN2K_MEMORY;
    return insert_record(ansi_nist, record, index);
}

EXPORT int GB_AN_ENGINE_SearchFieldInTaggedRecord(const RECORD *record, int field_id, FIELD **ofield)
{
    FIELD *field = record != NULL ? find_field(record, field_id) : NULL;
    if (field == NULL)
        return AN2K_NOT_FOUND;
    *ofield = field;
    return AN2K_OK;
}

EXPORT int GB_AN_ENGINE_GetValuesFromFieldForTaggedRecords(const FIELD *field, char ***pvalues, int *pnum)
{
    *pnum = 0;
    if (field == NULL)
        return AN2K_BAD_PARAMETER;
    return values_of(field->subfields, field->num_subfields, pvalues, pnum);
}

EXPORT int GB_AN_ENGINE_GetValuesFromSubfieldForTaggedRecords(SUBFIELD *subfield, char ***pvalues, int *pnum)
{
    *pnum = 0;
    if (subfield == NULL)
        return AN2K_BAD_PARAMETER;
    return values_of(&subfield, 1, pvalues, pnum);
}

EXPORT int GB_AN_ENGINE_GetImageFieldFromTaggedRecord(const RECORD *record, unsigned char **pimage, int *len)
{
    *len = 0;
    if (record == NULL || find_field(record, IMAGE_FIELD) == NULL)
        return AN2K_NOT_FOUND;
    return get_image(record, pimage, len);
}

EXPORT int GB_AN_ENGINE_FreeStringArray(char **values, int num)
{
    for (int i = 0; values != NULL && i < num; i++)
        free(values[i]);
    free(values);
    return AN2K_OK;
}

EXPORT void GB_AN_ENGINE_Free(ANSI_NIST *ansi_nist, RECORD *record, FIELD *field, SUBFIELD *subfield, ITEM *item)
{
    free_ansi_nist(ansi_nist);
    free_record(record);
    free_field(field);
    free_subfield(subfield);
    free_item(item);
}

EXPORT void GB_AN_ENGINE_FreeGenericMem(void *memory)
{
    free(memory);
}
