/* Stand-in for the pac_i8017HW.dll card driver, which these machines lack: a plain simulation of
 * an 8-slot controller's analog input cards, with the entry points that pac8017HW wraps.
 * Built by gcc into a shared object named pac_i8017HW.dll. */
#include <string.h>

#define SLOTS 8
#define ERR_SLOT -1       /* slot out of range */
#define ERR_NOT_INIT -2   /* the slot's Init has not been called */
#define ERR_CHANNEL -3    /* channel out of range */
#define ERR_GAIN -4       /* gain out of range */

/* Full scale of each gain: +/-10 V, 5 V, 2.5 V, 1.25 V and 20 mA. */
static const float fullScale[] = { 10.0f, 5.0f, 2.5f, 1.25f, 20.0f };
static const unsigned short gainCal[] = { 32790, 32755, 32771, 32748, 32802 };
static const short offsetCal[] = { 3, -2, 5, -4, 1 };
#define GAINS (int)(sizeof(fullScale) / sizeof(fullScale[0]))

static int initDone[SLOTS];
static short singleEnded[SLOTS];
static unsigned int ledBits[SLOTS];
static unsigned int samples[SLOTS];

static short checkSlot(int slot)
{
    if (slot < 0 || slot >= SLOTS)
        return ERR_SLOT;
    return initDone[slot] ? 0 : ERR_NOT_INIT;
}

/* 16 channels single-ended, 8 differential. */
static short checkInput(int slot, int ch, int gain)
{
    short status = checkSlot(slot);
    if (status != 0)
        return status;
    if (ch < 0 || ch >= (singleEnded[slot] ? 16 : 8))
        return ERR_CHANNEL;
    return (gain < 0 || gain >= GAINS) ? ERR_GAIN : 0;
}

/* Channel ch sits at (ch + 1) / 20 of full scale, with a ripple of 0.1 % that averages out over
 * three readings. */
static float sample(int slot, int ch, int gain)
{
    int ripple = (int)(samples[slot]++ % 3) - 1;
    return fullScale[gain] * (ch + 1) / 20.0f * (1.0f + 0.001f * ripple);
}

static short toCount(float value, int gain)
{
    return (short)(value / fullScale[gain] * 32767.0f);
}

short pac_i8017HW_GetLibVersion(void)
{
    return 0x0100;
}

void pac_i8017HW_GetLibDate(unsigned char *libDate)
{
    memset(libDate, 0, 32);
    strcpy((char *)libDate, "Dec 13 2026");
}

short pac_i8017HW_GetFirmwareVersion(int slot, short *firmware)
{
    short status = checkSlot(slot);
    if (status == 0)
        *firmware = 0x0102;
    return status;
}

short pac_i8017HW_Init(int slot)
{
    if (slot < 0 || slot >= SLOTS)
        return ERR_SLOT;
    initDone[slot] = 1;
    return 0;
}

short pac_i8017HW_Select_SingleEnd(int slot, short selection)
{
    short status = checkSlot(slot);
    if (status == 0)
        singleEnded[slot] = selection ? 1 : 0;
    return status;
}

short pac_i8017HW_GetSingleEndJumper(int slot, short *jumper)
{
    short status = checkSlot(slot);
    if (status == 0)
        *jumper = singleEnded[slot];
    return status;
}

short pac_i8017HW_ReadGainOffset_Info(int slot, int gain, unsigned short *gainValue, short *offsetValue)
{
    short status = checkSlot(slot);
    if (status != 0)
        return status;
    if (gain < 0 || gain >= GAINS)
        return ERR_GAIN;
    *gainValue = gainCal[gain];
    *offsetValue = offsetCal[gain];
    return 0;
}

short pac_i8017HW_SetLED(int slot, unsigned int led)
{
    short status = checkSlot(slot);
    if (status == 0)
        ledBits[slot] = led;
    return status;
}

short pac_i8017HW_ReadAI_AVG(int slot, int ch, int gain, unsigned short averageCnt, float *fValue)
{
    float sum = 0;
    int i;
    short status = checkInput(slot, ch, gain);
    if (status != 0)
        return status;
    if (averageCnt == 0)
        averageCnt = 1;
    for (i = 0; i < averageCnt; i++)
        sum += sample(slot, ch, gain);
    *fValue = sum / averageCnt;
    return 0;
}

short pac_i8017HW_ReadAI(int slot, int ch, int gain, float *fValue)
{
    return pac_i8017HW_ReadAI_AVG(slot, ch, gain, 1, fValue);
}

short pac_i8017HW_ReadAIHex_AVG(int slot, int ch, int gain, unsigned short averageCnt, short *iValue)
{
    float value = 0;
    short status = pac_i8017HW_ReadAI_AVG(slot, ch, gain, averageCnt, &value);
    if (status == 0)
        *iValue = toCount(value, gain);
    return status;
}

short pac_i8017HW_ReadAIHex(int slot, int ch, int gain, short *iValue)
{
    return pac_i8017HW_ReadAIHex_AVG(slot, ch, gain, 1, iValue);
}
