// Stand-in for the MicControllerPlugin native plug-in (the microphone's automatic gain control): a device, so switching it on does nothing.
int miccontroller_enable_agc(void)
{
	return 0;
}
