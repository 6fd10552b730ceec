using Rewired;
using System;

/// <summary>
/// Static lookup tables for device-report pages and usage codes. Each method is a pure check on
/// (page, usage) or a single code, with no state. Any ushort is accepted, and an unknown value
/// gives false rather than an exception.
/// </summary>
internal class HidUsageMapper
{
  public const ushort PageGenericDesktop = 1;
  public const ushort PageSimulation = 2;
  public const ushort PageGameControls = 5;
  public const ushort PageButton = 9;
  public const ushort PageConsumer = 12;

  /// <summary>
  /// Answers only whether a control reports a range of values. Buttons are asked through
  /// IsButtonUsage, and the two sets do not overlap on any page. For example, page 1 usage 48 (X) is
  /// true here and false in IsButtonUsage.
  /// </summary>
  public static bool IsAxisUsage(ushort usagePage, ushort usage)
  {
    switch (usagePage)
    {
      case PageGenericDesktop:
        return HidUsageMapper.GenericDesktop.IsAxis(usage);
      case PageSimulation:
        return HidUsageMapper.SimulationControls.IsSimulationAxis(usage);
      case PageGameControls:
        return HidUsageMapper.GameControls.IsGameControlAxis(usage);
      // Always false, because IsConsumerAxis returns false for every usage. Consumer-page controls
      // therefore only ever surface as buttons.
      case PageConsumer:
        return HidUsageMapper.ConsumerControls.IsConsumerAxis(usage);
      default:
        return false;
    }
  }

  /// <summary>
  /// The button-style check. A usage that is true in IsAxisUsage is false here on every page.
  /// </summary>
  public static bool IsButtonUsage(ushort usagePage, ushort usage)
  {
    switch (usagePage)
    {
      case PageGenericDesktop:
        return HidUsageMapper.GenericDesktop.IsButton(usage);
      case PageSimulation:
        return HidUsageMapper.SimulationControls.IsSimulationControl(usage);
      case PageGameControls:
        return HidUsageMapper.GameControls.IsGameControlUsage(usage);
      // Every usage on the button page is accepted, because the usage itself is the button index.
      // No range check is made, so 0 and 65535 also return true.
      case PageButton:
        return true;
      case PageConsumer:
        return HidUsageMapper.ConsumerControls.IsConsumerControl(usage);
      default:
        return false;
    }
  }

  public static bool IsAxisPage(ushort usagePage)
  {
    // This covers pages 1, 2 and 5 only. Page 12 is left out, which matches IsConsumerAxis never
    // returning true.
    return usagePage == PageGenericDesktop || usagePage == PageSimulation || usagePage == PageGameControls;
  }

  public static bool IsSupportedPage(ushort usagePage)
  {
    // Exactly pages 1, 9, 12, 2 and 5 pass, the pages that IsAxisPage and the usage checks
    // handle. Any other value returns false.
    if (usagePage != PageGenericDesktop && usagePage != PageButton && usagePage != PageConsumer && usagePage != PageSimulation && usagePage != PageGameControls)
      return false;
    return true;
  }

  public static bool IsHatSwitch(ushort usagePage, ushort usage)
  {
    // A hat switch only counts on page 1. Usage 57 on any other page is not treated as a hat.
    // IsAxis stops at 56 and IsButton skips 57, so the hat never also shows up as an axis or a
    // button.
    return usagePage == PageGenericDesktop && usage == 57;
  }

[CustomObfuscation(rename = false)]
  [CustomClassObfuscation(renamePrivateMembers = true, renamePubIntMembers = false)]
  public static class GenericDesktop
  {
    /// <summary>
    /// These are collection usages that name the kind of device: 4 Joystick, 5 GamePad, 8
    /// MultiAxisController. They do not name individual controls, so no other check here uses them.
    /// </summary>
    public static bool IsJoystick(ushort usage)
    {
      return usage == 4 || usage == 5 || usage == 8;
    }

    public static bool IsAxis(ushort usage)
    {
      // There are two contiguous blocks. 48–56 covers X through Wheel and 64–70 covers Vx through
      // Vno. 57–63 sit between them and are excluded, which keeps the hat switch (57) and
      // Start/Select (61, 62) out of the axis set.
      if (usage >= 48 && usage <= 56 || usage >= 64 && usage <= 70)
        return true;
      return false;
    }

    public static bool IsButton(ushort usage)
    {
      // Start (61), Select (62) and the four d-pad directions (144–147) are read as buttons. The
      // d-pad therefore shows up as four separate buttons rather than as an axis or a hat.
      if (usage == 61 || usage == 62 || usage >= 144 && usage <= 147)
        return true;
      return false;
    }

    /// <summary>
    /// The values are ushort to match the usage parameters. A cast from this enum gives the same
    /// code the checks compare against, for example (ushort)HatSwitch == 57, which IsHatSwitch
    /// tests.
    /// </summary>
    public enum GenericDesktopUsage : ushort
    {
      Undefined = 0,
      Pointer = 1,
      Mouse = 2,
      Reserved = 3,
      Joystick = 4,
      GamePad = 5,
      Keyboard = 6,
      Keypad = 7,
      MultiAxisController = 8,
      TabletPcControls = 9,
      X = 48, // 0x0030
      Y = 49, // 0x0031
      Z = 50, // 0x0032
      Rx = 51, // 0x0033
      Ry = 52, // 0x0034
      Rz = 53, // 0x0035
      Slider = 54, // 0x0036
      Dial = 55, // 0x0037
      Wheel = 56, // 0x0038
      HatSwitch = 57, // 0x0039
      CountedBuffer = 58, // 0x003A
      ByteCount = 59, // 0x003B
      MotionWakeup = 60, // 0x003C
      Start = 61, // 0x003D
      Select = 62, // 0x003E
      Vx = 64, // 0x0040
      Vy = 65, // 0x0041
      Vz = 66, // 0x0042
      Vbrx = 67, // 0x0043
      Vbry = 68, // 0x0044
      Vbrz = 69, // 0x0045
      Vno = 70, // 0x0046
      SystemControl = 128, // 0x0080
      SystemPowerDown = 129, // 0x0081
      SystemSleep = 130, // 0x0082
      SystemWakeUp = 131, // 0x0083
      SystemContextMenu = 132, // 0x0084
      SystemMainMenu = 133, // 0x0085
      SystemAppMenu = 134, // 0x0086
      SystemMenuHelp = 135, // 0x0087
      SystemMenuExit = 136, // 0x0088
      SystemMenuSelect = 137, // 0x0089
      SystemMenuRight = 138, // 0x008A
      SystemMenuLeft = 139, // 0x008B
      SystemMenuUp = 140, // 0x008C
      SystemMenuDown = 141, // 0x008D
      SystemColdRestart = 142, // 0x008E
      SystemWarmRestart = 143, // 0x008F
      DpadUp = 144, // 0x0090
      DpadDown = 145, // 0x0091
      DpadRight = 146, // 0x0092
      DpadLeft = 147, // 0x0093
      SystemDock = 160, // 0x00A0
      SystemUndock = 161, // 0x00A1
      SystemSetup = 162, // 0x00A2
      SystemBreak = 163, // 0x00A3
      SystemDebuggerBreak = 164, // 0x00A4
      ApplicationBreak = 165, // 0x00A5
      ApplicationDebuggerBreak = 166, // 0x00A6
      SystemGlobalMenu = 167, // 0x00A7
      SystemCustomMenu = 168, // 0x00A8
      SystemDisplayInvert = 176, // 0x00B0
      SystemDisplayInternal = 177, // 0x00B1
      SystemDisplayExternal = 178, // 0x00B2
      SystemDisplayBoth = 179, // 0x00B3
      SystemDisplayDual = 180, // 0x00B4
      SystemDisplayToggleIntExt = 181, // 0x00B5
      SystemDisplaySwap = 182, // 0x00B6
      SystemDisplayLcdAutoscale = 183, // 0x00B7
    }
  }

  public static class SimulationControls
  {
    public static bool IsSimulationAxis(ushort usage)
    {
      // The simulation axes are 176–178, 181, 182, 184–187, 191 and 195–208. This set does not
      // overlap the control set in IsSimulationControl. For example, 185 (LandingGear) is an axis
      // here and false there.
      if (usage >= 176 && usage <= 178 || usage == 181 || usage == 182 || usage >= 184 && usage <= 187 || usage == 191 || usage >= 195 && usage <= 208)
        return true;
      return false;
    }

    public static bool IsSimulationControl(ushort usage)
    {
      // The outer 179–194 bound is checked first, and the listed codes below it all fall within
      // it. The accepted codes are 179, 180, 183, 188–190 and 192–194. Together with
      // IsSimulationAxis, every code from 176 to 208 lands in exactly one of the two sets.
      if (usage >= 179 && usage <= 194 && (usage == 179 || usage == 180 || usage == 183 || usage >= 188 && usage <= 190 || usage >= 192 && usage <= 194))
        return true;
      return false;
    }

    /// <summary>
    /// Numbering starts at 176. Codes below that, and above 208, are not recognised by either
    /// simulation check.
    /// </summary>
    public enum SimulationUsage : ushort
    {
      Aileron = 176, // 0x00B0
      AileronTrim = 177, // 0x00B1
      AntiTorqueControl = 178, // 0x00B2
      AutopilotEnable = 179, // 0x00B3
      ChaffRelease = 180, // 0x00B4
      CollectiveControl = 181, // 0x00B5
      DiveBrake = 182, // 0x00B6
      ElectronicCountermeasures = 183, // 0x00B7
      FlareRelease = 184, // 0x00B8
      LandingGear = 185, // 0x00B9
      ToeBrake = 186, // 0x00BA
      Trigger = 187, // 0x00BB
      WeaponsArm = 188, // 0x00BC
      WeaponsSelect = 189, // 0x00BD
      WingFlaps = 190, // 0x00BE
      Accelerator = 191, // 0x00BF
      Brake = 192, // 0x00C0
      Clutch = 193, // 0x00C1
      Shifter = 194, // 0x00C2
      Steering = 195, // 0x00C3
      TurretDirection = 196, // 0x00C4
      BarrelElevation = 197, // 0x00C5
      DiveBrakePlane = 198, // 0x00C6
      Ballast = 199, // 0x00C7
      BicycleCrank = 200, // 0x00C8
      Handlebars = 201, // 0x00C9
      FrontBrake = 202, // 0x00CA
      RearBrake = 203, // 0x00CB
      Throttle = 204, // 0x00CC
      FlightCommunication = 205, // 0x00CD
      FlightRadioControl = 206, // 0x00CE
      FlightControlStick = 207, // 0x00CF
      FlightStick = 208, // 0x00D0
    }
  }

  public static class ConsumerControls
  {
    /// <summary>
    /// Returns false for every usage, so no consumer control is read as an axis.
    /// </summary>
    public static bool IsConsumerAxis(ushort usage)
    {
      return false;
    }

    public static bool IsConsumerControl(ushort usage)
    {
      // Only the codes listed here count, and the enum below is not consulted. Several enum values
      // fall outside the list and return false, for example 128 (ChannelIncrement), 134 (Once),
      // 186 (Exit), 241 (Copy) and 352–362. The largest accepted code is 572, so 65535 returns
      // false.
      switch (usage)
      {
        case 32:
        case 33:
        case 34:
        case 48:
        case 49:
        case 50:
        case 51:
        case 52:
        case 53:
        case 64:
        case 65:
        case 66:
        case 67:
        case 68:
        case 69:
        case 70:
        case 71:
        case 72:
        case 96:
        case 97:
        case 98:
        case 99:
        case 100:
        case 101:
        case 102:
        case 129:
        case 130:
        case 131:
        case 132:
        case 133:
        case 135:
        case 136:
        case 137:
        case 138:
        case 139:
        case 140:
        case 141:
        case 142:
        case 143:
        case 144:
        case 145:
        case 146:
        case 147:
        case 148:
        case 149:
        case 150:
        case 151:
        case 152:
        case 153:
        case 154:
        case 155:
        case 156:
        case 157:
        case 158:
        case 160:
        case 161:
        case 162:
        case 163:
        case 164:
        case 176:
        case 177:
        case 178:
        case 179:
        case 180:
        case 181:
        case 182:
        case 183:
        case 184:
        case 185:
        case 187:
        case 188:
        case 190:
        case 192:
        case 193:
        case 194:
        case 195:
        case 196:
        case 197:
        case 198:
        case 199:
        case 200:
        case 201:
        case 202:
        case 203:
        case 204:
        case 205:
        case 206:
        // The codes jump from 206 to 226. The enum members 224, 225, 227 and 228 are not accepted.
        case 226:
        case 229:
        case 230:
        case 231:
        case 232:
        case 233:
        case 234:
        case 240:
        case 242:
        case 243:
        case 244:
        case 245:
        case 256:
        case 258:
        case 260:
        case 262:
        case 263:
        case 264:
        case 323:
        case 336:
        case 337:
        case 338:
        case 339:
        case 340:
        case 341:
        case 369:
        case 370:
        case 371:
        case 372:
        case 385:
        case 386:
        case 387:
        case 388:
        case 389:
        case 390:
        case 391:
        case 392:
        case 393:
        case 394:
        case 395:
        case 396:
        case 397:
        case 398:
        case 399:
        case 400:
        case 401:
        case 402:
        case 403:
        case 404:
        case 405:
        case 406:
        case 407:
        case 408:
        case 409:
        case 410:
        case 411:
        case 412:
        case 413:
        case 414:
        case 415:
        case 416:
        case 417:
        case 418:
        case 420:
        case 421:
        // Codes 512 and 522–537 are not in the list, so these codes form two blocks, 513–521 and
        // 538–572.
        case 513:
        case 514:
        case 515:
        case 516:
        case 517:
        case 518:
        case 519:
        case 520:
        case 521:
        case 538:
        case 539:
        case 540:
        case 541:
        case 542:
        case 543:
        case 544:
        case 545:
        case 546:
        case 547:
        case 548:
        case 549:
        case 550:
        case 551:
        case 552:
        case 553:
        case 554:
        case 555:
        case 556:
        case 557:
        case 558:
        case 559:
        case 560:
        case 561:
        case 562:
        case 563:
        case 564:
        case 565:
        case 566:
        case 567:
        case 568:
        case 569:
        case 570:
        case 571:
        case 572:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Member names mirror the codes and say nothing about how the codes are used. Classification
    /// comes only from the switch in IsConsumerControl, so adding a member here changes no result.
    /// </summary>
    public enum ConsumerUsage : ushort
    {
      ConsumerControl = 1,
      NumericKeyPad = 2,
      ProgrammableButtons = 3,
      Microphone = 32, // 0x0020
      Headphone = 33, // 0x0021
      HeadsetMode = 34, // 0x0022
      VolumeIncrement = 48, // 0x0030
      VolumeDecrement = 49, // 0x0031
      VolumeMute = 50, // 0x0032
      Bass = 51, // 0x0033
      Treble = 52, // 0x0034
      BalanceLeft = 53, // 0x0035
      BalanceRight = 54, // 0x0036
      Play = 64, // 0x0040
      Pause = 65, // 0x0041
      Record = 66, // 0x0042
      FastForward = 67, // 0x0043
      Rewind = 68, // 0x0044
      ScanNextTrack = 69, // 0x0045
      ScanPreviousTrack = 70, // 0x0046
      Stop = 71, // 0x0047
      PlayPause = 72, // 0x0048
      Menu = 96, // 0x0060
      MenuPick = 97, // 0x0061
      MenuUp = 98, // 0x0062
      MenuDown = 99, // 0x0063
      MenuLeft = 100, // 0x0064
      MenuRight = 101, // 0x0065
      MenuEscape = 102, // 0x0066
      ChannelIncrement = 128, // 0x0080
      ChannelDecrement = 129, // 0x0081
      ChannelSecondary = 130, // 0x0082
      ChannelLast = 131, // 0x0083
      MediaSelect = 132, // 0x0084
      VcrPlus = 133, // 0x0085
      Once = 134, // 0x0086
      Repeat = 135, // 0x0087
      SlowTracking = 136, // 0x0088
      ShuffleMode = 137, // 0x0089
      Random = 138, // 0x008A
      Slow = 139, // 0x008B
      MenuMain = 140, // 0x008C
      MenuApp = 141, // 0x008D
      MenuHelp = 142, // 0x008E
      MenuExit = 143, // 0x008F
      MenuSelect = 144, // 0x0090
      MenuContext = 145, // 0x0091
      MenuProgram = 146, // 0x0092
      MenuGuide = 147, // 0x0093
      MenuInfo = 148, // 0x0094
      MenuLast = 149, // 0x0095
      ExitMenu = 150, // 0x0096
      Select = 151, // 0x0097
      Home = 152, // 0x0098
      Back = 153, // 0x0099
      Forward = 154, // 0x009A
      ChannelUp = 155, // 0x009B
      ChannelDown = 156, // 0x009C
      ColorRed = 157, // 0x009D
      ColorGreen = 158, // 0x009E
      ColorBlue = 160, // 0x00A0
      ColorYellow = 161, // 0x00A1
      ColorAqua = 162, // 0x00A2
      ColorSpare = 163, // 0x00A3
      ColorNext = 164, // 0x00A4
      PowerToggle = 176, // 0x00B0
      PowerOn = 177, // 0x00B1
      PowerOff = 178, // 0x00B2
      Mute = 179, // 0x00B3
      InputSelect = 180, // 0x00B4
      ManualIndex = 181, // 0x00B5
      Dot = 182, // 0x00B6
      Dash = 183, // 0x00B7
      Clear = 184, // 0x00B8
      Enter = 185, // 0x00B9
      Exit = 186, // 0x00BA
      Reserved = 187, // 0x00BB
      Plus = 188, // 0x00BC
      Minus = 189, // 0x00BD
      Ten = 190, // 0x00BE
      Hundred = 191, // 0x00BF
      Thousand = 192, // 0x00C0
      Ten2 = 193, // 0x00C1
      Ten3 = 194, // 0x00C2
      Ten4 = 195, // 0x00C3
      Ten5 = 196, // 0x00C4
      Ten6 = 197, // 0x00C5
      Ten7 = 198, // 0x00C6
      Ten8 = 199, // 0x00C7
      Ten9 = 200, // 0x00C8
      Eleven = 201, // 0x00C9
      Twelve = 202, // 0x00CA
      Sixteen = 203, // 0x00CB
      Twenty = 204, // 0x00CC
      Hundreds = 205, // 0x00CD
      Thousands = 206, // 0x00CE
      ScanNext = 224, // 0x00E0
      ScanPrevious = 225, // 0x00E1
      ExtraKeys = 226, // 0x00E2
      Slow2 = 227, // 0x00E3
      Nickname = 228, // 0x00E4
      Favorites = 229, // 0x00E5
      Notes = 230, // 0x00E6
      Calendar = 231, // 0x00E7
      ProgramGuide = 232, // 0x00E8
      Sheet = 233, // 0x00E9
      Address = 234, // 0x00EA
      Cut = 240, // 0x00F0
      Copy = 241, // 0x00F1
      Paste = 242, // 0x00F2
      Reply = 243, // 0x00F3
      Forward2 = 244, // 0x00F4
      Send = 245, // 0x00F5
      Spell = 256, // 0x0100
      Keyboard = 257, // 0x0101
      Ruler = 258, // 0x0102
      Display = 259, // 0x0103
      Zoom = 260, // 0x0104
      ZoomIn = 261, // 0x0105
      ZoomOut = 262, // 0x0106
      ZoomReset = 263, // 0x0107
      ZoomFit = 264, // 0x0108
      Scroll = 323, // 0x0143
      Edit = 336, // 0x0150
      Undo = 337, // 0x0151
      Redo = 338, // 0x0152
      Bold = 339, // 0x0153
      Italic = 340, // 0x0154
      Underline = 341, // 0x0155
      Save = 352, // 0x0160
      Print = 353, // 0x0161
      Open = 354, // 0x0162
      Close = 355, // 0x0163
      New = 356, // 0x0164
      Find = 357, // 0x0165
      FindAndReplace = 358, // 0x0166
      Search = 359, // 0x0167
      GoTo = 360, // 0x0168
      Home2 = 361, // 0x0169
      Bookmarks = 362, // 0x016A
      ContextRefresh = 368, // 0x0170
      Fullscreen = 369, // 0x0171
      Split = 370, // 0x0172
      Mirror = 371, // 0x0173
      Tile = 372, // 0x0174
      Wallpaper = 384, // 0x0180
      Ruler2 = 385, // 0x0181
      Lock = 386, // 0x0182
      Unlock = 387, // 0x0183
      Reserved2 = 388, // 0x0184
      Reserved3 = 389, // 0x0185
      Keyboard2 = 390, // 0x0186
      Keyboard3 = 391, // 0x0187
      Keyboard4 = 392, // 0x0188
      Keyboard5 = 393, // 0x0189
      Keyboard6 = 394, // 0x018A
      Keyboard7 = 395, // 0x018B
      Keyboard8 = 396, // 0x018C
      Keyboard9 = 397, // 0x018D
      Keyboard10 = 398, // 0x018E
      Keyboard11 = 399, // 0x018F
      Keyboard12 = 400, // 0x0190
      Keyboard13 = 401, // 0x0191
      Keyboard14 = 402, // 0x0192
      Keyboard15 = 403, // 0x0193
      Keyboard16 = 404, // 0x0194
      Keyboard17 = 405, // 0x0195
      Keyboard18 = 406, // 0x0196
      Keyboard19 = 407, // 0x0197
      Keyboard20 = 408, // 0x0198
      Keyboard21 = 409, // 0x0199
      Keyboard22 = 410, // 0x019A
      Keyboard23 = 411, // 0x019B
      Keyboard24 = 412, // 0x019C
      Keyboard25 = 413, // 0x019D
      Keyboard26 = 414, // 0x019E
      Keyboard27 = 415, // 0x019F
      Keyboard28 = 416, // 0x01A0
      Keyboard29 = 417, // 0x01A1
      Keyboard30 = 418, // 0x01A2
      Keyboard31 = 420, // 0x01A4
      Keyboard32 = 421, // 0x01A5
      Keyboard33 = 512, // 0x0200
      Keyboard34 = 513, // 0x0201
      Keyboard35 = 514, // 0x0202
      Keyboard36 = 515, // 0x0203
      Keyboard37 = 516, // 0x0204
      Keyboard38 = 517, // 0x0205
      Keyboard39 = 518, // 0x0206
      Keyboard40 = 519, // 0x0207
      Keyboard41 = 520, // 0x0208
      Keyboard42 = 521, // 0x0209
      Keyboard43 = 538, // 0x021A
      Keyboard44 = 539, // 0x021B
      Keyboard45 = 540, // 0x021C
      Keyboard46 = 541, // 0x021D
      Keyboard47 = 542, // 0x021E
      Keyboard48 = 543, // 0x021F
      Keyboard49 = 544, // 0x0220
      Keyboard50 = 545, // 0x0221
      Keyboard51 = 546, // 0x0222
      Keyboard52 = 547, // 0x0223
      Keyboard53 = 548, // 0x0224
      Keyboard54 = 549, // 0x0225
      Keyboard55 = 550, // 0x0226
      Keyboard56 = 551, // 0x0227
      Keyboard57 = 552, // 0x0228
      Keyboard58 = 553, // 0x0229
      Keyboard59 = 554, // 0x022A
      Keyboard60 = 555, // 0x022B
      Keyboard61 = 556, // 0x022C
      Keyboard62 = 557, // 0x022D
      Keyboard63 = 558, // 0x022E
      Keyboard64 = 559, // 0x022F
      Keyboard65 = 560, // 0x0230
      Keyboard66 = 561, // 0x0231
      Keyboard67 = 562, // 0x0232
      Keyboard68 = 563, // 0x0233
      Keyboard69 = 564, // 0x0234
      Keyboard70 = 565, // 0x0235
      Keyboard71 = 566, // 0x0236
      Keyboard72 = 567, // 0x0237
      Keyboard73 = 568, // 0x0238
      Keyboard74 = 569, // 0x0239
      Keyboard75 = 570, // 0x023A
      Keyboard76 = 571, // 0x023B
      Keyboard77 = 572, // 0x023C
      Keyboard78 = 65535, // 0xFFFF
    }
  }

  public static class GameControls
  {
    /// <summary>
    /// Usages 33–41 are the game-control axes. They sit directly below the control range 42–54 in
    /// IsGameControlUsage, and the two ranges do not overlap.
    /// </summary>
    public static bool IsGameControlAxis(ushort usage)
    {
      switch (usage)
      {
        // Codes 1–3, 32, 55 and 57 exist in the enum but appear in neither game-control check, so
        // they are neither an axis nor a control.
        case 33:
        case 34:
        case 35:
        case 36:
        case 37:
        case 38:
        case 39:
        case 40:
        case 41:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Usages 42–54 are accepted as controls. Anything from 55 upward, including 65535, returns
    /// false.
    /// </summary>
    public static bool IsGameControlUsage(ushort usage)
    {
      switch (usage)
      {
        case 42:
        case 43:
        case 44:
        case 45:
        case 46:
        case 47:
        case 48:
        case 49:
        case 50:
        case 51:
        case 52:
        case 53:
        case 54:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Members are named only by their number, so the numbers are the meaning. The checks above use
    /// literals and do not refer to these members.
    /// </summary>
    public enum GameControlUsage : ushort
    {
      Pad1 = 1,
      Pad2 = 2,
      Pad3 = 3,
      Pad32 = 32, // 0x0020
      Pad33 = 33, // 0x0021
      Pad34 = 34, // 0x0022
      Pad35 = 35, // 0x0023
      Pad36 = 36, // 0x0024
      Pad37 = 37, // 0x0025
      Pad38 = 38, // 0x0026
      Pad39 = 39, // 0x0027
      Pad40 = 40, // 0x0028
      Pad41 = 41, // 0x0029
      Pad42 = 42, // 0x002A
      Pad43 = 43, // 0x002B
      Pad44 = 44, // 0x002C
      Pad45 = 45, // 0x002D
      Pad46 = 46, // 0x002E
      Pad47 = 47, // 0x002F
      Pad48 = 48, // 0x0030
      Pad49 = 49, // 0x0031
      Pad50 = 50, // 0x0032
      Pad51 = 51, // 0x0033
      Pad52 = 52, // 0x0034
      Pad53 = 53, // 0x0035
      Pad54 = 54, // 0x0036
      Pad55 = 55, // 0x0037
      Pad57 = 57, // 0x0039
      Pad65535 = 65535, // 0xFFFF
    }
  }
}
