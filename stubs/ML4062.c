/*
 * Stand-in for the native board driver (Dll\ML4062.dll), which is a device driver and cannot be
 * had here. It is not the driver: it holds only the entry points the program calls and keeps
 * every board in memory, so that the program's board layer can run and be tested.
 *
 * Settings, read from the environment at each call:
 *   ML4062_BOARDS       number of boards the driver counts (default 1, at most 8)
 *   ML4062_EMPTY_SLOTS  module slots 0-7 that hold no module, e.g. "2,5"; they read 0xFF
 *
 * Each of the eight module slots of a board holds a 128-byte lower memory and 256 upper pages
 * of 128 bytes; writing byte 127 selects the page seen at 128-255. A write without stop only
 * sets the read pointer. SetPower (1 = 3.3 V, 2 = 3.5 V) sets the slot VCC and the modules'
 * supply bytes 16-17 and 26-27 (100 uV units, high byte first).
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_BOARDS 8
#define SLOTS 8
#define MODULE_ADDRESS 0xA0
#define FAIL 0
#define SUCCESS 1

typedef struct {
    uint8_t lower[128];
    uint8_t upper[256][128];
    uint8_t pointer;
} Module;

typedef struct {
    int ready;
    int open;
    uint8_t rate;
    Module slots[SLOTS];
} Board;

static Board boards[MAX_BOARDS];

static unsigned board_count(void)
{
    const char *text = getenv("ML4062_BOARDS");
    unsigned count = text ? (unsigned)atoi(text) : 1;
    return count > MAX_BOARDS ? MAX_BOARDS : count;
}

static int slot_empty(unsigned slot)
{
    const char *text = getenv("ML4062_EMPTY_SLOTS");
    for (; text && *text; text++)
        if (*text >= '0' && *text <= '9' && (unsigned)(*text - '0') == slot)
            return 1;
    return 0;
}

static void set_rate(Board *board, uint8_t rate)
{
    unsigned supply = rate == 2 ? 35000 : 33000;
    board->rate = rate;
    for (int i = 0; i < SLOTS; i++) {
        /* 16-17 on the CMIS map, 26-27 on the SFF-8636 map. */
        board->slots[i].lower[16] = board->slots[i].lower[26] = (uint8_t)(supply >> 8);
        board->slots[i].lower[17] = board->slots[i].lower[27] = (uint8_t)supply;
    }
}

static Board *open_board(int instance)
{
    if (instance < 0 || instance >= MAX_BOARDS || !boards[instance].open)
        return NULL;
    return &boards[instance];
}

static Module *module_at(int instance, uint8_t slot, uint8_t address)
{
    Board *board = open_board(instance);
    if (!board || slot >= SLOTS || address != MODULE_ADDRESS)
        return NULL;
    return &board->slots[slot];
}

static uint8_t *cell(Module *module, uint8_t address)
{
    return address < 128 ? &module->lower[address] : &module->upper[module->lower[127]][address - 128];
}

uint32_t GetDeviceCount(void)
{
    return board_count();
}

int OpenUSBPort(uint16_t instance)
{
    if (instance >= board_count())
        return FAIL;
    Board *board = &boards[instance];
    if (!board->ready) {
        set_rate(board, 1);
        board->ready = 1;
    }
    board->open = 1;
    return SUCCESS;
}

/* Returns a Win32 BOOL: nonzero when the port was open and is now closed. */
int CloseUSBPort(uint16_t instance)
{
    Board *board = open_board(instance);
    if (!board)
        return 0;
    board->open = 0;
    return 1;
}

/* Reply: byte 0 device ID, byte 1 revision, bytes 2-20 the build date and time as text. */
int Ping(uint16_t instance, uint8_t *reply)
{
    char text[32];
    if (!open_board(instance))
        return FAIL;
    memset(reply, 0, 25);
    reply[0] = 6;
    reply[1] = 1;
    snprintf(text, sizeof text, "%s %.5s  ", __DATE__, __TIME__);
    memcpy(reply + 2, text, 19);
    return SUCCESS;
}

int I2C_Write(uint16_t instance, uint8_t slot, uint8_t address, const uint8_t *data, uint8_t length,
              uint8_t start, uint8_t stop)
{
    Module *module = module_at(instance, slot, address);
    (void)start;
    (void)stop;
    if (!module || slot_empty(slot) || length == 0)
        return FAIL;
    module->pointer = data[0];
    for (int i = 1; i < length; i++)
        *cell(module, module->pointer++) = data[i];
    return SUCCESS;
}

int I2C_Read(uint16_t instance, uint8_t slot, uint8_t address, uint8_t length, uint8_t *data,
             uint8_t start, uint8_t stop)
{
    Module *module = module_at(instance, slot, address);
    (void)start;
    (void)stop;
    if (!module)
        return FAIL;
    for (int i = 0; i < length; i++)
        data[i] = slot_empty(slot) ? 0xFF : *cell(module, module->pointer++);
    return SUCCESS;
}

int SetPower(int instance, uint8_t rate)
{
    Board *board = open_board(instance);
    if (!board || (rate != 1 && rate != 2))
        return FAIL;
    set_rate(board, rate);
    return SUCCESS;
}

int Get_VCC(int instance, uint8_t slot, double *volts)
{
    Board *board = open_board(instance);
    if (!board || slot >= SLOTS)
        return FAIL;
    *volts = board->rate == 2 ? 3.5 : 3.3;
    return SUCCESS;
}

/* The stand-in has no load to sense: every slot draws nothing. */
int GetCurrent_sens(int instance, uint16_t slot, double *amperes)
{
    if (!open_board(instance) || slot >= SLOTS)
        return FAIL;
    *amperes = 0;
    return SUCCESS;
}
