/* Stand-in for the APS sensor driver (Sensor64.dll), a device. It keeps its state in the plain text
 * file aps-device.txt in the current directory, one value a line in the order of the names below,
 * read at each call and written at each change; defaults where there is no file. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define STATE_FILE "aps-device.txt"

enum { PROTECTION, SENSOR_FAULT, PEN_ABILITY, TOUCH_ABILITY, PSENSOR_ABILITY, ROTATING_DISKS,
       SENSITIVITY_RANGE, SENSITIVITY, AUTO_DISABLE, SNOOZE_ENABLED, SNOOZE_DELAY, SNOOZE_TIME,
       PEN_FEATURE, PEN_DELAY, TOUCH_FEATURE, PSENSOR_FEATURE, SNOOZING, COUNT };

static const char *const names[COUNT] = {
    "protection", "sensor_fault", "pen_ability", "touch_ability", "psensor_ability", "rotating_disks",
    "sensitivity_range", "sensitivity", "auto_disable", "snooze_enabled", "snooze_delay", "snooze_time",
    "pen_feature", "pen_delay_ms", "touch_feature", "psensor_feature", "snoozing" };

static const long defaults[COUNT] = { 1, 0, 1, 1, 1, 1, 4, 2, 1, 0, 0, 60, 0, 0, 0, 0, 0 };

enum { SET_DATA = 0, GET_DATA = 1 };

typedef struct { int32_t request_type; int32_t range; int32_t sensitivity; } MANUALSENSITIVITY;
typedef struct { int32_t request_type; int32_t setting; } ENABLEDISABLESNOOZE;
typedef struct { int32_t request_type; uint32_t initial_delay_to_appear; uint32_t snooze_time; } SNOOZECTRLDATA;

static void load(long *state)
{
    char line[128];
    FILE *f = fopen(STATE_FILE, "r");

    memcpy(state, defaults, sizeof defaults);
    if (f == NULL)
        return;
    for (int i = 0; i < COUNT && fgets(line, sizeof line, f) != NULL; i++)
        state[i] = strtol(line, NULL, 10);
    fclose(f);
}

static int save(const long *state)
{
    FILE *f = fopen(STATE_FILE, "w");

    if (f == NULL)
        return 0;
    for (int i = 0; i < COUNT; i++)
        fprintf(f, "%ld %s\n", state[i], names[i]);
    return fclose(f) == 0;
}

static long get(int key)
{
    long state[COUNT];

    load(state);
    return state[key];
}

static int set(int key, long value)
{
    long state[COUNT];

    load(state);
    state[key] = value;
    return save(state);
}

/* 9 (no sensor) or 10 (broken sensor) when the state holds a fault, else 0 while protection is on and 8 while it is off. */
int ShockproofGetShockStatus(intptr_t *status)
{
    long state[COUNT];

    load(state);
    *status = state[SENSOR_FAULT] != 0 ? state[SENSOR_FAULT] : state[PROTECTION] != 0 ? 0 : 8;
    return 1;
}

int ShockproofGetPenAbility(int *value) { *value = get(PEN_ABILITY) != 0; return 1; }
int ShockproofGetTouchAbility(int *value) { *value = get(TOUCH_ABILITY) != 0; return 1; }
int ShockproofGetPsensorAbility(int *value) { *value = get(PSENSOR_ABILITY) != 0; return 1; }
int ShockproofGetRotateMediaExistence(intptr_t *count) { *count = get(ROTATING_DISKS); return 1; }
int ShockproofControl(int on) { return set(PROTECTION, on != 0); }
int ShockproofGetAutoDisable(int *value) { *value = (int)get(AUTO_DISABLE); return 1; }
int ShockproofSetAutoDisable(int value) { return set(AUTO_DISABLE, value); }
int ShockproofInvokeSnooze(void) { return set(SNOOZING, 1); }
int ShockproofGetPenFeature(int *value) { *value = get(PEN_FEATURE) != 0; return 1; }
int ShockproofSetPenFeature(int value) { return set(PEN_FEATURE, value != 0); }
int ShockproofGetPenDelayTime(uint64_t *ms) { *ms = (uint64_t)get(PEN_DELAY); return 1; }
int ShockproofSetPenDelayTime(int ms) { return set(PEN_DELAY, ms); }
int ShockproofGetTouchFeature(int *value) { *value = get(TOUCH_FEATURE) != 0; return 1; }
int ShockproofSetTouchFeature(int value) { return set(TOUCH_FEATURE, value != 0); }
int ShockproofGetPsensorFeature(int *value) { *value = get(PSENSOR_FEATURE) != 0; return 1; }
int ShockproofSetPsensorFeature(int value) { return set(PSENSOR_FEATURE, value != 0); }

/* The sensitivity range is the device's own: a SetData request stores only the sensitivity. */
int ShockproofManualSensitivitySetting(MANUALSENSITIVITY *data)
{
    long state[COUNT];

    if (data->request_type != GET_DATA)
        return set(SENSITIVITY, data->sensitivity);
    load(state);
    data->range = (int32_t)state[SENSITIVITY_RANGE];
    data->sensitivity = (int32_t)state[SENSITIVITY];
    return 1;
}

int ShockproofEnableDisableSnooze(ENABLEDISABLESNOOZE *data)
{
    if (data->request_type != GET_DATA)
        return set(SNOOZE_ENABLED, data->setting);
    data->setting = (int32_t)get(SNOOZE_ENABLED);
    return 1;
}

int ShockproofSnoozeSetting(SNOOZECTRLDATA *data)
{
    long state[COUNT];

    load(state);
    if (data->request_type == GET_DATA)
    {
        data->initial_delay_to_appear = (uint32_t)state[SNOOZE_DELAY];
        data->snooze_time = (uint32_t)state[SNOOZE_TIME];
        return 1;
    }
    state[SNOOZE_DELAY] = data->initial_delay_to_appear;
    state[SNOOZE_TIME] = data->snooze_time;
    return save(state);
}
