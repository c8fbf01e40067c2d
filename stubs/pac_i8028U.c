/* Stand-in for the pac_i8028U.dll card driver, which these machines lack: it keeps what each of
 * the two calls that pac_i8028U_Help declares is told for a slot, and prints one line a call on
 * standard error. Built by gcc into a shared object named pac_i8028U.dll. */
#include <stdio.h>

#define SLOTS 8

static int saveFlag[SLOTS];
static int safeValueDone[SLOTS];

void pac_i8028U_SaveCurrentDA(int slot, int flag)
{
    if (slot >= 0 && slot < SLOTS)
        saveFlag[slot] = flag;
    fprintf(stderr, "pac_i8028U_SaveCurrentDA(slot %d, flag %d)\n", slot, flag);
}

void pac_i8028U_ProcessSafeValue(int slot)
{
    if (slot >= 0 && slot < SLOTS)
        safeValueDone[slot]++;
    fprintf(stderr, "pac_i8028U_ProcessSafeValue(slot %d)\n", slot);
}
