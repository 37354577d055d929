/*
 * Stand-in for tpp.dll, the maker's conversion engine and unit protocol, which cannot be had.
 * It exports the tppdll_* functions that Zennetia.Tpp.TppSession calls and computes every answer
 * from its input, in the plain text formats below. Built as libtpp.so, which Mono loads for
 * [DllImport("tpp.dll")]. Strings cross as BSTRs: a malloc'ed block holding a 4-byte byte count,
 * the UTF-16 characters and a 16-bit 0, the pointer pointing at the characters.
 *
 * Parameter file (.tpf): UTF-8 text, first line "ZTPF 1", then one "key=value" a line; blank
 * lines and lines starting with '#' are skipped.
 *   model=<name>                   product model
 *   family=<name>                  product family
 *   productType=<n>                product type bits (the program's ProductModelType); a file
 *                                  without it, or with 0, fails to load
 *   parameterTime=<n>              when the parameters were programmed, Unix seconds (UTC)
 *   ctn=<ctn>                      the unit's CTN (Globalstar, Iridium)
 *   esn=<n>                        Globalstar ESN, decimal
 *   imei=<n>                       Iridium IMEI
 *   unit=<ctn>,<decimal Argos ID>  an Argos transmitter the file programs; one line each
 *   iridiumMortalityType=<n>       which priority-message workaround the firmware needs
 *   resolution=<fields>            a resolution-and-range line, given out as
 *                                  "resolutionRecord,<fields>"
 *   geofence=<name>,<lat> <lon>,<lat> <lon>,<lat> <lon>[,...]   a polygon, 3 corners or more
 *   message=<record>,<field count>,<first type bit>,<type bits>,<type value>
 *                                  a message layout: a payload whose type bits hold the value
 *                                  becomes a <record> line of <field count> fields
 *   field=<index>,<first bit>,<bits>,<scale>,<offset>
 *                                  a field of the last message layout: the payload's bits, counted
 *                                  from the first byte's highest bit, read as an unsigned number;
 *                                  value = number * scale + offset, written with as many decimals
 *                                  as scale has
 *   datalog=<record>,<field count>,<bytes>,<first type bit>,<type bits>,<type value>
 *                                  a log entry layout: an entry of <bytes> bytes whose type bits
 *                                  hold the value becomes a <record> line; its field= lines
 *                                  (index 2 and up) count bits from the entry's first byte
 *   sstUnit=<ctn>,<VHF MHz>,<frequency set 1-4>   an SST unit the file programs; one line each
 *   sstPassword=<text>             the SST units' password
 *   sstCoding=<n>                  their coding (the program's CodingType, from 0)
 *   blackoutDuration=<text>        their default blackout duration, as shown
 *   schedule=<name>,<period>,<on>,<first on>   a transmitter's schedule ("sst", "vhf"): on for
 *                                  <on> seconds every <period> seconds from <first on> (Unix)
 *
 * Decoding: a line "packedMessageRecord,<time>,<Argos ID>,,<satellite>,<hits>,<ESN>,<IMEI>,
 * <payload as hex bytes>[,<signal strength>,...]" becomes a line of the layout that matches its
 * payload, with fields 1 to 7 copied and the layout's fields filled (an unpackedMessageRecord's
 * field 8 is the signal strength); a payload no layout matches becomes
 * "unhandledMessageRecord" with the hex bytes and an error. Other lines pass unchanged. With an
 * encryption key set (hex bytes), the payload is first XORed with the key, repeated.
 *
 * Globalstar and Iridium programming info: the parameter bytes, base64, are a parameter file.
 * Writing the parameters writes that file with the model, CTN, ESN and IMEI loaded with it.
 *
 * A connected unit: the folder named by ZENNETIA_TPP_UNIT answers on every port. It holds its
 * parameter file "unit.tpf"; its log memory, "log" for data and "events" for the event log, one
 * entry a line as hex bytes; its clock "clock" (the seconds its clock runs ahead of the PC); its
 * magnet sensor "magnet" ("1" when a magnet is on it); and "logging", which logging the unit has
 * switched on. Log memory: pages of 256 bytes, data from 0x1000 to 0x41000, events from 0x41000 to
 * 0x51000, each entry taking the next bytes of its region.
 *
 * Datalog file (.tdf), as a download writes it: the line "ZTDF 1", the unit's parameter file with
 * each line after "P ", then each log entry downloaded as "L <offset> <hex bytes>" (data) or
 * "E <offset> <hex bytes>" (event log).
 *
 * SST file (.tsf), as an SST session writes it: the line "ZTSF 1", the "P " lines, then each log
 * page as "packedDatalogRecord,<offset>,<256 hex bytes>" or "packedEventlogRecord,...".
 * Decoding a .tdf or .tsf: each entry, or each page's entries one after the other until only
 * 0xFF bytes are left, becomes a line "<record>,<offset>,<fields 2 and up>" of the log entry
 * layout that matches it, else "invalidDatalogRecord,<offset>,,,<hex bytes>,#<why>"; the lines end
 * with "endOfFileRecord". The parameters are the file's own "P " lines, or the parameter file
 * loaded in the session when the caller asks for it.
 *
 * The SST modem (pass-through calls): the local modem is always there; the unit it reaches is the
 * connected-unit folder, when its unit.tpf has an sstUnit= line for the CTN asked for, else the
 * unit does not answer (a lost unit). The folder may also hold "battery" ("<main volts> <VHF
 * volts>"), "signal" (the dBm the link receives, -60 when missing; RSSI = (dBm + 120) * 2) and
 * "gps" ("<latitude> <longitude> <altitude m> <horizontal error m> <PDOP>", the fix the unit gets;
 * none when missing). The unit keeps in it "reported" (how many "log" entries it has reported),
 * "blackout" ("<start> <end>", Unix seconds) and "test" (the last test file written to it).
 * A forwarded message is a packet as hex: its first byte a PacketType, the answer likewise:
 *   Connect "<ctn>,<password>"  -> LinkLevel1Status <rssi>, or CommandRejected for a wrong
 *                                  password (not checked in "diagnostic" power mode)
 *   ReadSystemInfo              -> SystemInfoAvailable <battery mV, 2 bytes> <rssi>
 *   ReadFile "<name>"           -> FileSizeAvailable <size, 4 bytes>: "parameters" (unit.tpf),
 *                                  "test,<bytes>" (a test file of bytes 0, 1, ... 255, 0, ...),
 *                                  "datalog" (all entries), "datalog,unreported" (the entries after
 *                                  the reported ones), "datalog,<from>,<to>" (the entries whose
 *                                  field 2 of their layout, Unix seconds, lies in the range) or
 *                                  "events"; the log as pages: records of a 2-byte page
 *                                  number and 256 bytes, an entry that would cross a page's end
 *                                  starting the next page, the rest padded with 0xFF)
 *   ReadFileData <offset, 4 bytes> <count, 2 bytes, at most 1032: four page records>
 *                               -> FileDataAvailable <bytes>; reading the last byte of "datalog"
 *                                  or "datalog,unreported" counts every entry reported
 *   WriteFile "<name>,<size>"   -> WriteBufferReady: "parameters" (becomes unit.tpf once it is
 *                                  whole and loads, else ParameterError) or "test"
 *   WriteFileData <offset, 4 bytes> <at most 512 bytes> -> CommandAcknowledged, or
 *                                  FileTransferComplete for the last bytes
 *   ClientRequest <message type> <text> -> ServerResponse <message type> <text>:
 *                                  AcquireNewGps -> CommandAccepted "<now>,<lat>,<lon>,<altitude>,
 *                                  <horizontal error>,<PDOP>", or CommandRejected with no "gps";
 *                                  SetBlackoutPeriod "<start>,<end>,<now>" -> BlackoutSetResults
 *                                  "<start>,<end>" (end 0: start plus the TPF's blackoutDuration,
 *                                  its number in hours, or days or minutes by the word after it)
 *   Ping <bytes>                -> CommandAcknowledged <the bytes, one bit flipped for each dB
 *                                  under -100> <rssi>
 *   MonitorCommand "password"   -> MonitorResponse <the unit's password> (diagnostic mode only)
 *   Disconnect                  -> CommandAcknowledged
 * Numbers are big-endian. sstDump901PacketLog writes the packets as a Link Debug Report: lines
 * "Zennetia Debug Report", "Report Format,1", "Headers Row,4", "Time,Type,Description", then
 * "<yyyy.MM.dd HH:mm:ss>,Sent|Received|Error,<hex or why>".
 * TGS RX test (on a port, as unit commands): the receiver hears the unit's "signal"; each stats
 * call gives the RSSI in dBm, carrier sense against -100 dBm (flag 1), 32 bytes and the bit
 * errors the Ping above would have.
 *
 * Models: the stand-in counts a model whose name starts with "FACTORY" as a factory model.
 */
#include <ctype.h>
#include <math.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define EXPORT __attribute__((visibility("default")))
#define MAX_SESSIONS 25
#define MAX_ITEMS 64
#define LINE 512

typedef uint16_t *BSTR;
typedef void (*progress_reporter)(void *state, int32_t step, int32_t totalSteps);

/* ---- strings ---------------------------------------------------------------------------- */

static char *from_bstr(const uint16_t *b)
{
    size_t n = b ? ((const uint32_t *)b)[-1] / 2 : 0, o = 0;
    char *s = malloc(n * 3 + 1);
    for (size_t i = 0; i < n; i++) {
        uint16_t c = b[i];
        if (c < 0x80) s[o++] = (char)c;
        else if (c < 0x800) { s[o++] = (char)(0xC0 | (c >> 6)); s[o++] = (char)(0x80 | (c & 0x3F)); }
        else { s[o++] = (char)(0xE0 | (c >> 12)); s[o++] = (char)(0x80 | ((c >> 6) & 0x3F)); s[o++] = (char)(0x80 | (c & 0x3F)); }
    }
    s[o] = 0;
    return s;
}

static BSTR to_bstr(const char *s)
{
    size_t n = strlen(s), o = 0;
    uint32_t *block = malloc(4 + (n + 1) * 2);
    uint16_t *b = (uint16_t *)(block + 1);
    for (size_t i = 0; i < n;) {
        unsigned char c = (unsigned char)s[i];
        if (c < 0x80) { b[o++] = c; i++; }
        else if ((c & 0xE0) == 0xC0 && i + 1 < n) { b[o++] = (uint16_t)(((c & 0x1F) << 6) | (s[i + 1] & 0x3F)); i += 2; }
        else if (i + 2 < n) { b[o++] = (uint16_t)(((c & 0x0F) << 12) | ((s[i + 1] & 0x3F) << 6) | (s[i + 2] & 0x3F)); i += 3; }
        else i++;
    }
    b[o] = 0;
    block[0] = (uint32_t)(o * 2);
    return b;
}

static void free_bstr(BSTR b)
{
    if (b) free(((uint32_t *)b) - 1);
}

/* A growing text buffer. */
typedef struct { char *s; size_t len, cap; } text;

static void put(text *t, const char *s)
{
    size_t n = strlen(s);
    if (t->len + n + 1 > t->cap) {
        t->cap = (t->len + n + 1) * 2;
        t->s = realloc(t->s, t->cap);
    }
    memcpy(t->s + t->len, s, n + 1);
    t->len += n;
}

static char *read_file(const char *path)
{
    FILE *f = fopen(path, "rb");
    if (!f) return NULL;
    text t = {0};
    char chunk[4096];
    size_t n;
    put(&t, "");
    while ((n = fread(chunk, 1, sizeof chunk - 1, f)) > 0) { chunk[n] = 0; put(&t, chunk); }
    fclose(f);
    return t.s;
}

/* ---- parameter files ---------------------------------------------------------------------- */

typedef struct { int index, first, bits, decimals; double scale, offset; } field_layout;
typedef struct {
    char record[64];
    int fields, type_first, type_bits;
    uint64_t type_value;
    int count, bytes;
    field_layout field[MAX_ITEMS];
} message_layout;
typedef struct { char name[64]; int corners; double lat[MAX_ITEMS], lon[MAX_ITEMS]; } geofence;
typedef struct {
    char *source;
    char model[LINE], family[LINE], ctn[64], esn[64], imei[64];
    uint32_t product_type, parameter_time;
    int mortality_type, units, resolutions, geofences, messages, datalogs, sst_units, schedules, coding;
    char sst_unit[MAX_ITEMS][LINE], password[LINE], blackout[LINE], schedule_name[8][64];
    uint32_t schedule[8][3];
    message_layout datalog[16], *last;
    char unit_ctn[MAX_ITEMS][64], unit_id[MAX_ITEMS][64];
    char resolution[MAX_ITEMS][LINE];
    geofence fence[16];
    message_layout message[16];
} parameters;

static int decimals_of(const char *number)
{
    const char *dot = strchr(number, '.');
    return dot ? (int)strspn(dot + 1, "0123456789") : 0;
}

static int copy_value(char *to, size_t size, const char *value)
{
    if (strlen(value) >= size) return 0;
    strcpy(to, value);
    return 1;
}

/* Reads a parameter file's text; on failure says why in error and returns NULL. */
static parameters *parse_parameters(const char *source, char *error, size_t errorSize)
{
    parameters *p = calloc(1, sizeof *p);
    char *copy = strdup(source), *save = NULL;
    int number = 0, ok = 1;
    p->mortality_type = -1;
    for (char *line = strtok_r(copy, "\n", &save); line && ok; line = strtok_r(NULL, "\n", &save)) {
        number++;
        line[strcspn(line, "\r")] = 0;
        if (number == 1) {
            ok = strcmp(line, "ZTPF 1") == 0;
            if (!ok) snprintf(error, errorSize, "Not a parameter file: the first line is not \"ZTPF 1\".");
            continue;
        }
        if (line[0] == 0 || line[0] == '#') continue;
        char *value = strchr(line, '=');
        if (!value) { snprintf(error, errorSize, "Parameter file line %d has no '='.", number); ok = 0; break; }
        *value++ = 0;
        char extra;
        if (!strcmp(line, "model")) ok = copy_value(p->model, sizeof p->model, value);
        else if (!strcmp(line, "family")) ok = copy_value(p->family, sizeof p->family, value);
        else if (!strcmp(line, "ctn")) ok = copy_value(p->ctn, sizeof p->ctn, value);
        else if (!strcmp(line, "esn")) ok = copy_value(p->esn, sizeof p->esn, value);
        else if (!strcmp(line, "imei")) ok = copy_value(p->imei, sizeof p->imei, value);
        else if (!strcmp(line, "productType")) ok = sscanf(value, "%u%c", &p->product_type, &extra) == 1;
        else if (!strcmp(line, "parameterTime")) ok = sscanf(value, "%u%c", &p->parameter_time, &extra) == 1;
        else if (!strcmp(line, "iridiumMortalityType")) ok = sscanf(value, "%d%c", &p->mortality_type, &extra) == 1;
        else if (!strcmp(line, "unit")) {
            char *comma = strchr(value, ',');
            ok = comma && p->units < MAX_ITEMS && comma - value < 64 && strlen(comma + 1) < 64 && strspn(comma + 1, "0123456789") == strlen(comma + 1) && comma[1];
            if (ok) {
                *comma = 0;
                strcpy(p->unit_ctn[p->units], value);
                strcpy(p->unit_id[p->units++], comma + 1);
            }
        }
        else if (!strcmp(line, "resolution")) {
            ok = p->resolutions < MAX_ITEMS && strlen(value) + 17 < LINE && strchr(value, ',');
            if (ok) snprintf(p->resolution[p->resolutions++], LINE, "resolutionRecord,%s", value);
        }
        else if (!strcmp(line, "geofence")) {
            geofence *g = &p->fence[p->geofences];
            char *part = strtok(value, ",");
            ok = p->geofences < 16 && part && copy_value(g->name, sizeof g->name, part);
            while (ok && (part = strtok(NULL, ",")) != NULL)
                ok = g->corners < MAX_ITEMS && sscanf(part, "%lf %lf%c", &g->lat[g->corners], &g->lon[g->corners], &extra) == 2 && ++g->corners;
            ok = ok && g->corners >= 3;
            if (ok) p->geofences++;
        }
        else if (!strcmp(line, "message")) {
            message_layout *m = &p->message[p->messages];
            char *comma = strchr(value, ',');
            unsigned long long type;
            ok = p->messages < 16 && comma && comma - value < 64;
            if (ok) {
                *comma = 0;
                strcpy(m->record, value);
                ok = sscanf(comma + 1, "%d,%d,%d,%llu%c", &m->fields, &m->type_first, &m->type_bits, &type, &extra) == 4
                    && m->fields > 8 && m->type_first >= 0 && m->type_bits > 0 && m->type_bits <= 32;
                m->type_value = type;
                if (ok) p->last = &p->message[p->messages++];
            }
        }
        else if (!strcmp(line, "datalog")) {
            message_layout *m = &p->datalog[p->datalogs];
            char *comma = strchr(value, ',');
            unsigned long long type;
            ok = p->datalogs < 16 && comma && comma - value < 64;
            if (ok) {
                *comma = 0;
                strcpy(m->record, value);
                ok = sscanf(comma + 1, "%d,%d,%d,%d,%llu%c", &m->fields, &m->bytes, &m->type_first, &m->type_bits, &type, &extra) == 5
                    && m->fields > 2 && m->bytes > 0 && m->bytes <= 256 && m->type_first >= 0 && m->type_bits > 0 && m->type_bits <= 32
                    && m->type_first + m->type_bits <= m->bytes * 8;
                m->type_value = type;
                if (ok) p->last = &p->datalog[p->datalogs++];
            }
        }
        else if (!strcmp(line, "sstUnit")) {
            int set;
            char vhf[64];
            ok = p->sst_units < MAX_ITEMS && strlen(value) < LINE && sscanf(value, "%*[^,],%63[^,],%d%c", vhf, &set, &extra) == 2 && set >= 1 && set <= 4;
            if (ok) strcpy(p->sst_unit[p->sst_units++], value);
        }
        else if (!strcmp(line, "sstPassword")) ok = copy_value(p->password, sizeof p->password, value);
        else if (!strcmp(line, "sstCoding")) ok = sscanf(value, "%d%c", &p->coding, &extra) == 1 && p->coding >= 0 && p->coding <= 2;
        else if (!strcmp(line, "blackoutDuration")) ok = copy_value(p->blackout, sizeof p->blackout, value);
        else if (!strcmp(line, "schedule")) {
            uint32_t *t = p->schedule[p->schedules];
            ok = p->schedules < 8 && sscanf(value, "%63[^,],%u,%u,%u%c", p->schedule_name[p->schedules], &t[0], &t[1], &t[2], &extra) == 4
                && t[0] > 0 && t[1] > 0 && t[1] <= t[0];
            if (ok) p->schedules++;
        }
        else if (!strcmp(line, "field")) {
            message_layout *m = p->last;
            char scale[64];
            ok = m && m->count < MAX_ITEMS;
            if (ok) {
                field_layout *f = &m->field[m->count];
                ok = sscanf(value, "%d,%d,%d,%63[^,],%lf%c", &f->index, &f->first, &f->bits, scale, &f->offset, &extra) == 5
                    && f->index >= (m->bytes ? 2 : 8) && f->index < m->fields && f->first >= 0 && f->bits > 0 && f->bits <= 64
                    && sscanf(scale, "%lf%c", &f->scale, &extra) == 1;
                f->decimals = decimals_of(scale);
                if (ok) m->count++;
            }
        }
        else { snprintf(error, errorSize, "Parameter file line %d: unknown setting \"%s\".", number, line); ok = 0; break; }
        if (!ok && !error[0]) snprintf(error, errorSize, "Parameter file line %d: bad value for \"%s\".", number, line);
    }
    free(copy);
    if (ok && number == 0) { snprintf(error, errorSize, "The parameter file is empty."); ok = 0; }
    else if (ok && !p->product_type) { snprintf(error, errorSize, "The parameter file gives no product type."); ok = 0; }
    if (!ok) { free(p); return NULL; }
    p->source = strdup(source);
    return p;
}

static void free_parameters(parameters *p)
{
    if (p) { free(p->source); free(p); }
}

/* ---- sessions ----------------------------------------------------------------------------- */

typedef struct {
    int used;
    char name[128], error[1024], port[256];
    parameters *params, *unit;
    unsigned char key[256];
    int key_length, port_open;
    int sst_open, sst_diagnostic, rx_frequency;     /* the SST modem and the TGS receiver */
    char sst_ctn[64], sst_file[32];
    int sst_write;                                  /* the bytes a WriteFile announced, 0 when reading */
    text sst_log;
} session;

static session sessions[MAX_SESSIONS];

static session *find(const uint16_t *name)
{
    char *n = from_bstr(name);
    session *found = NULL;
    for (int i = 0; i < MAX_SESSIONS && !found; i++)
        if (sessions[i].used && !strcmp(sessions[i].name, n)) found = &sessions[i];
    free(n);
    return found;
}

static int fail(session *s, const char *message)
{
    snprintf(s->error, sizeof s->error, "%s", message);
    return 1;
}

static int succeed(session *s)
{
    s->error[0] = 0;
    return 0;
}

#define SESSION(name) session *s = find(name); if (!s) return 2

static int load(session *s, const char *source)
{
    char error[512] = "";
    parameters *p = parse_parameters(source, error, sizeof error);
    if (!p) return fail(s, error);
    free_parameters(s->params);
    s->params = p;
    return succeed(s);
}

static int need_parameters(session *s)
{
    return s->params ? 0 : fail(s, "No parameter file is loaded.");
}

EXPORT int32_t tppdll_createSession(const uint16_t *name)
{
    char *n = from_bstr(name);
    int result = 1;
    if (!find(name) && strlen(n) < sizeof sessions[0].name)
        for (int i = 0; i < MAX_SESSIONS; i++)
            if (!sessions[i].used) {
                memset(&sessions[i], 0, sizeof sessions[i]);
                sessions[i].used = 1;
                strcpy(sessions[i].name, n);
                result = 0;
                break;
            }
    free(n);
    return result;
}

EXPORT int32_t tppdll_destroySession(const uint16_t *name)
{
    SESSION(name);
    free_parameters(s->params);
    free_parameters(s->unit);
    free(s->sst_log.s);
    memset(s, 0, sizeof *s);
    return 0;
}

EXPORT BSTR tppdll_getLastSessionErrorEx(const uint16_t *name, uint8_t replaceDoubleQuotesFlag)
{
    session *s = find(name);
    char error[1024];
    snprintf(error, sizeof error, "%s", s ? s->error : "No such session.");
    if (replaceDoubleQuotesFlag)
        for (char *c = error; *c; c++) if (*c == '"') *c = '\'';
    return to_bstr(error);
}

EXPORT int32_t tppdll_getSecoNumber(void)
{
    return 100;
}

/* The stand-in's hex Argos ID is the decimal ID's value itself. */
EXPORT int32_t tppdll_convertDecimalArgosIdToHex(int32_t decimalId, int32_t *hexArgosId)
{
    *hexArgosId = decimalId;
    return decimalId < 0;
}

EXPORT int32_t tppdll_readParameterFile(const uint16_t *name, const uint16_t *fileName)
{
    SESSION(name);
    char *path = from_bstr(fileName), *source = read_file(path);
    char message[1024];
    int result;
    snprintf(message, sizeof message, "Cannot read the parameter file %s.", path);
    result = source ? load(s, source) : fail(s, message);
    free(source);
    free(path);
    return result;
}

EXPORT int32_t tppdll_writeParameterFile(const uint16_t *name, const uint16_t *fileName)
{
    SESSION(name);
    if (need_parameters(s)) return 1;
    char *path = from_bstr(fileName);
    FILE *f = fopen(path, "wb");
    parameters *p = s->params;
    size_t n = strlen(p->source);
    /* The model, CTN, ESN and IMEI loaded with programming info follow the file's lines; the last wins. */
    int ok = f && fputs(p->source, f) >= 0 && (n == 0 || p->source[n - 1] == '\n' || fputc('\n', f) != EOF);
    const char *key[] = { "model", "ctn", "esn", "imei" }, *value[] = { p->model, p->ctn, p->esn, p->imei };
    for (int i = 0; ok && i < 4; i++)
        if (value[i][0]) ok = fprintf(f, "%s=%s\n", key[i], value[i]) >= 0;
    int result = ok ? succeed(s) : fail(s, "Cannot write the parameter file.");
    if (f) fclose(f);
    free(path);
    return result;
}

/* Objects: model, ctn, esn, imei, parameterTime, argosUnits ("ctn,id;ctn,id"), sstUnits
   ("ctn,vhf,set;..."), sstPassword, sstCoding, blackoutDuration. */
static int object_value(session *s, parameters *p, const char *object, BSTR *value)
{
    text t = {0};
    char number[32];
    put(&t, "");
    if (!strcmp(object, "model")) put(&t, p->model);
    else if (!strcmp(object, "ctn")) put(&t, p->ctn[0] || !p->units ? p->ctn : p->unit_ctn[0]);
    else if (!strcmp(object, "esn")) put(&t, p->esn);
    else if (!strcmp(object, "imei")) put(&t, p->imei);
    else if (!strcmp(object, "parameterTime")) { snprintf(number, sizeof number, "%u", p->parameter_time); put(&t, number); }
    else if (!strcmp(object, "argosUnits"))
        for (int i = 0; i < p->units; i++) {
            if (i) put(&t, ";");
            put(&t, p->unit_ctn[i]);
            put(&t, ",");
            put(&t, p->unit_id[i]);
        }
    else if (!strcmp(object, "sstUnits"))
        for (int i = 0; i < p->sst_units; i++) {
            if (i) put(&t, ";");
            put(&t, p->sst_unit[i]);
        }
    else if (!strcmp(object, "sstPassword")) put(&t, p->password);
    else if (!strcmp(object, "sstCoding")) { snprintf(number, sizeof number, "%d", p->coding); put(&t, number); }
    else if (!strcmp(object, "blackoutDuration")) put(&t, p->blackout);
    else { free(t.s); return fail(s, "Unknown object."); }
    *value = to_bstr(t.s);
    free(t.s);
    return succeed(s);
}

EXPORT int32_t tppdll_getObject(const uint16_t *name, const uint16_t *objectName, BSTR *objectValue)
{
    SESSION(name);
    *objectValue = to_bstr("");
    if (need_parameters(s)) return 1;
    char *object = from_bstr(objectName);
    free_bstr(*objectValue);
    int result = object_value(s, s->params, object, objectValue);
    if (result) *objectValue = to_bstr("");
    free(object);
    return result;
}

/* The only object set is the encryption key, hex bytes; "" clears it. */
EXPORT int32_t tppdll_setObject(const uint16_t *name, const uint16_t *objectName, const uint16_t *objectValue)
{
    SESSION(name);
    char *object = from_bstr(objectName), *value = from_bstr(objectValue);
    size_t n = strlen(value);
    int result = 0;
    if (strcmp(object, "encryptionKey")) result = fail(s, "Unknown object.");
    else if (n % 2 || n / 2 > sizeof s->key || strspn(value, "0123456789abcdefABCDEF") != n) result = fail(s, "The encryption key is not hex bytes.");
    else {
        for (size_t i = 0; i < n / 2; i++) sscanf(value + 2 * i, "%2hhx", &s->key[i]);
        s->key_length = (int)(n / 2);
        succeed(s);
    }
    free(object);
    free(value);
    return result;
}

EXPORT int32_t tppdll_getParameterForModel(const uint16_t *name, const uint16_t *modelName, const uint16_t *parameterName, BSTR *parameterValue)
{
    SESSION(name);
    char *model = from_bstr(modelName), *parameter = from_bstr(parameterName);
    int result = 0;
    if (strcmp(parameter, "factoryModel")) { result = fail(s, "Unknown model parameter."); *parameterValue = to_bstr(""); }
    else { *parameterValue = to_bstr(strncmp(model, "FACTORY", 7) ? "0" : "1"); succeed(s); }
    free(model);
    free(parameter);
    return result;
}

EXPORT int32_t tppdll_getProductFamily(const uint16_t *name, BSTR *family)
{
    SESSION(name);
    if (need_parameters(s)) { *family = to_bstr(""); return 1; }
    *family = to_bstr(s->params->family);
    return succeed(s);
}

EXPORT int32_t tppdll_getProductType(const uint16_t *name, uint32_t *typeCode)
{
    SESSION(name);
    if (need_parameters(s)) return 1;
    *typeCode = s->params->product_type;
    return succeed(s);
}

static int32_t resolution_and_range(const uint16_t *name, BSTR *value)
{
    SESSION(name);
    text t = {0};
    put(&t, "");
    if (s->params)
        for (int i = 0; i < s->params->resolutions; i++) {
            if (i) put(&t, "\n");
            put(&t, s->params->resolution[i]);
        }
    *value = to_bstr(t.s);
    free(t.s);
    if (need_parameters(s)) return 1;
    return s->params->resolutions ? succeed(s) : fail(s, "The parameter file has no resolution and range.");
}

EXPORT int32_t tppdll_getArgosResolutionAndRange(const uint16_t *name, BSTR *value)
{
    return resolution_and_range(name, value);
}

EXPORT int32_t tppdll_getGlobalstarResolutionAndRange(const uint16_t *name, BSTR *value)
{
    return resolution_and_range(name, value);
}

EXPORT int32_t tppdll_getIridiumResolutionAndRange(const uint16_t *name, BSTR *value)
{
    return resolution_and_range(name, value);
}

EXPORT int32_t tppdll_getIridiumPriorityBugType(const uint16_t *name, const uint16_t *ctnValue)
{
    session *s = find(name);
    if (!s) return -1;
    if (need_parameters(s)) return -1;
    char *ctn = from_bstr(ctnValue);
    int found = !strcmp(ctn, s->params->ctn);
    for (int i = 0; i < s->params->units; i++) found |= !strcmp(ctn, s->params->unit_ctn[i]);
    free(ctn);
    if (!found) { fail(s, "The CTN is not in the parameter file."); return -1; }
    succeed(s);
    return s->params->mortality_type;
}

/* ---- decoding ----------------------------------------------------------------------------- */

static uint64_t bits_of(const unsigned char *payload, int length, int first, int count, int *inside)
{
    uint64_t value = 0;
    *inside = first + count <= length * 8;
    for (int i = 0; i < count && *inside; i++) {
        int bit = first + i;
        value = (value << 1) | ((payload[bit / 8] >> (7 - bit % 8)) & 1);
    }
    return value;
}

/* Splits a line on commas into at most max fields, in place. */
static int split(char *line, char **fields, int max)
{
    int n = 0;
    fields[n++] = line;
    for (char *c = line; *c && n < max; c++)
        if (*c == ',') { *c = 0; fields[n++] = c + 1; }
    return n;
}

static void decode_line(session *s, const char *line, text *out)
{
    char *copy = strdup(line), *f[16], hex[3 * 256 + 1] = "", cell[64];
    unsigned char payload[256];
    int n = split(copy, f, 16), length = 0, inside;
    for (const char *c = n > 8 ? f[8] : ""; *c && length < 256;) {
        if (isspace((unsigned char)*c)) { c++; continue; }
        if (!isxdigit((unsigned char)c[0]) || !isxdigit((unsigned char)c[1]) || sscanf(c, "%2hhx", &payload[length]) != 1) { length = -1; break; }
        length++;
        c += 2;
    }
    if (n < 9 || length <= 0) {
        put(out, "unhandledMessageRecord");
        for (int i = 1; i < 8; i++) { put(out, ","); put(out, i < n ? f[i] : ""); }
        put(out, ",0,,,,#The packed message has no payload.");
        free(copy);
        return;
    }
    for (int i = 0; i < length; i++) {
        if (s->key_length) payload[i] ^= s->key[i % s->key_length];
        snprintf(hex + strlen(hex), 4, i ? " %02X" : "%02X", payload[i]);
    }
    message_layout *m = NULL;
    for (int i = 0; s->params && i < s->params->messages && !m; i++) {
        message_layout *candidate = &s->params->message[i];
        if (bits_of(payload, length, candidate->type_first, candidate->type_bits, &inside) == candidate->type_value && inside) m = candidate;
    }
    put(out, m ? m->record : "unhandledMessageRecord");
    for (int i = 1; i < 8; i++) { put(out, ","); put(out, f[i]); }
    if (!m) {
        put(out, ",1,");
        put(out, hex);
        put(out, ",,,#No message layout of the parameter file matches this payload.");
        free(copy);
        return;
    }
    for (int index = 8; index < m->fields; index++) {
        put(out, ",");
        if (index == 8 && n > 9 && !strcmp(m->record, "unpackedMessageRecord")) put(out, f[9]);
        for (int i = 0; i < m->count; i++)
            if (m->field[i].index == index) {
                field_layout *fl = &m->field[i];
                uint64_t raw = bits_of(payload, length, fl->first, fl->bits, &inside);
                if (!inside) { put(out, "#Payload too short"); break; }
                snprintf(cell, sizeof cell, "%.*f", fl->decimals, (double)raw * fl->scale + fl->offset);
                put(out, cell);
            }
    }
    free(copy);
}

EXPORT int32_t tppdll_decodePackedMessageRecords(const uint16_t *name, BSTR *records, void *progressState, progress_reporter progressUpdater)
{
    SESSION(name);
    if (need_parameters(s)) return 1;
    char *input = from_bstr(*records), *save = NULL;
    text out = {0};
    int total = 0, step = 0;
    put(&out, "");
    for (char *c = input; *c; c++) total += *c == '\n';
    for (char *line = strtok_r(input, "\n", &save); line; line = strtok_r(NULL, "\n", &save)) {
        line[strcspn(line, "\r")] = 0;
        if (!strncmp(line, "packedMessageRecord,", 20)) decode_line(s, line, &out);
        else put(&out, line);
        put(&out, "\n");
        if (progressUpdater) progressUpdater(progressState, ++step, total + 1);
    }
    free_bstr(*records);
    *records = to_bstr(out.s);
    free(out.s);
    free(input);
    return succeed(s);
}

/* ---- datalogs and SST files --------------------------------------------------------------- */

/* Reads a .tdf or .tsf; with own parameters, loads its "P " lines into the session. */
static char *read_datalog(session *s, int useManual, const uint16_t *datalogFile)
{
    char *path = from_bstr(datalogFile), *source = read_file(path), *save = NULL;
    free(path);
    if (!source || (strncmp(source, "ZTDF 1", 6) && strncmp(source, "ZTSF 1", 6))) {
        free(source);
        fail(s, "Not a datalog file.");
        return NULL;
    }
    if (useManual) {
        if (need_parameters(s)) { free(source); return NULL; }
        return source;
    }
    char *copy = strdup(source);
    text t = {0};
    put(&t, "");
    for (char *line = strtok_r(copy, "\n", &save); line; line = strtok_r(NULL, "\n", &save))
        if (!strncmp(line, "P ", 2)) { put(&t, line + 2); put(&t, "\n"); }
    int result = t.len ? load(s, t.s) : fail(s, "The datalog holds no parameters: choose a parameter file.");
    free(copy);
    free(t.s);
    if (result) { free(source); return NULL; }
    return source;
}

/* The entries of a block of log bytes, one after the other, until only 0xFF bytes are left. */
static void decode_block(session *s, const unsigned char *bytes, int length, long offset, text *out)
{
    int position = 0, inside;
    char cell[128];
    while (position < length) {
        int rest = 0;
        while (position + rest < length && bytes[position + rest] == 0xFF) rest++;
        if (position + rest == length) break;
        message_layout *m = NULL;
        for (int i = 0; i < s->params->datalogs && !m; i++) {
            message_layout *candidate = &s->params->datalog[i];
            if (candidate->bytes <= length - position &&
                bits_of(bytes + position, candidate->bytes, candidate->type_first, candidate->type_bits, &inside) == candidate->type_value && inside)
                m = candidate;
        }
        if (!m) {
            snprintf(cell, sizeof cell, "invalidDatalogRecord,%ld,,,", offset + position);
            put(out, cell);
            for (int i = position; i < length; i++) { snprintf(cell, sizeof cell, i > position ? " %02X" : "%02X", bytes[i]); put(out, cell); }
            put(out, ",#No log entry layout of the parameters matches this entry.\n");
            break;
        }
        snprintf(cell, sizeof cell, "%s,%ld", m->record, offset + position);
        put(out, cell);
        for (int index = 2; index < m->fields; index++) {
            put(out, ",");
            for (int i = 0; i < m->count; i++)
                if (m->field[i].index == index) {
                    field_layout *fl = &m->field[i];
                    uint64_t raw = bits_of(bytes + position, m->bytes, fl->first, fl->bits, &inside);
                    if (!inside) { put(out, "#Entry too short"); break; }
                    snprintf(cell, sizeof cell, "%.*f", fl->decimals, (double)raw * fl->scale + fl->offset);
                    put(out, cell);
                }
        }
        put(out, "\n");
        position += m->bytes;
    }
}

EXPORT int32_t tppdll_decodePackedDatalogFile(const uint16_t *name, uint8_t useManuallyLoadedParameters, const uint16_t *datalogFile,
    const uint16_t *factoryReportFile, uint8_t *geofencesInDatalogFlag, void *progressState, progress_reporter progressUpdater)
{
    SESSION(name);
    char *source = read_datalog(s, useManuallyLoadedParameters, datalogFile), *save = NULL;
    *geofencesInDatalogFlag = 0;
    if (!source) return 1;
    char *path = from_bstr(factoryReportFile);
    FILE *f = fopen(path, "wb");
    free(path);
    if (!f) { free(source); return fail(s, "Cannot write the decoded file."); }
    text out = {0};
    int total = 0, step = 0;
    put(&out, "");
    for (char *c = source; *c; c++) total += *c == '\n';
    for (char *line = strtok_r(source, "\n", &save); line; line = strtok_r(NULL, "\n", &save)) {
        char *hex = NULL;
        long offset;
        int skip = 0;
        line[strcspn(line, "\r")] = 0;
        if ((line[0] == 'L' || line[0] == 'E') && sscanf(line + 1, " %ld %n", &offset, &skip) == 1 && skip) hex = line + 1 + skip;
        else if ((!strncmp(line, "packedDatalogRecord,", 20) || !strncmp(line, "packedEventlogRecord,", 21)) &&
                 sscanf(strchr(line, ',') + 1, "%ld,%n", &offset, &skip) == 1 && skip) hex = strchr(line, ',') + 1 + skip;
        if (hex) {
            unsigned char bytes[512];
            int length = 0;
            for (char *c = hex; *c && length < 512;) {
                if (isspace((unsigned char)*c)) { c++; continue; }
                if (!isxdigit((unsigned char)c[0]) || !isxdigit((unsigned char)c[1])) break;
                sscanf(c, "%2hhx", &bytes[length++]);
                c += 2;
            }
            decode_block(s, bytes, length, offset, &out);
        }
        if (progressUpdater) progressUpdater(progressState, ++step, total + 1);
    }
    put(&out, "endOfFileRecord\n");
    int result = fputs(out.s, f) >= 0 ? succeed(s) : fail(s, "Cannot write the decoded file.");
    fclose(f);
    free(out.s);
    free(source);
    return result;
}

EXPORT int32_t tppdll_getDatalogResolutionAndRange(const uint16_t *name, uint8_t useManuallyLoadedParameters, const uint16_t *datalogFile, BSTR *value)
{
    session *s = find(name);
    char *source = s ? read_datalog(s, useManuallyLoadedParameters, datalogFile) : NULL;
    if (!source) { *value = to_bstr(""); return s ? 1 : 2; }
    free(source);
    return resolution_and_range(name, value);
}

/* The first on period of the schedule that ends after earliestTime. */
EXPORT int32_t tppdll_getNextOnTimeForTransmitter(const uint16_t *name, const uint16_t *scheduleName, uint32_t earliestTime, uint32_t *startTime, uint32_t *endTime)
{
    SESSION(name);
    *startTime = *endTime = 0;
    if (need_parameters(s)) return 1;
    char *schedule = from_bstr(scheduleName);
    int found = -1;
    for (int i = 0; i < s->params->schedules; i++) if (!strcmp(schedule, s->params->schedule_name[i])) found = i;
    free(schedule);
    if (found < 0) return fail(s, "The parameter file has no such schedule.");
    uint64_t period = s->params->schedule[found][0], on = s->params->schedule[found][1], start = s->params->schedule[found][2];
    if (earliestTime >= start + on) start += (earliestTime - start - on) / period * period + period;
    *startTime = (uint32_t)start;
    *endTime = (uint32_t)(start + on);
    return succeed(s);
}

/* ---- programming info --------------------------------------------------------------------- */

static char *from_base64(const char *in)
{
    static const char digits[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
    size_t n = strlen(in), o = 0;
    char *out = malloc(n + 1);
    uint32_t bits = 0;
    int count = 0;
    for (size_t i = 0; i < n; i++) {
        if (in[i] == '=' || isspace((unsigned char)in[i])) continue;
        const char *d = strchr(digits, in[i]);
        if (!d || !in[i]) { free(out); return NULL; }
        bits = (bits << 6) | (uint32_t)(d - digits);
        if ((count += 6) >= 8) { count -= 8; out[o++] = (char)((bits >> count) & 0xFF); }
    }
    out[o] = 0;
    return out;
}

static int32_t load_programming_info(const uint16_t *name, const uint16_t *model, const uint16_t *ctn, const uint16_t *id, int esn, const uint16_t *parameterBytesBase64)
{
    SESSION(name);
    char *b64 = from_bstr(parameterBytesBase64), *source = from_base64(b64);
    int result = source ? load(s, source) : fail(s, "The parameter bytes are not base64.");
    if (!result) {
        char *m = from_bstr(model), *c = from_bstr(ctn), *i = from_bstr(id), extra, number[16];
        unsigned maker, serial;
        copy_value(s->params->model, sizeof s->params->model, m);
        copy_value(s->params->ctn, sizeof s->params->ctn, c);
        /* An ESN given as "m-nnnnnnn" is kept in decimal, as parameter files hold it. */
        int dashed = esn && sscanf(i, "%u-%u%c", &maker, &serial, &extra) == 2;
        if (dashed) snprintf(number, sizeof number, "%u", (maker << 23) | serial);
        copy_value(esn ? s->params->esn : s->params->imei, 64, dashed ? number : i);
        free(m); free(c); free(i);
    }
    free(source);
    free(b64);
    return result;
}

EXPORT int32_t tppdll_loadGlobalstarProgrammingInfo(const uint16_t *name, const uint16_t *model, const uint16_t *ctn, const uint16_t *esn,
    const uint16_t *globalstarFirmwareVersion, const uint16_t *gpsFirmwareVersion, const uint16_t *firmwareVersion, uint16_t protocolVersion,
    const uint16_t *parameterBytesBase64, const uint16_t *factoryParameterBytesBase64)
{
    return load_programming_info(name, model, ctn, esn, 1, parameterBytesBase64);
}

EXPORT int32_t tppdll_loadIridiumProgrammingInfo(const uint16_t *name, const uint16_t *model, const uint16_t *ctn, const uint16_t *imei,
    const uint16_t *iridiumFirmwareVersion, const uint16_t *gpsFirmwareVersion, const uint16_t *firmwareVersion, uint16_t protocolVersion,
    const uint16_t *parameterBytesBase64, const uint16_t *factoryParameterBytesBase64)
{
    return load_programming_info(name, model, ctn, imei, 0, parameterBytesBase64);
}

/* ---- geofences ---------------------------------------------------------------------------- */

EXPORT int32_t tppdll_initializeGeofenceTester(const uint16_t *name)
{
    SESSION(name);
    return need_parameters(s) ? 1 : succeed(s);
}

/* Even-odd rule over the polygon's corners. */
static int inside_fence(const geofence *g, double lat, double lon)
{
    int inside = 0;
    for (int i = 0, j = g->corners - 1; i < g->corners; j = i++)
        if ((g->lat[i] > lat) != (g->lat[j] > lat) &&
            lon < (g->lon[j] - g->lon[i]) * (lat - g->lat[i]) / (g->lat[j] - g->lat[i]) + g->lon[i])
            inside = !inside;
    return inside;
}

EXPORT int32_t tppdll_testPointInsideGeofence(const uint16_t *name, double latitude, double longitude, int32_t *numberOfFences, BSTR *fenceList)
{
    SESSION(name);
    text t = {0};
    put(&t, "");
    *numberOfFences = 0;
    for (int i = 0; s->params && i < s->params->geofences; i++)
        if (inside_fence(&s->params->fence[i], latitude, longitude)) {
            if ((*numberOfFences)++) put(&t, " ");
            put(&t, s->params->fence[i].name);
        }
    *fenceList = to_bstr(t.s);
    free(t.s);
    return need_parameters(s) ? 1 : succeed(s);
}

/* ---- the connected unit ------------------------------------------------------------------- */

static int unit_file(session *s, const char *file, char *path, size_t size)
{
    const char *folder = getenv("ZENNETIA_TPP_UNIT");
    if (!s->port[0]) return fail(s, "No port is set.");
    if (!folder || !folder[0]) {
        char message[512];
        snprintf(message, sizeof message, "No unit answers on %s.", s->port);
        return fail(s, message);
    }
    snprintf(path, size, "%s/%s", folder, file);
    return 0;
}

EXPORT int32_t tppdll_setPort(const uint16_t *name, const uint16_t *portName)
{
    SESSION(name);
    char *port = from_bstr(portName), path[1024];
    int result = copy_value(s->port, sizeof s->port, port) ? 0 : fail(s, "The port name is too long.");
    FILE *f = NULL;
    if (!result && !(result = unit_file(s, "unit.tpf", path, sizeof path)) && !(f = fopen(path, "rb"))) {
        char message[512];
        snprintf(message, sizeof message, "No unit answers on %s.", s->port);
        result = fail(s, message);
    }
    if (f) fclose(f);
    free(port);
    return result ? result : succeed(s);
}

EXPORT int32_t tppdll_sendTimeToUnit(const uint16_t *name)
{
    SESSION(name);
    char path[1024];
    if (unit_file(s, "clock", path, sizeof path)) return 1;
    FILE *f = fopen(path, "w");
    if (!f) return fail(s, "The unit did not accept the time.");
    fputs("0\n", f);
    fclose(f);
    return succeed(s);
}

EXPORT int32_t tppdll_portOpenStart(const uint16_t *name)
{
    SESSION(name);
    char path[1024], error[512] = "", *source;
    if (unit_file(s, "unit.tpf", path, sizeof path)) return 1;
    if (!(source = read_file(path))) return fail(s, "The unit does not answer.");
    free_parameters(s->unit);
    s->unit = parse_parameters(source, error, sizeof error);
    free(source);
    if (!s->unit) return fail(s, error);
    s->port_open = 1;
    return succeed(s);
}

EXPORT int32_t tppdll_portOpenStop(const uint16_t *name)
{
    SESSION(name);
    s->port_open = 0;
    return succeed(s);
}

EXPORT int32_t tppdll_portOpenGetObject(const uint16_t *name, const uint16_t *objectName, BSTR *objectValue, uint8_t leaveSessionOpenFlag)
{
    SESSION(name);
    if (!s->port_open) { *objectValue = to_bstr(""); return fail(s, "The port is not open."); }
    char *object = from_bstr(objectName);
    int result = object_value(s, s->unit, object, objectValue);
    if (result) *objectValue = to_bstr("");
    free(object);
    s->port_open = leaveSessionOpenFlag != 0;
    return result;
}

/* Logging objects ("txLogging", "globalstarLogging") switch a unit's logging on ("1") or off. */
EXPORT int32_t tppdll_portOpenSetObject(const uint16_t *name, const uint16_t *objectName, const uint16_t *objectValue, uint8_t leaveSessionOpenFlag)
{
    SESSION(name);
    char *object = from_bstr(objectName), *value = from_bstr(objectValue), path[1024];
    int result = 0;
    FILE *f = NULL;
    if (!s->port_open) result = fail(s, "The port is not open.");
    else if (strcmp(object, "txLogging") && strcmp(object, "globalstarLogging")) result = fail(s, "Unknown object.");
    else if (unit_file(s, "logging", path, sizeof path)) result = 1;
    else if (!(f = fopen(path, "w"))) result = fail(s, "The unit did not accept the setting.");
    else { fprintf(f, "%s=%s\n", object, value); fclose(f); succeed(s); }
    s->port_open = leaveSessionOpenFlag != 0;
    free(object);
    free(value);
    return result;
}

/* ---- unit commands ------------------------------------------------------------------------ */

#define PAGE_SIZE 256
#define DATA_START 0x1000
#define DATA_END 0x41000
#define EVENTS_START 0x41000
#define EVENTS_END 0x51000

/* One region of log memory: its entries (hex text) and the bytes they take. */
typedef struct { char **entries; int count, bytes, bad; } region;

static void read_region(session *s, const char *file, region *r)
{
    char path[1024], *text, *save = NULL;
    memset(r, 0, sizeof *r);
    if (unit_file(s, file, path, sizeof path) || !(text = read_file(path))) return;
    for (char *line = strtok_r(text, "\n", &save); line; line = strtok_r(NULL, "\n", &save)) {
        line[strcspn(line, "\r")] = 0;
        size_t n = strlen(line), hex = 0;
        for (size_t i = 0; i < n; i++) hex += isxdigit((unsigned char)line[i]) != 0;
        if (!n) continue;
        if (hex != n || n % 2) { r->bad++; continue; }
        r->entries = realloc(r->entries, sizeof(char *) * (r->count + 1));
        r->entries[r->count++] = strdup(line);
        r->bytes += (int)(n / 2);
    }
    free(text);
}

static void free_region(region *r)
{
    for (int i = 0; i < r->count; i++) free(r->entries[i]);
    free(r->entries);
}

static int need_unit(session *s)
{
    char path[1024];
    return unit_file(s, "unit.tpf", path, sizeof path);
}

EXPORT int32_t tppdll_retrieveProductModel(const uint16_t *name, BSTR *modelName)
{
    SESSION(name);
    char path[1024], error[512] = "", *source;
    parameters *unit = NULL;
    if (need_unit(s)) { *modelName = to_bstr(""); return 1; }
    unit_file(s, "unit.tpf", path, sizeof path);
    if ((source = read_file(path)) != NULL) unit = parse_parameters(source, error, sizeof error);
    free(source);
    *modelName = to_bstr(unit ? unit->model : "");
    if (!unit) return fail(s, error[0] ? error : "The unit does not answer.");
    free_parameters(unit);
    return succeed(s);
}

/* Loads the unit's parameter file into the session. */
EXPORT int32_t tppdll_retrieveParametersFromUnitEx(const uint16_t *name, void *progressState, progress_reporter progressUpdater)
{
    SESSION(name);
    char path[1024], *source;
    if (need_unit(s) || unit_file(s, "unit.tpf", path, sizeof path)) return 1;
    if (!(source = read_file(path))) return fail(s, "The unit does not answer.");
    int result = load(s, source);
    free(source);
    if (!result && progressUpdater) progressUpdater(progressState, 1, 1);
    return result;
}

EXPORT int32_t tppdll_retrieveTimeFromUnit(const uint16_t *name, uint32_t *pcTime, uint32_t *unitTime)
{
    SESSION(name);
    char path[1024], *text;
    long offset = 0;
    if (need_unit(s)) return 1;
    if (!unit_file(s, "clock", path, sizeof path) && (text = read_file(path))) { offset = strtol(text, NULL, 10); free(text); }
    *pcTime = (uint32_t)time(NULL);
    *unitTime = (uint32_t)((long)*pcTime + offset);
    return succeed(s);
}

EXPORT int32_t tppdll_retrieveLogMemoryInformation(const uint16_t *name, int32_t *sizeOfPage, int32_t *startOfData, int32_t *endOfData,
    int32_t *startOfEventLog, int32_t *endOfEventLog, int32_t *dataPosition, int32_t *eventPosition)
{
    SESSION(name);
    region data, events;
    if (need_unit(s)) return 1;
    read_region(s, "log", &data);
    read_region(s, "events", &events);
    *sizeOfPage = PAGE_SIZE;
    *startOfData = DATA_START;
    *endOfData = DATA_END;
    *startOfEventLog = EVENTS_START;
    *endOfEventLog = EVENTS_END;
    *dataPosition = DATA_START + data.bytes;
    *eventPosition = EVENTS_START + events.bytes;
    free_region(&data);
    free_region(&events);
    return succeed(s);
}

static void write_region(FILE *f, const char *tag, region *r, int start, int from, int to, int *done, int total, void *state, progress_reporter report)
{
    int offset = start;
    for (int i = 0; i < r->count; i++) {
        int size = (int)strlen(r->entries[i]) / 2;
        if (offset >= from && offset + size - 1 <= to) {
            fprintf(f, "%s %d %s\n", tag, offset, r->entries[i]);
            *done += size;
            if (report) report(state, *done, total);
        }
        offset += size;
    }
}

/* downloadType: 0 what is logged, 1 the entire log memory, 2 the data between the addresses,
   3 the event log only. completedFlag is 0 when log memory held entries that could not be read. */
EXPORT int32_t tppdll_retrieveLogMemoryFromUnit2(const uint16_t *name, const uint16_t *fileName, uint8_t downloadType, int32_t startAddress, int32_t endAddress,
    uint8_t *completedFlag, void *progressState, progress_reporter progressUpdater)
{
    SESSION(name);
    char path[1024], *source, *save = NULL;
    region data, events;
    *completedFlag = 0;
    if (need_unit(s) || unit_file(s, "unit.tpf", path, sizeof path)) return 1;
    if (!(source = read_file(path))) return fail(s, "The unit does not answer.");
    char *file = from_bstr(fileName);
    FILE *f = fopen(file, "wb");
    free(file);
    if (!f) { free(source); return fail(s, "Cannot write the datalog file."); }
    read_region(s, "log", &data);
    read_region(s, "events", &events);
    int from = downloadType == 2 ? startAddress : DATA_START, to = downloadType == 2 ? endAddress : DATA_END - 1, done = 0;
    int total = (downloadType == 3 ? 0 : data.bytes) + (downloadType == 2 ? 0 : events.bytes);
    fputs("ZTDF 1\n", f);
    for (char *line = strtok_r(source, "\n", &save); line; line = strtok_r(NULL, "\n", &save)) {
        line[strcspn(line, "\r")] = 0;
        fprintf(f, "P %s\n", line);
    }
    if (downloadType != 3) write_region(f, "L", &data, DATA_START, from, to, &done, total, progressState, progressUpdater);
    if (downloadType != 2) write_region(f, "E", &events, EVENTS_START, EVENTS_START, EVENTS_END - 1, &done, total, progressState, progressUpdater);
    *completedFlag = data.bad + events.bad == 0;
    fclose(f);
    free(source);
    free_region(&data);
    free_region(&events);
    return succeed(s);
}

/* eraseType: 1 both regions, 2 data only, 3 event log only. */
EXPORT int32_t tppdll_eraseLogMemoryOnUnit(const uint16_t *name, uint8_t eraseType, void *progressState, progress_reporter progressUpdater)
{
    SESSION(name);
    char path[1024];
    const char *files[2] = { eraseType != 3 ? "log" : NULL, eraseType != 2 ? "events" : NULL };
    if (eraseType < 1 || eraseType > 3) return fail(s, "Unknown erase type.");
    if (need_unit(s)) return 1;
    for (int i = 0; i < 2; i++) {
        FILE *f;
        if (!files[i] || unit_file(s, files[i], path, sizeof path)) continue;
        if (!(f = fopen(path, "w"))) return fail(s, "The unit did not erase its log memory.");
        fclose(f);
        if (progressUpdater) progressUpdater(progressState, i + 1, 2);
    }
    return succeed(s);
}

/* 0 when the erased regions hold nothing. */
EXPORT int32_t tppdll_checkEraseResult(const uint16_t *name, uint8_t eraseType)
{
    SESSION(name);
    region data, events;
    if (need_unit(s)) return 1;
    read_region(s, "log", &data);
    read_region(s, "events", &events);
    int left = (eraseType != 3 ? data.count + data.bad : 0) + (eraseType != 2 ? events.count + events.bad : 0);
    free_region(&data);
    free_region(&events);
    return left ? fail(s, "The log memory was not erased.") : succeed(s);
}

/* 0: the unit answers and senses a magnet; 3: it answers without a magnet; 1: no answer. */
EXPORT int32_t tppdll_checkConnectionToUnit(const uint16_t *name)
{
    SESSION(name);
    char path[1024], *text;
    int magnet = 0;
    if (need_unit(s)) return 1;
    if (!unit_file(s, "magnet", path, sizeof path) && (text = read_file(path))) { magnet = text[0] == '1'; free(text); }
    succeed(s);
    return magnet ? 0 : 3;
}

/* ---- the SST modem and the TGS receiver --------------------------------------------------- */

static void sst_note(session *s, const char *type, const char *what)
{
    char stamp[32], line[1200];
    time_t now = time(NULL);
    strftime(stamp, sizeof stamp, "%Y.%m.%d %H:%M:%S", gmtime(&now));
    snprintf(line, sizeof line, "%s,%s,%s\n", stamp, type, what);
    put(&s->sst_log, line);
}

/* The unit's parameters when the folder holds an SST unit of that CTN, else NULL. */
static parameters *sst_unit(const char *ctn)
{
    const char *folder = getenv("ZENNETIA_TPP_UNIT");
    char path[1024], error[512], *source;
    parameters *p = NULL;
    if (!folder || !folder[0] || !ctn[0]) return NULL;
    snprintf(path, sizeof path, "%s/unit.tpf", folder);
    if ((source = read_file(path)) != NULL) p = parse_parameters(source, error, sizeof error);
    free(source);
    for (int i = 0; p && i < p->sst_units; i++)
        if (!strncmp(p->sst_unit[i], ctn, strlen(ctn)) && p->sst_unit[i][strlen(ctn)] == ',') return p;
    free_parameters(p);
    return NULL;
}

static double unit_number(const char *file, int index, double missing)
{
    const char *folder = getenv("ZENNETIA_TPP_UNIT");
    char path[1024], *text;
    double value[2] = { missing, missing };
    snprintf(path, sizeof path, "%s/%s", folder ? folder : "", file);
    if ((text = read_file(path)) != NULL) { sscanf(text, "%lf %lf", &value[0], &value[1]); free(text); }
    return value[index];
}

static int rssi_of(double dbm)
{
    int rssi = (int)((dbm + 120) * 2);
    return rssi < 0 ? 0 : rssi > 240 ? 240 : rssi;
}

/* A log entry's time: field 2 of the unit's log entry layout that matches it, -1 when none does. */
static double entry_time(parameters *unit, const unsigned char *entry, int length)
{
    int inside;
    for (int i = 0; i < unit->datalogs; i++) {
        message_layout *m = &unit->datalog[i];
        if (m->bytes > length || bits_of(entry, m->bytes, m->type_first, m->type_bits, &inside) != m->type_value || !inside) continue;
        for (int j = 0; j < m->count; j++)
            if (m->field[j].index == 2) {
                uint64_t raw = bits_of(entry, m->bytes, m->field[j].first, m->field[j].bits, &inside);
                return inside ? (double)raw * m->field[j].scale + m->field[j].offset : -1;
            }
    }
    return -1;
}

/* A file of the unit as bytes; its length in *size. */
static unsigned char *sst_read(session *s, parameters *unit, const char *name, int *size)
{
    const char *folder = getenv("ZENNETIA_TPP_UNIT");
    char path[1024];
    unsigned char *bytes = NULL;
    *size = 0;
    if (!strcmp(name, "parameters")) {
        snprintf(path, sizeof path, "%s/unit.tpf", folder);
        char *source = read_file(path);
        if (source) { *size = (int)strlen(source); bytes = (unsigned char *)source; }
        return bytes;
    }
    int asked;
    if (sscanf(name, "test,%d", &asked) == 1 && asked >= 0 && asked <= 1 << 20) {
        bytes = malloc(asked + 1);
        for (int i = 0; i < asked; i++) bytes[i] = (unsigned char)i;
        *size = asked;
        return bytes;
    }
    double from = 0, to = -1;
    int start = !strcmp(name, "datalog") || !strcmp(name, "datalog,unreported") || sscanf(name, "datalog,%lf,%lf", &from, &to) == 2 ? DATA_START
        : !strcmp(name, "events") ? EVENTS_START : -1;
    if (start < 0) return NULL;
    region r;
    read_region(s, start == DATA_START ? "log" : "events", &r);
    /* Each page is decoded on its own, so no entry crosses a page's end. */
    int most = r.bytes / PAGE_SIZE + r.count + 1, at = 0;
    bytes = malloc(most * (PAGE_SIZE + 2));
    memset(bytes, 0xFF, most * (PAGE_SIZE + 2));
    for (int i = strcmp(name, "datalog,unreported") ? 0 : (int)unit_number("reported", 0, 0); i < r.count; i++) {
        int length = (int)strlen(r.entries[i]) / 2, place = at;
        unsigned char *entry = malloc(length + 1);
        for (int j = 0; j < length; j++) sscanf(r.entries[i] + 2 * j, "%2hhx", &entry[j]);
        double time = to >= from ? entry_time(unit, entry, length) : from;
        if (place % PAGE_SIZE && place % PAGE_SIZE + length > PAGE_SIZE) place += PAGE_SIZE - place % PAGE_SIZE;
        if (time >= from && (to < from || time <= to))
            for (int j = 0; j < length; j++, at = place + j) bytes[(place + j) / PAGE_SIZE * (PAGE_SIZE + 2) + 2 + (place + j) % PAGE_SIZE] = entry[j];
        free(entry);
    }
    int pages = (at + PAGE_SIZE - 1) / PAGE_SIZE;
    for (int page = 0; page < pages; page++) {
        bytes[page * (PAGE_SIZE + 2)] = (unsigned char)((start / PAGE_SIZE + page) >> 8);
        bytes[page * (PAGE_SIZE + 2) + 1] = (unsigned char)(start / PAGE_SIZE + page);
    }
    free_region(&r);
    *size = pages * (PAGE_SIZE + 2);
    return bytes;
}

EXPORT int32_t tppdll_sstPassthroughStart(const uint16_t *name)
{
    SESSION(name);
    s->sst_open = 1;
    s->sst_ctn[0] = 0;
    if (!s->port[0]) strcpy(s->port, "SST modem");
    return succeed(s);
}

EXPORT int32_t tppdll_sstPassthroughStop(const uint16_t *name)
{
    SESSION(name);
    s->sst_open = s->sst_diagnostic = 0;
    s->sst_ctn[0] = 0;
    return succeed(s);
}

EXPORT int32_t tppdll_sstPassthroughSetPowerMode(const uint16_t *name, const uint16_t *powerMode)
{
    SESSION(name);
    char *mode = from_bstr(powerMode);
    s->sst_diagnostic = !strcmp(mode, "diagnostic");
    free(mode);
    return s->sst_open ? succeed(s) : fail(s, "The modem is not started.");
}

EXPORT int32_t tppdll_sstPassthroughForward(const uint16_t *name, const uint16_t *message, int32_t responseTimeout, BSTR *response)
{
    SESSION(name);
    char *hex = from_bstr(message), answer[2 * 1100 + 1] = "";
    unsigned char in[600], out[1100];
    int n = 0, m = 0;
    (void)responseTimeout;
    *response = NULL;
    for (char *c = hex; c[0] && c[1] && n < (int)sizeof in - 1; c += 2) sscanf(c, "%2hhx", &in[n++]);
    in[n] = 0;
    sst_note(s, "Sent", hex);
    free(hex);
    if (!s->sst_open || n == 0) { *response = to_bstr(""); return fail(s, "The modem is not started."); }
    char ctn[64] = "", file[32], path[1024];
    int size;
    if (in[0] == 0x20) sscanf((char *)in + 1, "%63[^,]", ctn);
    else strcpy(ctn, s->sst_ctn);
    parameters *unit = sst_unit(ctn);
    if (!unit) {
        s->sst_ctn[0] = 0;
        sst_note(s, "Error", "No response");
        *response = to_bstr("");
        return fail(s, "No response from the unit.");
    }
    double dbm = unit_number("signal", 0, -60);
    int rssi = rssi_of(dbm), flips = dbm < -100 ? (int)(-100 - dbm) : 0;
    if (in[0] == 0x20) {
        const char *password = strchr((char *)in + 1, ',');
        if (!s->sst_diagnostic && strcmp(password ? password + 1 : "", unit->password)) out[m++] = 0x58;
        else { strcpy(s->sst_ctn, ctn); out[m++] = 0x50; out[m++] = (unsigned char)rssi; }
    }
    else if (!s->sst_ctn[0]) out[m++] = 0x58;
    else if (in[0] == 0x21) { s->sst_ctn[0] = 0; out[m++] = 0x5A; }
    else if (in[0] == 0x2E) {
        int mv = (int)(unit_number("battery", 0, 0) * 1000 + 0.5);
        out[m++] = 0x5D; out[m++] = (unsigned char)(mv >> 8); out[m++] = (unsigned char)mv; out[m++] = (unsigned char)rssi;
    }
    else if (in[0] == 0x24 && n > 1 && n < 33) {
        int size;
        unsigned char *bytes = sst_read(s, unit, (char *)in + 1, &size);
        if (!bytes) out[m++] = 0x59;
        else {
            strcpy(s->sst_file, (char *)in + 1);
            s->sst_write = 0;
            out[m++] = 0x53; out[m++] = (unsigned char)(size >> 24); out[m++] = (unsigned char)(size >> 16);
            out[m++] = (unsigned char)(size >> 8); out[m++] = (unsigned char)size;
        }
        free(bytes);
    }
    else if (in[0] == 0x25 && n == 7 && s->sst_file[0] && !s->sst_write) {
        int size, offset = (in[1] << 24) | (in[2] << 16) | (in[3] << 8) | in[4], count = (in[5] << 8) | in[6];
        unsigned char *bytes = sst_read(s, unit, s->sst_file, &size);
        if (!bytes || offset < 0 || count > 1032 || offset + count > size) out[m++] = 0x59;
        else { out[m++] = 0x54; memcpy(out + m, bytes + offset, count); m += count; }
        if (bytes && offset + count == size && (!strcmp(s->sst_file, "datalog") || !strcmp(s->sst_file, "datalog,unreported")) && !unit_file(s, "reported", path, sizeof path)) {
            region r;
            FILE *f = fopen(path, "w");
            read_region(s, "log", &r);
            if (f) { fprintf(f, "%d\n", r.count); fclose(f); }
            free_region(&r);
        }
        free(bytes);
    }
    else if (in[0] == 0x22 && sscanf((char *)in + 1, "%31[^,],%d", file, &size) == 2) {
        FILE *f = NULL;
        if ((strcmp(file, "parameters") && strcmp(file, "test")) || size <= 0 || unit_file(s, "incoming", path, sizeof path) || !(f = fopen(path, "wb"))) out[m++] = 0x59;
        else { strcpy(s->sst_file, file); s->sst_write = size; out[m++] = 0x52; }
        if (f) fclose(f);
    }
    else if (in[0] == 0x23 && n > 5 && s->sst_write && !unit_file(s, "incoming", path, sizeof path)) {
        int offset = (in[1] << 24) | (in[2] << 16) | (in[3] << 8) | in[4];
        FILE *f = fopen(path, "ab");
        long have = f && !fseek(f, 0, SEEK_END) ? ftell(f) : -1;
        int fits = offset == have && have + n - 5 <= s->sst_write, tpf = !strcmp(s->sst_file, "parameters");
        if (fits) fwrite(in + 5, 1, n - 5, f);
        if (f) fclose(f);
        if (!fits) out[m++] = 0x59;
        else if (have + n - 5 < s->sst_write) out[m++] = 0x5A;
        else {
            char target[1024], *source = tpf ? read_file(path) : NULL, error[512];
            parameters *p = source ? parse_parameters(source, error, sizeof error) : NULL;
            if (tpf && !p) out[m++] = 0x59;
            else { unit_file(s, tpf ? "unit.tpf" : "test", target, sizeof target); rename(path, target); out[m++] = 0x57; }
            free(source);
            free_parameters(p);
            s->sst_write = 0;
        }
    }
    else if (in[0] == 0x28 && n > 1) {
        long start, end, now = (long)time(NULL);
        double fix[5];
        char *text = NULL;
        out[m++] = 0x5E;
        if (in[1] == 0x01 && !unit_file(s, "gps", path, sizeof path) && (text = read_file(path)) &&
            sscanf(text, "%lf %lf %lf %lf %lf", &fix[0], &fix[1], &fix[2], &fix[3], &fix[4]) == 5) {
            out[m++] = 0x80;
            m += sprintf((char *)out + m, "%ld,%.5f,%.5f,%.0f,%.1f,%.1f", now, fix[0], fix[1], fix[2], fix[3], fix[4]);
        }
        else if (in[1] == 0x01) out[m++] = 0x81;
        else if (in[1] == 0x02 && sscanf((char *)in + 2, "%ld,%ld,%ld", &start, &end, &now) == 3 && !unit_file(s, "blackout", path, sizeof path)) {
            double amount = 0;
            char word[16] = "";
            sscanf(unit->blackout, "%lf %15s", &amount, word);
            if (end == 0) end = start + (long)(amount * (word[0] == 'd' ? 86400 : word[0] == 'm' ? 60 : 3600));
            FILE *f = fopen(path, "w");
            if (f) { fprintf(f, "%ld %ld\n", start, end); fclose(f); }
            out[m++] = 0x82;
            m += sprintf((char *)out + m, "%ld,%ld", start, end);
        }
        else out[m++] = 0x83;
        free(text);
    }
    else if (in[0] == 0x2D && n <= 513) {
        out[m++] = 0x5A;
        memcpy(out + m, in + 1, n - 1);
        for (int i = 0; i < flips && n > 1; i++) { int bit = (i * 7) % ((n - 1) * 8); out[m + bit / 8] ^= (unsigned char)(0x80 >> bit % 8); }
        m += n - 1;
        out[m++] = (unsigned char)rssi;
    }
    else if (in[0] == 0x2F && s->sst_diagnostic && !strcmp((char *)in + 1, "password")) {
        out[m++] = 0x5F;
        memcpy(out + m, unit->password, strlen(unit->password));
        m += (int)strlen(unit->password);
    }
    else out[m++] = 0x5C;
    free_parameters(unit);
    for (int i = 0; i < m; i++) sprintf(answer + 2 * i, "%02X", out[i]);
    sst_note(s, "Received", answer);
    *response = to_bstr(answer);
    return succeed(s);
}

EXPORT int32_t tppdll_sstPassthroughReset(const uint16_t *name)
{
    SESSION(name);
    s->sst_ctn[0] = 0;
    return s->sst_open ? succeed(s) : fail(s, "The modem is not started.");
}

/* The battery of the unit the modem is connected to. */
EXPORT int32_t tppdll_sstPassthroughMeasureVoltage(const uint16_t *name, int32_t *mainAdc, int32_t *vhfAdc, double *mainVoltage, double *vhfVoltage)
{
    SESSION(name);
    parameters *unit = sst_unit(s->sst_ctn);
    *mainAdc = *vhfAdc = 0;
    *mainVoltage = *vhfVoltage = 0;
    if (!unit) return fail(s, "No response from the unit.");
    free_parameters(unit);
    *mainVoltage = unit_number("battery", 0, 0);
    *vhfVoltage = unit_number("battery", 1, 0);
    *mainAdc = (int32_t)(*mainVoltage * 1000 + 0.5);
    *vhfAdc = (int32_t)(*vhfVoltage * 1000 + 0.5);
    return succeed(s);
}

EXPORT int32_t tppdll_sstDump901PacketLog(const uint16_t *name, const uint16_t *filename)
{
    SESSION(name);
    char *path = from_bstr(filename);
    FILE *f = fopen(path, "w");
    free(path);
    if (!f) return fail(s, "Cannot write the packet log.");
    fprintf(f, "Zennetia Debug Report\nReport Format,1\nHeaders Row,4\nTime,Type,Description\n%s", s->sst_log.s ? s->sst_log.s : "");
    fclose(f);
    return succeed(s);
}

EXPORT int32_t tppdll_tgsStartRxTest(const uint16_t *name, int32_t rxFrequency)
{
    SESSION(name);
    if (need_unit(s)) return 1;
    if (rxFrequency <= 0) return fail(s, "Bad receive frequency.");
    s->rx_frequency = rxFrequency;
    return succeed(s);
}

EXPORT int32_t tppdll_tgsRxTestStats(const uint16_t *name, uint8_t *flags, int8_t *rssi, int8_t *csThreshold, int8_t *agc, int8_t *afc,
    uint8_t *bitErrorCount, uint8_t *byteCount, BSTR *rawString)
{
    SESSION(name);
    char raw[128];
    double dbm = unit_number("signal", 0, -60);
    int errors = dbm < -100 ? (int)(-100 - dbm) : 0;
    *flags = *bitErrorCount = *byteCount = 0;
    *rssi = *csThreshold = *agc = *afc = 0;
    if (!s->rx_frequency) { *rawString = to_bstr(""); return fail(s, "The RX test is not started."); }
    if (need_unit(s)) { *rawString = to_bstr(""); return 1; }
    *rssi = (int8_t)(dbm < -127 ? -127 : dbm > 0 ? 0 : dbm);
    *csThreshold = -100;
    *flags = *rssi > *csThreshold;
    *agc = (int8_t)(-*rssi / 2);
    *byteCount = *flags ? 32 : 0;
    *bitErrorCount = (uint8_t)(*flags ? (errors > 255 ? 255 : errors) : 0);
    snprintf(raw, sizeof raw, "%d,%d,%d,%d,%d,%d,%d,%d", s->rx_frequency, *flags, *rssi, *csThreshold, *agc, *afc, *bitErrorCount, *byteCount);
    *rawString = to_bstr(raw);
    return succeed(s);
}

EXPORT int32_t tppdll_tgsStopRxTest(const uint16_t *name)
{
    SESSION(name);
    s->rx_frequency = 0;
    return succeed(s);
}
