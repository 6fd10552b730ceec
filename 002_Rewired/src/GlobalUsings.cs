// Types the plug-in's files call by a second name.
global using ForceFeedbackNative = ForceFeedbackApi;
