// Stand-in for the MicControllerPlugin native plug-in (the microphone's automatic gain control): a device, so it only keeps the switch.
static int agc;

int miccontroller_enable_agc(void)
{
	agc = 1;
	return 0;
}
