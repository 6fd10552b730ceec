// Stands in for the Rewired core: a joystick that a platform plug-in connected, read each frame into the core's data and through the joystick map.
using System;
using Rewired.Interfaces;
using UnityEngine;

namespace Rewired
{
	// The core's Joystick over a platform plug-in's joystick.
	internal sealed class PlatformJoystick : Joystick
	{
		// An axis counts as pushed, for an action and as use of the joystick, past half way.
		private const float AxisThreshold = 0.5f;

		internal readonly BridgedController hardware;
		private readonly IInputManagerJoystick source;
		private readonly ControllerDataUpdater data;
		private readonly int[] buttonMap;
		private readonly int[] axisMap;
		private float vibrationEnd = -1f;

		internal readonly int id;
		internal bool isConnected;

		internal PlatformJoystick(BridgedController controller, int[] buttonMap, int[] axisMap)
		{
			hardware = controller;
			source = controller.sourceJoystick;
			this.buttonMap = buttonMap;
			this.axisMap = axisMap;
			id = source.rewiredId;
			name = source.name;
			hardwareTypeGuid = controller.controllerTypeGuid;
			data = new ControllerDataUpdater(controller.axisCount, controller.buttonCount);
			isConnected = true;
		}

		internal float GetAxis(int index) { return data.axisValues[index]; }

		internal bool GetButton(int index) { return data.buttonValues[index] || data.buttonPressureValues[index] > 0f; }

		/// <summary>
		/// Reads this frame's values from the platform, and ends a timed vibration. True when a
		/// button went down or an axis was pushed past half way: the joystick was used.
		/// </summary>
		internal bool Read(Action<int, ControllerDataUpdater> read)
		{
			if (vibrationEnd >= 0f && Time.unscaledTime >= vibrationEnd) StopVibration();
			bool[] buttons = new bool[data.buttonCount];
			for (int i = 0; i < buttons.Length; i++) buttons[i] = GetButton(i);
			float[] axes = (float[])data.axisValues.Clone();
			read(source.inputManagerId, data);
			bool used = false;
			for (int i = 0; i < buttons.Length; i++) used |= GetButton(i) && !buttons[i];
			for (int i = 0; i < axes.Length; i++) used |= Math.Abs(GetAxis(i)) >= AxisThreshold && Math.Abs(axes[i]) < AxisThreshold;
			return used;
		}

		internal override bool GetActionButton(int actionId)
		{
			int axis = axisMap[actionId];
			return GetButton(buttonMap[actionId]) || axis != 0 && GetAxis(Math.Abs(axis) - 1) * Math.Sign(axis) >= AxisThreshold;
		}

		/// <summary>The motor runs at the level for the duration, or until stopped when it is 0.</summary>
		public override void SetVibration(int motorIndex, float motorLevel, float duration)
		{
			source.SetVibration(motorLevel, motorIndex);
			vibrationEnd = duration > 0f ? Time.unscaledTime + duration : -1f;
		}

		public void StopVibration()
		{
			vibrationEnd = -1f;
			source.StopVibration();
		}
	}
}
