/*
 * Stand-in for MassLynx's native acquisition engine, ExportedAcquisitions.dll, and for MMMessageBoxSetEnabled of
 * MSInstrument.dll. The host's DLLs are not here and are not rebuilt: this holds an experiment of functions and
 * channels in memory, and reads and saves it as a plain text method file of its own format, so that the library
 * reads, generates and saves methods on Linux under Mono. MSMethodClassLibrary.dll.config (Mono's dllmap) maps both DLL
 * names and the MSVC entry points that the library calls to these functions. On Windows the real DLLs are used.
 *
 * An exported function instance is the function itself, so CreateInstance hands back the function it is given.
 *
 * The method file: one "Key value" a line, the value running to the end of the line; empty lines and lines starting
 * with '#' are skipped. "Name" gives the experiment's name. "Function <type>" starts a function (type: the number of
 * MSDefinitions.FunctionType, 1 SIR, 2 and 3 MRM, any other number another kind), and the keys StartTime, EndTime,
 * ScanTime, StartMass, EndMass, IonMode, Polarity (0 positive, 1 negative), Span and PICScanChannel set its values.
 * "Channel <parent mass> <daughter mass> <dwell> <inter-channel delay> <cone voltage> <collision energy> <auto dwell>"
 * adds a channel to the function, and CompoundName, CompoundFormula and CompoundComment set that channel's texts.
 */
#include <stdbool.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct
{
	double parentMass, daughterMass, dwell, delay, coneVoltage, collisionEnergy;
	int autoDwell;
	char *name, *formula, *comment;
} Channel;

typedef struct
{
	int type, ionMode, polarity, picScanChannel;
	double startTime, endTime, scanTime, startMass, endMass, span;
	unsigned channelCount;
	Channel *channels;
} Function;

typedef struct
{
	int instrumentType;
	char *name;
	unsigned functionCount;
	Function **functions;
} Experiment;

static int messageBoxEnabled = 1;

/* Helpers */
static char *copy_text(const char *text)
{
	return strdup(text ? text : "");
}

static Channel *channel_at(Function *f, unsigned n)
{
	return f && n < f->channelCount ? &f->channels[n] : NULL;
}

static void free_function(Function *f)
{
	unsigned i;
	for (i = 0; i < f->channelCount; i++)
	{
		free(f->channels[i].name);
		free(f->channels[i].formula);
		free(f->channels[i].comment);
	}
	free(f->channels);
	free(f);
}

static void free_functions(Function **functions, unsigned count)
{
	unsigned i;
	for (i = 0; i < count; i++)
		free_function(functions[i]);
	free(functions);
}

static void append_function(Function ***functions, unsigned *count, Function *f)
{
	*functions = realloc(*functions, (*count + 1) * sizeof(Function *));
	(*functions)[(*count)++] = f;
}

static Channel *append_channel(Function *f)
{
	Channel *c;
	f->channels = realloc(f->channels, (f->channelCount + 1) * sizeof(Channel));
	c = &f->channels[f->channelCount++];
	memset(c, 0, sizeof(Channel));
	return c;
}

/* writes the shortest text that reads back as the same double */
static void write_number(FILE *file, const char *key, double value)
{
	char text[40];
	int precision;
	for (precision = 15; precision < 17; precision++)
	{
		snprintf(text, sizeof text, "%.*g", precision, value);
		if (strtod(text, NULL) == value)
			break;
	}
	if (precision == 17)
		snprintf(text, sizeof text, "%.17g", value);
	fprintf(file, "%s%s", key, text);
}

/* Function */
Function *function_create(void *experiment, int type)
{
	Function *f = calloc(1, sizeof(Function));
	f->type = type;
	f->picScanChannel = -1;
	return f;
}

Function *function_clone(Function *f)
{
	unsigned i;
	Function *clone = malloc(sizeof(Function));
	*clone = *f;
	clone->channels = malloc((f->channelCount ? f->channelCount : 1) * sizeof(Channel));
	for (i = 0; i < f->channelCount; i++)
	{
		clone->channels[i] = f->channels[i];
		clone->channels[i].name = copy_text(f->channels[i].name);
		clone->channels[i].formula = copy_text(f->channels[i].formula);
		clone->channels[i].comment = copy_text(f->channels[i].comment);
	}
	return clone;
}

Function *function_instance_create(Function *f) { return f; }
void function_instance_destroy(Function *f) { }

char *function_describe(Function *f)
{
	char *text = malloc(200);
	snprintf(text, 200, "Function type %d: %g to %g min, %g to %g Da, ion mode %d, polarity %d, %u channels",
		f->type, f->startTime, f->endTime, f->startMass, f->endMass, f->ionMode, f->polarity, f->channelCount);
	return text;
}

unsigned function_get_channel_count(Function *f) { return f->channelCount; }
int function_get_type(Function *f) { return f->type; }
double function_get_start_time(Function *f) { return f->startTime; }
double function_get_end_time(Function *f) { return f->endTime; }
double function_get_scan_time(Function *f) { return f->scanTime; }
double function_get_start_mass(Function *f) { return f->startMass; }
double function_get_end_mass(Function *f) { return f->endMass; }
int function_get_ion_mode(Function *f) { return f->ionMode; }
int function_get_polarity(Function *f) { return f->polarity; }
double function_get_span(Function *f) { return f->span; }
int function_get_pic_scan_channel(Function *f) { return f->picScanChannel; }
void function_set_start_time(Function *f, double value) { f->startTime = value; }
void function_set_end_time(Function *f, double value) { f->endTime = value; }
void function_set_scan_time(Function *f, double value) { f->scanTime = value; }
void function_set_start_mass(Function *f, double value) { f->startMass = value; }
void function_set_end_mass(Function *f, double value) { f->endMass = value; }
void function_set_ion_mode(Function *f, int value) { f->ionMode = value; }
void function_set_polarity(Function *f, int value) { f->polarity = value; }
void function_set_span(Function *f, double value) { f->span = value; }
void function_set_pic_scan_channel(Function *f, int value) { f->picScanChannel = value; }

bool function_add_mrm_channel(Function *f, double parentMass, double daughterMass, double dwell, double delay,
	double coneVoltage, double collisionEnergy, const char *name, const char *formula, const char *comment, int autoDwell)
{
	Channel *c = append_channel(f);
	c->parentMass = parentMass;
	c->daughterMass = daughterMass;
	c->dwell = dwell;
	c->delay = delay;
	c->coneVoltage = coneVoltage;
	c->collisionEnergy = collisionEnergy;
	c->autoDwell = autoDwell;
	c->name = copy_text(name);
	c->formula = copy_text(formula);
	c->comment = copy_text(comment);
	return true;
}

bool function_add_sir_channel(Function *f, double parentMass, double dwell, double delay, double coneVoltage,
	const char *name, const char *formula, const char *comment, int autoDwell)
{
	return function_add_mrm_channel(f, parentMass, 0, dwell, delay, coneVoltage, 0, name, formula, comment, autoDwell);
}

void function_remove_all_channels(Function *f)
{
	unsigned count = f->channelCount;
	f->channelCount = 0;
	while (count--)
	{
		free(f->channels[count].name);
		free(f->channels[count].formula);
		free(f->channels[count].comment);
	}
}

/* Channel */
#define CHANNEL_NUMBER(field) \
	double channel_get_##field(Function *f, unsigned n) { Channel *c = channel_at(f, n); return c ? c->field : 0; } \
	bool channel_set_##field(Function *f, unsigned n, double value) { Channel *c = channel_at(f, n); if (c) c->field = value; return c != NULL; }
#define CHANNEL_TEXT(field) \
	char *channel_get_##field(Function *f, unsigned n) { Channel *c = channel_at(f, n); return copy_text(c ? c->field : ""); } \
	bool channel_set_##field(Function *f, unsigned n, const char *value) \
	{ Channel *c = channel_at(f, n); if (c) { free(c->field); c->field = copy_text(value); } return c != NULL; }

CHANNEL_NUMBER(parentMass)
CHANNEL_NUMBER(daughterMass)
CHANNEL_NUMBER(dwell)
CHANNEL_NUMBER(delay)
CHANNEL_NUMBER(coneVoltage)
CHANNEL_NUMBER(collisionEnergy)
CHANNEL_TEXT(name)
CHANNEL_TEXT(formula)
CHANNEL_TEXT(comment)

/* the SIR function's cone voltage setter answers nothing */
void channel_set_sir_coneVoltage(Function *f, unsigned n, double value) { channel_set_coneVoltage(f, n, value); }

int channel_get_autoDwell(Function *f, unsigned n) { Channel *c = channel_at(f, n); return c ? c->autoDwell : 0; }
void channel_set_autoDwell(Function *f, unsigned n, int value) { Channel *c = channel_at(f, n); if (c) c->autoDwell = value != 0; }

/* Experiment */
Experiment *experiment_create(int instrumentType)
{
	Experiment *e = calloc(1, sizeof(Experiment));
	e->instrumentType = instrumentType;
	e->name = copy_text("");
	return e;
}

void experiment_destroy(Experiment *e)
{
	free_functions(e->functions, e->functionCount);
	free(e->name);
	free(e);
}

unsigned experiment_get_function_count(Experiment *e) { return e->functionCount; }

Function *experiment_get_function(Experiment *e, unsigned number)
{
	return number >= 1 && number <= e->functionCount ? e->functions[number - 1] : NULL;
}

int experiment_get_function_position(Experiment *e, Function *f)
{
	unsigned i;
	for (i = 0; i < e->functionCount; i++)
		if (e->functions[i] == f)
			return (int)i;
	return -1;
}

int experiment_add_function(Experiment *e, Function *f, int incrementNumFunctions)
{
	if (!f || experiment_get_function_position(e, f) >= 0)
		return 0;
	append_function(&e->functions, &e->functionCount, f);
	return 1;
}

int experiment_delete_function(Experiment *e, unsigned number)
{
	if (number < 1 || number > e->functionCount)
		return 0;
	free_function(e->functions[number - 1]);
	memmove(&e->functions[number - 1], &e->functions[number], (e->functionCount - number) * sizeof(Function *));
	e->functionCount--;
	return 1;
}

/* functions stay in the order they were added */
void experiment_check_function_position(Experiment *e, int number) { }
void experiment_reset_export_from_memory_state(Experiment *e) { }

Function *experiment_create_function(Experiment *e, int type) { return function_create(e, type); }

void experiment_set_name(Experiment *e, const char *name)
{
	free(e->name);
	e->name = copy_text(name);
}

const char *experiment_get_name(Experiment *e) { return e->name; }

int experiment_save(Experiment *e, const char *path)
{
	unsigned i, j;
	FILE *file = fopen(path, "w");
	if (!file)
		return 0;
	fprintf(file, "# Acquisition method (MSMethodClassLibrary's stand-in format)\nName %s\n", e->name);
	for (i = 0; i < e->functionCount; i++)
	{
		Function *f = e->functions[i];
		fprintf(file, "\nFunction %d\n", f->type);
		write_number(file, "StartTime ", f->startTime);
		write_number(file, "\nEndTime ", f->endTime);
		write_number(file, "\nScanTime ", f->scanTime);
		write_number(file, "\nStartMass ", f->startMass);
		write_number(file, "\nEndMass ", f->endMass);
		fprintf(file, "\nIonMode %d\nPolarity %d\n", f->ionMode, f->polarity);
		write_number(file, "Span ", f->span);
		fprintf(file, "\nPICScanChannel %d\n", f->picScanChannel);
		for (j = 0; j < f->channelCount; j++)
		{
			Channel *c = &f->channels[j];
			write_number(file, "Channel ", c->parentMass);
			write_number(file, " ", c->daughterMass);
			write_number(file, " ", c->dwell);
			write_number(file, " ", c->delay);
			write_number(file, " ", c->coneVoltage);
			write_number(file, " ", c->collisionEnergy);
			fprintf(file, " %d\nCompoundName %s\nCompoundFormula %s\nCompoundComment %s\n", c->autoDwell, c->name,
				c->formula, c->comment);
		}
	}
	return fclose(file) == 0;
}

static int read_line(const char *key, const char *value, Experiment *e, Function ***functions, unsigned *count, char **name)
{
	Function *f = *count ? (*functions)[*count - 1] : NULL;
	Channel *c = f ? channel_at(f, f->channelCount - 1) : NULL;
	char *end;
	double number = strtod(value, &end);
	int isNumber = end != value && *end == '\0';

	if (!strcmp(key, "Name"))
	{
		free(*name);
		*name = copy_text(value);
		return 1;
	}
	if (!strcmp(key, "Function") && isNumber)
	{
		append_function(functions, count, function_create(e, (int)number));
		return 1;
	}
	if (!f)
		return 0;
	if (!strcmp(key, "Channel"))
	{
		Channel *added = append_channel(f);
		added->name = copy_text("");
		added->formula = copy_text("");
		added->comment = copy_text("");
		return sscanf(value, "%lf %lf %lf %lf %lf %lf %d", &added->parentMass, &added->daughterMass, &added->dwell,
			&added->delay, &added->coneVoltage, &added->collisionEnergy, &added->autoDwell) == 7;
	}
	if (c && !strcmp(key, "CompoundName"))
		return channel_set_name(f, f->channelCount - 1, value);
	if (c && !strcmp(key, "CompoundFormula"))
		return channel_set_formula(f, f->channelCount - 1, value);
	if (c && !strcmp(key, "CompoundComment"))
		return channel_set_comment(f, f->channelCount - 1, value);
	if (!isNumber)
		return 0;
	if (!strcmp(key, "StartTime")) f->startTime = number;
	else if (!strcmp(key, "EndTime")) f->endTime = number;
	else if (!strcmp(key, "ScanTime")) f->scanTime = number;
	else if (!strcmp(key, "StartMass")) f->startMass = number;
	else if (!strcmp(key, "EndMass")) f->endMass = number;
	else if (!strcmp(key, "IonMode")) f->ionMode = (int)number;
	else if (!strcmp(key, "Polarity")) f->polarity = (int)number;
	else if (!strcmp(key, "Span")) f->span = number;
	else if (!strcmp(key, "PICScanChannel")) f->picScanChannel = (int)number;
	else return 0;
	return 1;
}

int experiment_read(Experiment *e, const char *path)
{
	char line[4096];
	Function **functions = NULL;
	unsigned count = 0;
	char *name = copy_text(e->name);
	int ok = 1;
	FILE *file = fopen(path, "r");
	if (!file)
	{
		free(name);
		return 0;
	}
	while (ok && fgets(line, sizeof line, file))
	{
		char *value;
		line[strcspn(line, "\r\n")] = '\0';
		if (line[0] == '\0' || line[0] == '#')
			continue;
		value = line + strcspn(line, " ");
		if (*value)
			*value++ = '\0';
		ok = read_line(line, value, e, &functions, &count, &name);
	}
	fclose(file);
	if (!ok)
	{
		free_functions(functions, count);
		free(name);
		return 0;
	}
	free_functions(e->functions, e->functionCount);
	e->functions = functions;
	e->functionCount = count;
	free(e->name);
	e->name = name;
	return 1;
}

void MMMessageBoxSetEnabled(int enabled)
{
	messageBoxEnabled = enabled;
}
