/*
 * Stand-in for the native AN2K_LIB.dll, which cannot be had here. Written from its C# callers
 * (src/) and the public ANSI/NIST-ITL record layout: it builds, parses and writes real
 * ANSI/NIST-ITL bytes. Shared structures and helpers of the stand-in's files.
 */
#ifndef AN2K_H
#define AN2K_H

#include <stddef.h>

#define AN2K_OK 0
#define AN2K_BAD_PARAMETER -1
#define AN2K_MEMORY -2
#define AN2K_NOT_FOUND -3
#define AN2K_GENERIC -4

#define FS_CHAR 0x1C
#define GS_CHAR 0x1D
#define RS_CHAR 0x1E
#define US_CHAR 0x1F

#define IMAGE_FIELD 999

#define EXPORT __attribute__((visibility("default")))

#pragma pack(push, 1)
typedef struct
{
    int num_bytes;
    unsigned char *value; /* num_bytes bytes, NUL-terminated */
} ITEM;

typedef struct
{
    int num_bytes;
    int num_items;
    int alloc_items;
    ITEM **items;
    int rs_char;
} SUBFIELD;

typedef struct
{
    char *id;
    unsigned int record_type;
    unsigned int field_int;
    int num_bytes;
    int num_subfields;
    int alloc_subfields;
    SUBFIELD **subfields;
    int gs_char;
} FIELD;

typedef struct
{
    unsigned int type;
    int total_bytes;
    int num_bytes;
    int num_fields;
    int alloc_fields;
    FIELD **fields;
    int fs_char;
} RECORD;

typedef struct
{
    unsigned int version;
    int num_bytes;
    int num_records;
    int alloc_records;
    RECORD **records;
} ANSI_NIST;

/* The legacy lists: a count and an array of element pointers. */
typedef struct
{
    int num;
    unsigned char **elems;
} LIST;
#pragma pack(pop)

/* A layout lists the members of a packed struct: 0 for an int, n for a char[n]; -1 ends it. */
extern const int AMP_LAYOUT[], SEG_LAYOUT[], NQM_LAYOUT[], ALT_LAYOUT[];

ITEM *new_item(const void *data, int len);
RECORD *new_record(unsigned int type);
FIELD *new_field(unsigned int record_type, unsigned int field_int);
FIELD *parse_field_value(unsigned int record_type, unsigned int field_int, const unsigned char *text, int len);
int append_subfield(FIELD *field, SUBFIELD *subfield);
int append_item(SUBFIELD *subfield, ITEM *item);
int insert_field(RECORD *record, FIELD *field);
int insert_record(ANSI_NIST *ansi_nist, RECORD *record, int index);
FIELD *find_field(const RECORD *record, unsigned int field_int);
const char *item_text(const RECORD *record, unsigned int field_int, int subfield, int item);
int item_int(const RECORD *record, unsigned int field_int, int subfield, int item, int absent);
float item_float(const RECORD *record, unsigned int field_int);
RECORD *new_image_record(unsigned int type, int idc, int impression, const char *source, const char *date, int w, int h,
                         int slc, int thps, int tvps, const char *compression, int bpx, const char *position,
                         const char *comment, const unsigned char *image, int len);
int set_field(RECORD *record, unsigned int field_int, const char *format, ...);
int add_entry(RECORD *record, unsigned int field_int, const char *format, ...);
int set_image(RECORD *record, const unsigned char *image, int len);
int get_image(const RECORD *record, unsigned char **image, int *len);
RECORD *copy_record(const RECORD *record);
void free_item(ITEM *item);
void free_subfield(SUBFIELD *subfield);
void free_field(FIELD *field);
void free_record(RECORD *record);
void free_ansi_nist(ANSI_NIST *ansi_nist);
void free_list(LIST *list);
int new_transaction(ANSI_NIST **oansi_nist, int version, const char *tot, const char *date, int priority, const char *dai,
                    const char *ori, const char *tcn, const char *tcr, float nsr, float ntr);

int has_text(const char *text);
const char *text_or_empty(const char *text);
int take_text(const RECORD *record, unsigned int field_int, int subfield, int item, char **out);
void copy_out(char *dst, int size, const char *src);
void today(char date[9]);
const char *cga_name(int code);
int cga_code(const char *name);
int is_binary_type(unsigned int type);
int record_idc(const RECORD *record);
int next_idc(const ANSI_NIST *ansi_nist);

int write_struct(RECORD *record, unsigned int field_int, const unsigned char *elem, const int *layout);
int read_struct(const SUBFIELD *subfield, unsigned char *elem, const int *layout);
int layout_size(const int *layout);
int write_list(RECORD *record, unsigned int field_int, const LIST *list, const int *layout);
LIST *read_list(const RECORD *record, unsigned int field_int, const int *layout);
int write_array(RECORD *record, unsigned int field_int, const void *array, int num, const int *layout);
void *read_array(const RECORD *record, unsigned int field_int, const int *layout, int *num);

#endif
