/*
 * Stand-in for the native AN2K_LIB.dll, which cannot be had here. The core: the record
 * structures and their field helpers, the ANSI/NIST-ITL reader and writer, and the transaction
 * and Type-1 calls of the legacy interface.
 */
#define _GNU_SOURCE
#include "an2k.h"

#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

/* ---------------------------------------------------------------- structures */

static int grow(void *array_ptr, int *alloc, int needed)
{
    void ***array = (void ***)array_ptr;
    if (needed <= *alloc)
        return AN2K_OK;
    int n = *alloc ? *alloc * 2 : 8;
    while (n < needed)
        n *= 2;
    void **p = realloc(*array, n * sizeof(void *));
    if (p == NULL)
        return AN2K_MEMORY;
    *array = p;
    *alloc = n;
    return AN2K_OK;
}

ITEM *new_item(const void *data, int len)
{
    ITEM *item = calloc(1, sizeof(ITEM));
    if (item == NULL || (item->value = malloc(len + 1)) == NULL)
    {
        free(item);
        return NULL;
    }
    memcpy(item->value, data, len);
    item->value[len] = 0;
    item->num_bytes = len;
    return item;
}

RECORD *new_record(unsigned int type)
{
    RECORD *record = calloc(1, sizeof(RECORD));
    if (record != NULL)
    {
        record->type = type;
        record->fs_char = FS_CHAR;
    }
    return record;
}

FIELD *new_field(unsigned int record_type, unsigned int field_int)
{
    FIELD *field = calloc(1, sizeof(FIELD));
    if (field == NULL || (field->id = malloc(16)) == NULL)
    {
        free(field);
        return NULL;
    }
    snprintf(field->id, 16, "%u.%03u", record_type, field_int);
    field->record_type = record_type;
    field->field_int = field_int;
    field->gs_char = GS_CHAR;
    return field;
}

int append_item(SUBFIELD *subfield, ITEM *item)
{
    if (item == NULL || grow(&subfield->items, &subfield->alloc_items, subfield->num_items + 1))
        return AN2K_MEMORY;
    subfield->items[subfield->num_items++] = item;
    subfield->num_bytes += item->num_bytes + 1;
    return AN2K_OK;
}

int append_subfield(FIELD *field, SUBFIELD *subfield)
{
    if (subfield == NULL || grow(&field->subfields, &field->alloc_subfields, field->num_subfields + 1))
        return AN2K_MEMORY;
    field->subfields[field->num_subfields++] = subfield;
    field->num_bytes += subfield->num_bytes;
    return AN2K_OK;
}

/* Splits a field's value into subfields (RS) and items (US); the image field stays whole. */
FIELD *parse_field_value(unsigned int record_type, unsigned int field_int, const unsigned char *text, int len)
{
    FIELD *field = new_field(record_type, field_int);
    SUBFIELD *subfield = NULL;
    int start = 0;
    if (field == NULL)
        return NULL;
    for (int i = 0; i <= len; i++)
    {
        int end = i == len || (field_int != IMAGE_FIELD && (text[i] == RS_CHAR || text[i] == US_CHAR));
        if (!end)
            continue;
        if (subfield == NULL && ((subfield = calloc(1, sizeof(SUBFIELD))) == NULL || append_subfield(field, subfield)))
        {
            free(subfield);
            break;
        }
        subfield->rs_char = RS_CHAR;
        if (append_item(subfield, new_item(text + start, i - start)))
            break;
        if (i == len)
            return field;
        if (text[i] == RS_CHAR)
            subfield = NULL;
        start = i + 1;
    }
    free_field(field);
    return NULL;
}

FIELD *find_field(const RECORD *record, unsigned int field_int)
{
    for (int i = 0; i < record->num_fields; i++)
        if (record->fields[i]->field_int == field_int)
            return record->fields[i];
    return NULL;
}

/* Keeps the fields in ascending order; a field of the same number is replaced. */
int insert_field(RECORD *record, FIELD *field)
{
    int i = 0;
    if (field == NULL)
        return AN2K_MEMORY;
    while (i < record->num_fields && record->fields[i]->field_int < field->field_int)
        i++;
    if (i < record->num_fields && record->fields[i]->field_int == field->field_int)
    {
        free_field(record->fields[i]);
        record->fields[i] = field;
        return AN2K_OK;
    }
    if (grow(&record->fields, &record->alloc_fields, record->num_fields + 1))
        return AN2K_MEMORY;
    memmove(record->fields + i + 1, record->fields + i, (record->num_fields - i) * sizeof(FIELD *));
    record->fields[i] = field;
    record->num_fields++;
    return AN2K_OK;
}

int insert_record(ANSI_NIST *ansi_nist, RECORD *record, int index)
{
    if (index < 0 || index > ansi_nist->num_records)
        return AN2K_BAD_PARAMETER;
    if (grow(&ansi_nist->records, &ansi_nist->alloc_records, ansi_nist->num_records + 1))
        return AN2K_MEMORY;
    memmove(ansi_nist->records + index + 1, ansi_nist->records + index, (ansi_nist->num_records - index) * sizeof(RECORD *));
    ansi_nist->records[index] = record;
    ansi_nist->num_records++;
    return AN2K_OK;
}

const char *item_text(const RECORD *record, unsigned int field_int, int subfield, int item)
{
    FIELD *field = find_field(record, field_int);
    if (field == NULL || subfield >= field->num_subfields || item >= field->subfields[subfield]->num_items)
        return NULL;
    return (const char *)field->subfields[subfield]->items[item]->value;
}

int item_int(const RECORD *record, unsigned int field_int, int subfield, int item, int absent)
{
    const char *text = item_text(record, field_int, subfield, item);
    return text != NULL ? atoi(text) : absent;
}

static FIELD *format_field(unsigned int type, unsigned int field_int, const char *format, va_list args)
{
    char *text = NULL;
    int len = vasprintf(&text, format, args);
    FIELD *field = len < 0 ? NULL : parse_field_value(type, field_int, (unsigned char *)text, len);
    free(text);
    return field;
}

/* Sets a field to the formatted text (subfields split at RS, items at US). */
int set_field(RECORD *record, unsigned int field_int, const char *format, ...)
{
    va_list args;
    va_start(args, format);
    FIELD *field = format_field(record->type, field_int, format, args);
    va_end(args);
    return insert_field(record, field);
}

/* Appends the formatted text as one more subfield of the field. */
int add_entry(RECORD *record, unsigned int field_int, const char *format, ...)
{
    va_list args;
    va_start(args, format);
    FIELD *entry = format_field(record->type, field_int, format, args);
    va_end(args);
    FIELD *field = find_field(record, field_int);
    if (entry == NULL || field == NULL)
        return insert_field(record, entry);
    int res = append_subfield(field, entry->subfields[0]);
    if (res == AN2K_OK)
        entry->num_subfields = 0;
    free_field(entry);
    return res;
}

int set_image(RECORD *record, const unsigned char *image, int len)
{
    return insert_field(record, parse_field_value(record->type, IMAGE_FIELD, image, len));
}

/* Gives a malloc'd copy of the image bytes (at least one byte allocated). */
int get_image(const RECORD *record, unsigned char **image, int *len)
{
    FIELD *field = find_field(record, IMAGE_FIELD);
    ITEM *item = field != NULL && field->num_subfields > 0 && field->subfields[0]->num_items > 0 ? field->subfields[0]->items[0] : NULL;
    *len = item != NULL ? item->num_bytes : 0;
    if ((*image = malloc(*len + 1)) == NULL)
        return AN2K_MEMORY;
    if (item != NULL)
        memcpy(*image, item->value, *len);
    return AN2K_OK;
}

RECORD *copy_record(const RECORD *record)
{
    RECORD *copy = new_record(record->type);
    if (copy == NULL)
        return NULL;
    copy->total_bytes = record->total_bytes;
    copy->num_bytes = record->num_bytes;
    for (int f = 0; f < record->num_fields; f++)
    {
        FIELD *src = record->fields[f], *field = new_field(src->record_type, src->field_int);
        if (insert_field(copy, field))
        {
            free_record(copy);
            return NULL;
        }
        for (int s = 0; s < src->num_subfields; s++)
        {
            SUBFIELD *subfield = calloc(1, sizeof(SUBFIELD));
            if (append_subfield(field, subfield))
            {
                free(subfield);
                free_record(copy);
                return NULL;
            }
            subfield->rs_char = RS_CHAR;
            for (int i = 0; i < src->subfields[s]->num_items; i++)
            {
                ITEM *item = src->subfields[s]->items[i];
                if (append_item(subfield, new_item(item->value, item->num_bytes)))
                {
                    free_record(copy);
                    return NULL;
                }
            }
        }
    }
    return copy;
}

void free_item(ITEM *item)
{
    if (item == NULL)
        return;
    free(item->value);
    free(item);
}

void free_subfield(SUBFIELD *subfield)
{
    if (subfield == NULL)
        return;
    for (int i = 0; i < subfield->num_items; i++)
        free_item(subfield->items[i]);
    free(subfield->items);
    free(subfield);
}

void free_field(FIELD *field)
{
    if (field == NULL)
        return;
    for (int i = 0; i < field->num_subfields; i++)
        free_subfield(field->subfields[i]);
    free(field->subfields);
    free(field->id);
    free(field);
}

static void free_fields(RECORD *record)
{
    for (int i = 0; i < record->num_fields; i++)
        free_field(record->fields[i]);
    free(record->fields);
}

void free_record(RECORD *record)
{
    if (record == NULL)
        return;
    free_fields(record);
    free(record);
}

void free_list(LIST *list)
{
    if (list == NULL)
        return;
    for (int i = 0; i < list->num; i++)
        free(list->elems[i]);
    free(list->elems);
    free(list);
}

/* ---------------------------------------------------------------- small helpers */

int has_text(const char *text)
{
    return text != NULL && *text != 0;
}

const char *text_or_empty(const char *text)
{
    return text != NULL ? text : "";
}

/* Stores a malloc'd copy of an item's text in *out; an absent item leaves *out untouched. */
int take_text(const RECORD *record, unsigned int field_int, int subfield, int item, char **out)
{
    const char *text = item_text(record, field_int, subfield, item);
    if (text != NULL)
        *out = strdup(text);
    return text != NULL ? (int)strlen(text) : 0;
}

void copy_out(char *dst, int size, const char *src)
{
    if (dst == NULL || size <= 0)
        return;
    snprintf(dst, size, "%s", src != NULL ? src : "");
}

void today(char date[9])
{
    time_t now = time(NULL);
    strftime(date, 9, "%Y%m%d", localtime(&now));
}

static const char *const CGA_NAMES[] = {"NONE", "WSQ20", "JPEGB", "JPEGL", "JP2", "JP2L", "PNG"};

const char *cga_name(int code)
{
    return code >= 0 && code < 7 ? CGA_NAMES[code] : NULL;
}

int cga_code(const char *name)
{
    for (int i = 0; name != NULL && i < 7; i++)
        if (strcmp(name, CGA_NAMES[i]) == 0)
            return i;
    return -1;
}

int is_binary_type(unsigned int type)
{
    return type >= 3 && type <= 6;
}

int record_idc(const RECORD *record)
{
    return item_int(record, 2, 0, 0, 0);
}

/* One past the highest IDC held by the transaction's records, 0 when none holds one. */
int next_idc(const ANSI_NIST *ansi_nist)
{
    int idc = 0;
    for (int i = 0; i < ansi_nist->num_records; i++)
        if (ansi_nist->records[i]->type != 1 && record_idc(ansi_nist->records[i]) >= idc)
            idc = record_idc(ansi_nist->records[i]) + 1;
    return idc;
}

/* A Type-14 or 15 record holding the fields the legacy and 2011 calls share: LEN to FGP, COM and
   the image. */
RECORD *new_image_record(unsigned int type, int idc, int impression, const char *source, const char *date, int w, int h,
                         int slc, int thps, int tvps, const char *compression, int bpx, const char *position,
                         const char *comment, const unsigned char *image, int len)
{
    RECORD *record;
    if (compression == NULL || position == NULL || len < 0 || (image == NULL && len > 0) || (record = new_record(type)) == NULL)
        return NULL;
    if (set_field(record, 1, "0") || set_field(record, 2, "%02d", idc) || set_field(record, 3, "%d", impression) ||
        set_field(record, 4, "%s", text_or_empty(source)) || set_field(record, 5, "%s", date) ||
        set_field(record, 6, "%d", w) || set_field(record, 7, "%d", h) || set_field(record, 8, "%d", slc) ||
        set_field(record, 9, "%d", thps) || set_field(record, 10, "%d", tvps) || set_field(record, 11, "%s", compression) ||
        set_field(record, 12, "%d", bpx) || set_field(record, 13, "%s", position) ||
        (comment != NULL && set_field(record, 20, "%s", comment)) || (image != NULL && set_image(record, image, len)))
    {
        free_record(record);
        return NULL;
    }
    return record;
}

/* ---------------------------------------------------------------- packed structs and fields */


int layout_size(const int *layout)
{
    int size = 0;
    for (; *layout >= 0; layout++)
        size += *layout ? *layout : (int)sizeof(int);
    return size;
}

/* Appends one subfield holding the struct's members as items. */
int write_struct(RECORD *record, unsigned int field_int, const unsigned char *elem, const int *layout)
{
    SUBFIELD *subfield = calloc(1, sizeof(SUBFIELD));
    if (subfield == NULL)
        return AN2K_MEMORY;
    subfield->rs_char = RS_CHAR;
    for (; *layout >= 0; elem += *layout ? *layout : (int)sizeof(int), layout++)
    {
        char text[16];
        int value;
        if (*layout)
            snprintf(text, sizeof(text), "%.*s", *layout, (const char *)elem);
        else
            memcpy(&value, elem, sizeof(int)), snprintf(text, sizeof(text), "%d", value);
        if (append_item(subfield, new_item(text, strlen(text))))
        {
            free_subfield(subfield);
            return AN2K_MEMORY;
        }
    }
    FIELD *field = find_field(record, field_int);
    if (field == NULL && insert_field(record, field = new_field(record->type, field_int)))
    {
        free_subfield(subfield);
        return AN2K_MEMORY;
    }
    if (append_subfield(field, subfield))
    {
        free_subfield(subfield);
        return AN2K_MEMORY;
    }
    return AN2K_OK;
}

/* Fills a zeroed struct from a subfield's items. */
int read_struct(const SUBFIELD *subfield, unsigned char *elem, const int *layout)
{
    for (int i = 0; *layout >= 0; elem += *layout ? *layout : (int)sizeof(int), layout++, i++)
    {
        const char *text = i < subfield->num_items ? (const char *)subfield->items[i]->value : "";
        if (*layout)
            copy_out((char *)elem, *layout, text);
        else
        {
            int value = atoi(text);
            memcpy(elem, &value, sizeof(int));
        }
    }
    return AN2K_OK;
}

int write_list(RECORD *record, unsigned int field_int, const LIST *list, const int *layout)
{
    int res = AN2K_OK;
    for (int i = 0; list != NULL && i < list->num && res == AN2K_OK; i++)
        res = write_struct(record, field_int, list->elems[i], layout);
    return res;
}

/* A malloc'd list of the field's subfields, NULL when the record has none. */
LIST *read_list(const RECORD *record, unsigned int field_int, const int *layout)
{
    FIELD *field = find_field(record, field_int);
    LIST *list;
    if (field == NULL || (list = calloc(1, sizeof(LIST))) == NULL)
        return NULL;
    if ((list->elems = calloc(field->num_subfields + 1, sizeof(unsigned char *))) == NULL)
    {
        free(list);
        return NULL;
    }
    for (; list->num < field->num_subfields; list->num++)
    {
        if ((list->elems[list->num] = calloc(1, layout_size(layout))) == NULL)
        {
            free_list(list);
            return NULL;
        }
        read_struct(field->subfields[list->num], list->elems[list->num], layout);
    }
    return list;
}

int write_array(RECORD *record, unsigned int field_int, const void *array, int num, const int *layout)
{
    int res = AN2K_OK;
    for (int i = 0; array != NULL && i < num && res == AN2K_OK; i++)
        res = write_struct(record, field_int, (const unsigned char *)array + i * layout_size(layout), layout);
    return res;
}

/* A malloc'd contiguous array of the field's subfields, NULL when the record has none. */
void *read_array(const RECORD *record, unsigned int field_int, const int *layout, int *num)
{
    FIELD *field = find_field(record, field_int);
    unsigned char *array;
    *num = 0;
    if (field == NULL || (array = calloc(field->num_subfields + 1, layout_size(layout))) == NULL)
        return NULL;
    for (; *num < field->num_subfields; (*num)++)
        read_struct(field->subfields[*num], array + *num * layout_size(layout), layout);
    return array;
}

/* ---------------------------------------------------------------- reader */

static int parse_number(const unsigned char *buf, int len, int *pos, int *value)
{
    int start = *pos;
    *value = 0;
    while (*pos < len && buf[*pos] >= '0' && buf[*pos] <= '9' && *pos - start < 9)
        *value = *value * 10 + (buf[(*pos)++] - '0');
    return *pos > start;
}

static int parse_tagged(const unsigned char *buf, int avail, unsigned int type, RECORD **out)
{
    int pos = 0, rec_type, field_int, len;
    RECORD *record;
    /* LEN comes first and bounds the record */
    if (!parse_number(buf, avail, &pos, &rec_type) || (unsigned int)rec_type != type || pos >= avail || buf[pos++] != '.' ||
        !parse_number(buf, avail, &pos, &field_int) || field_int != 1 || pos >= avail || buf[pos++] != ':' ||
        !parse_number(buf, avail, &pos, &len) || len <= pos || len > avail || buf[len - 1] != FS_CHAR)
        return AN2K_BAD_PARAMETER;
    if ((record = new_record(type)) == NULL)
        return AN2K_MEMORY;
    record->total_bytes = record->num_bytes = len;
    for (pos = 0; pos < len - 1;)
    {
        int end;
        if (!parse_number(buf, len, &pos, &rec_type) || (unsigned int)rec_type != type || pos >= len || buf[pos++] != '.' ||
            !parse_number(buf, len, &pos, &field_int) || pos >= len || buf[pos++] != ':')
        {
            free_record(record);
            return AN2K_BAD_PARAMETER;
        }
        end = pos;
        if (field_int == IMAGE_FIELD)
            end = len - 1;
        while (field_int != IMAGE_FIELD && end < len - 1 && buf[end] != GS_CHAR)
            end++;
        if (insert_field(record, parse_field_value(type, field_int, buf + pos, end - pos)))
        {
            free_record(record);
            return AN2K_MEMORY;
        }
        pos = end + 1;
    }
    *out = record;
    return AN2K_OK;
}

static int parse_binary(const unsigned char *buf, int avail, unsigned int type, RECORD **out)
{
    const unsigned char *h = buf;
    int len;
    RECORD *record;
    if (avail < 18 || (len = (h[0] << 24) | (h[1] << 16) | (h[2] << 8) | h[3]) < 18 || len > avail)
        return AN2K_BAD_PARAMETER;
    if ((record = new_record(type)) == NULL)
        return AN2K_MEMORY;
    record->total_bytes = record->num_bytes = len;
    if (set_field(record, 1, "%d", len) || set_field(record, 2, "%d", h[4]) || set_field(record, 3, "%d", h[5]) ||
        set_field(record, 4, "%d\x1f%d\x1f%d\x1f%d\x1f%d\x1f%d", h[6], h[7], h[8], h[9], h[10], h[11]) ||
        set_field(record, 5, "%d", h[12]) || set_field(record, 6, "%d", (h[13] << 8) | h[14]) ||
        set_field(record, 7, "%d", (h[15] << 8) | h[16]) || set_field(record, 8, "%d", h[17]) ||
        set_image(record, buf + 18, len - 18))
    {
        free_record(record);
        return AN2K_MEMORY;
    }
    *out = record;
    return AN2K_OK;
}

void free_ansi_nist(ANSI_NIST *ansi_nist)
{
    if (ansi_nist == NULL)
        return;
    for (int i = 0; i < ansi_nist->num_records; i++)
        free_record(ansi_nist->records[i]);
    free(ansi_nist->records);
    free(ansi_nist);
}

/* Parses a whole transaction: the Type-1 record, then every record its CNT lists. */
EXPORT int read_ANSI_NIST_buffer(const unsigned char *buffer, int len, ANSI_NIST **oansi_nist)
{
    ANSI_NIST *ansi_nist;
    RECORD *record = NULL;
    int res, pos;
    if (buffer == NULL || len <= 0 || oansi_nist == NULL)
        return AN2K_BAD_PARAMETER;
    if ((ansi_nist = calloc(1, sizeof(ANSI_NIST))) == NULL)
        return AN2K_MEMORY;
    res = parse_tagged(buffer, len, 1, &record);
    if (res == AN2K_OK && (res = insert_record(ansi_nist, record, 0)) != AN2K_OK)
        free_record(record);
    if (res == AN2K_OK && find_field(record, 3) == NULL)
        res = AN2K_BAD_PARAMETER;
    pos = res == AN2K_OK ? record->total_bytes : 0;
    for (int i = 1; res == AN2K_OK && i < find_field(ansi_nist->records[0], 3)->num_subfields; i++)
    {
        unsigned int type = item_int(ansi_nist->records[0], 3, i, 0, 0);
        record = NULL;
        res = is_binary_type(type) ? parse_binary(buffer + pos, len - pos, type, &record)
                                   : parse_tagged(buffer + pos, len - pos, type, &record);
        if (res == AN2K_OK && (res = insert_record(ansi_nist, record, ansi_nist->num_records)) != AN2K_OK)
            free_record(record);
        if (res == AN2K_OK)
            pos += record->total_bytes;
    }
    if (res != AN2K_OK)
    {
        free_ansi_nist(ansi_nist);
        return res;
    }
    ansi_nist->version = item_int(ansi_nist->records[0], 2, 0, 0, 0);
    ansi_nist->num_bytes = pos;
    *oansi_nist = ansi_nist;
    return AN2K_OK;
}

/* ---------------------------------------------------------------- writer */

typedef struct
{
    unsigned char *data;
    int len, cap;
} BUFFER;

static int put(BUFFER *b, const void *data, int len)
{
    if (b->len + len > b->cap)
    {
        int cap = b->cap ? b->cap : 1024;
        while (cap < b->len + len)
            cap *= 2;
        unsigned char *p = realloc(b->data, cap);
        if (p == NULL)
            return AN2K_MEMORY;
        b->data = p;
        b->cap = cap;
    }
    memcpy(b->data + b->len, data, len);
    b->len += len;
    return AN2K_OK;
}

static int put_byte(BUFFER *b, int c)
{
    unsigned char byte = (unsigned char)c;
    return put(b, &byte, 1);
}

static int digits(int n)
{
    int d = 1;
    while (n >= 10)
        n /= 10, d++;
    return d;
}

static int write_tagged(BUFFER *out, RECORD *record)
{
    BUFFER body = {0};
    char tag[32];
    int res = AN2K_OK, prefix, len;
    for (int f = 0; f < record->num_fields && res == AN2K_OK; f++)
    {
        FIELD *field = record->fields[f];
        if (field->field_int == 1)
            continue;
        snprintf(tag, sizeof(tag), "%c%u.%03u:", GS_CHAR, record->type, field->field_int);
        res = put(&body, tag, strlen(tag));
        for (int s = 0; s < field->num_subfields && res == AN2K_OK; s++)
        {
            if (s > 0)
                res = put_byte(&body, RS_CHAR);
            for (int i = 0; i < field->subfields[s]->num_items && res == AN2K_OK; i++)
            {
                ITEM *item = field->subfields[s]->items[i];
                if (i > 0)
                    res = put_byte(&body, US_CHAR);
                if (res == AN2K_OK)
                    res = put(&body, item->value, item->num_bytes);
            }
        }
    }
    if (res == AN2K_OK)
        res = put_byte(&body, FS_CHAR);
    /* LEN counts its own digits */
    prefix = snprintf(tag, sizeof(tag), "%u.001:", record->type);
    for (len = prefix + 1 + body.len; digits(len) != len - prefix - body.len;)
        len = prefix + digits(len) + body.len;
    if (res == AN2K_OK && (res = set_field(record, 1, "%d", len)) == AN2K_OK)
    {
        record->total_bytes = record->num_bytes = len;
        snprintf(tag, sizeof(tag), "%u.001:%d", record->type, len);
        res = put(out, tag, strlen(tag));
    }
    if (res == AN2K_OK)
        res = put(out, body.data, body.len);
    free(body.data);
    return res;
}

static int write_binary(BUFFER *out, RECORD *record)
{
    FIELD *image = find_field(record, IMAGE_FIELD);
    int image_len = image != NULL ? image->subfields[0]->items[0]->num_bytes : 0, len = 18 + image_len;
    int hll = item_int(record, 6, 0, 0, 0), vll = item_int(record, 7, 0, 0, 0);
    unsigned char h[18] = {len >> 24, len >> 16, len >> 8, len, record_idc(record), item_int(record, 3, 0, 0, 0)};
    for (int i = 0; i < 6; i++)
        h[6 + i] = item_int(record, 4, 0, i, 255);
    h[12] = item_int(record, 5, 0, 0, 0);
    h[13] = hll >> 8, h[14] = hll, h[15] = vll >> 8, h[16] = vll;
    h[17] = item_int(record, 8, 0, 0, 0);
    record->total_bytes = record->num_bytes = len;
    if (put(out, h, 18) || (image != NULL && put(out, image->subfields[0]->items[0]->value, image_len)))
        return AN2K_MEMORY;
    return set_field(record, 1, "%d", len);
}

/* Rebuilds the Type-1 CNT from the records that follow it. */
static int update_cnt(ANSI_NIST *ansi_nist)
{
    BUFFER cnt = {0};
    char entry[48];
    int res = AN2K_OK;
    snprintf(entry, sizeof(entry), "1%c%d", US_CHAR, ansi_nist->num_records - 1);
    res = put(&cnt, entry, strlen(entry));
    for (int i = 1; i < ansi_nist->num_records && res == AN2K_OK; i++)
    {
        RECORD *record = ansi_nist->records[i];
        const char *idc = item_text(record, 2, 0, 0);
        snprintf(entry, sizeof(entry), "%c%u%c%.20s", RS_CHAR, record->type, US_CHAR, idc != NULL ? idc : "0");
        res = put(&cnt, entry, strlen(entry));
    }
    if (res == AN2K_OK)
        res = insert_field(ansi_nist->records[0], parse_field_value(1, 3, cnt.data, cnt.len));
    free(cnt.data);
    return res;
}

EXPORT int write_ANSI_NIST_2_buffer(unsigned char **pbuffer, int *len, ANSI_NIST *ansi_nist)
{
    BUFFER out = {0};
    int res;
    *len = 0;
    if (ansi_nist == NULL || ansi_nist->num_records < 1 || ansi_nist->records[0]->type != 1)
        return AN2K_BAD_PARAMETER;
    res = update_cnt(ansi_nist);
    for (int i = 0; i < ansi_nist->num_records && res == AN2K_OK; i++)
    {
        RECORD *record = ansi_nist->records[i];
        res = is_binary_type(record->type) ? write_binary(&out, record) : write_tagged(&out, record);
    }
    if (res != AN2K_OK)
    {
        free(out.data);
        return res;
    }
    *pbuffer = out.data;
    *len = out.len;
    return AN2K_OK;
}

/* ---------------------------------------------------------------- transaction calls */

EXPORT void free_ANSI_NIST(ANSI_NIST *ansi_nist)
{
    free_ansi_nist(ansi_nist);
}

EXPORT void free_ANSI_NIST_record(RECORD *record)
{
    free_record(record);
}

EXPORT void free_ANSI_NIST_buffer(void *buffer)
{
    free(buffer);
}

/* Deep copy of src into the struct dst (which may live in managed memory). */
EXPORT int rec_copy(RECORD *dst, const RECORD *src)
{
    RECORD *copy = copy_record(src);
    if (copy == NULL)
        return AN2K_MEMORY;
    *dst = *copy;
    free(copy);
    return AN2K_OK;
}

/* A transaction of one Type-1 record holding the fields the legacy and 2011 calls share. */
int new_transaction(ANSI_NIST **oansi_nist, int version, const char *tot, const char *date, int priority, const char *dai,
                    const char *ori, const char *tcn, const char *tcr, float nsr, float ntr)
{
    ANSI_NIST *ansi_nist;
    RECORD *record;
    if (oansi_nist == NULL || !has_text(tot) || !has_text(dai) || !has_text(ori) || !has_text(tcn))
        return AN2K_BAD_PARAMETER;
    ansi_nist = calloc(1, sizeof(ANSI_NIST));
    record = new_record(1);
    if (ansi_nist == NULL || record == NULL || insert_record(ansi_nist, record, 0) ||
        set_field(record, 1, "0") || set_field(record, 2, "%04d", version) || set_field(record, 3, "1\x1f" "0") ||
        set_field(record, 4, "%s", tot) || set_field(record, 5, "%s", date) ||
        (priority > 0 && set_field(record, 6, "%d", priority)) || set_field(record, 7, "%s", dai) ||
        set_field(record, 8, "%s", ori) || set_field(record, 9, "%s", tcn) ||
        (has_text(tcr) && set_field(record, 10, "%s", tcr)) || set_field(record, 11, "%05.2f", nsr) ||
        set_field(record, 12, "%05.2f", ntr))
    {
        if (ansi_nist == NULL || ansi_nist->num_records == 0)
            free_record(record);
        free_ansi_nist(ansi_nist);
        return AN2K_MEMORY;
    }
    ansi_nist->version = version;
    *oansi_nist = ansi_nist;
    return AN2K_OK;
}

float item_float(const RECORD *record, unsigned int field_int)
{
    const char *text = item_text(record, field_int, 0, 0);
    return text != NULL ? atof(text) : 0;
}

EXPORT int Create_ANSI_NIST(ANSI_NIST **oansi_nist, int version, const char *tot, int priority, const char *dai,
                            const char *ori, const char *tcn, const char *tcr, float nsr, float ntr, const char *domain)
{
    char date[9];
    int res;
    today(date);
    if ((res = new_transaction(oansi_nist, version, tot, date, priority, dai, ori, tcn, tcr, nsr, ntr)) != AN2K_OK)
        return res;
    if (has_text(domain) && set_field((*oansi_nist)->records[0], 13, "%s", domain))
    {
        free_ansi_nist(*oansi_nist);
        return AN2K_MEMORY;
    }
    return AN2K_OK;
}

EXPORT int GetEFTSType1_Info(const RECORD *record, int *version, char *tot, int *priority, char **dai, int *dai_len,
                             char **ori, int *ori_len, char **tcn, int *tcn_len, char **tcr, int *tcr_len, float *nsr,
                             float *ntr, char **domain, int *domain_len)
{
    if (record == NULL || record->type != 1)
        return AN2K_BAD_PARAMETER;
    *version = item_int(record, 2, 0, 0, 0);
    copy_out(tot, 12, item_text(record, 4, 0, 0));
    *priority = item_int(record, 6, 0, 0, 0);
    *dai_len = take_text(record, 7, 0, 0, dai);
    *ori_len = take_text(record, 8, 0, 0, ori);
    *tcn_len = take_text(record, 9, 0, 0, tcn);
    *tcr_len = take_text(record, 10, 0, 0, tcr);
    *nsr = item_float(record, 11);
    *ntr = item_float(record, 12);
    *domain_len = take_text(record, 13, 0, 0, domain);
    return AN2K_OK;
}

EXPORT int UpdateETFStype_1(RECORD *record, float nsr, float ntr)
{
    if (record == NULL || record->type != 1)
        return AN2K_BAD_PARAMETER;
    /* The record is the caller's copy: adding a field would land in the copy alone. */
    if (find_field(record, 11) == NULL || find_field(record, 12) == NULL)
        return AN2K_NOT_FOUND;
    if (set_field(record, 11, "%05.2f", nsr) || set_field(record, 12, "%05.2f", ntr))
        return AN2K_MEMORY;
    return AN2K_OK;
}
