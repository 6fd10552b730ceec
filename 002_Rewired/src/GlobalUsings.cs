// Types the plug-in's files call by a second name.
global using HidStick = HidElementSet;
global using ForceFeedbackNative = ForceFeedbackApi;
