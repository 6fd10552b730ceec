/*
 * Tracks HID game controllers for the OSX input source through a HidDeviceMonitor and turns their
 * raw element values into per-frame axis and button data for the input system. Element-change
 * callbacks are queued under a lock and drained each Update into nested Joystick objects. Each
 * Joystick maps its raw stick, hat and button samples through a hardware map into axis and button
 * values, which UpdateControllerData copies out by input manager id. Attach and detach callbacks
 * only flag a refresh. The next Update compares the detected devices with the current list and, if
 * they differ, rebuilds it. The rebuild carries ids and held state over from previous joysticks or
 * from JoystickRegistry records, then raises disconnect and connect events.
 */
using System;
using System.Collections.Generic;
using Rewired;
using Rewired.Interfaces;
using Rewired.Data;
using Rewired.OSX;

/// <summary>
/// Acts as its own primary input manager and supplies no unified mouse or keyboard source; the
/// generic input source is null while the source type reports OSX.
/// </summary>
internal class JoystickInputManager : PlatformInputManager
{
    #region Constants

    public const bool UseLegacyLookup = false;

    public const bool AllowDuplicateIds = true;

    private const InputSource NativeInputSource = InputSource.OSX;

    #endregion

    #region Private Variables

    /// <summary>
    /// Read once, in Initialize, to decide whether the device monitor uses enhanced device support.
    /// </summary>
    private ConfigVars configVars;

    private HidDeviceMonitor hidApi;
    /// <summary>
    /// Set to the detected device count on each rebuild, which is also the number of entries added
    /// to joysticks, so loops bound by it stay inside the list.
    /// </summary>
    private int joystickCount;
    private List<Joystick> joysticks;

    /// <summary>
    /// Outlives every rebuild, so ids stored for a controller that was unplugged can be handed back
    /// when a matching controller returns.
    /// </summary>
    private JoystickRegistry registry;
    /// <summary>
    /// Set by the attach and detach paths and cleared by RefreshJoysticks at the start of the next
    /// Update.
    /// </summary>
    private bool needsDeviceRefresh;

    private Action<int, ControllerDataUpdater> _UpdateControllerInfo;
    /// <summary>
    /// Holds element changes between the monitor callback and ProcessQueuedInput. Every access goes
    /// through eventCacheLockObject, so enqueuing and draining cannot interleave.
    /// </summary>
    private Queue<QueuedInput> taskQueue;

    /// <summary>
    /// False from a device attach or detach until the next refresh finishes; OnElementValueChanged
    /// drops input while it is false, so values are not queued against a device list that is about
    /// to change.
    /// </summary>
    private bool devicesReady;

    private PlatformInputManager pim;

    private SystemSleepHelper sleepHelper;

    private readonly object eventCacheLockObject = new object();

    /// <summary>
    /// Given a joystick's hardware info, returns the map that decides how raw elements become axes
    /// and buttons; every new Joystick calls it once from its constructor.
    /// </summary>
    private Func<BridgedControllerHWInfo, HardwareJoystickMap_InputManager> getHardwareJoystickMap_InputManager;
    /// <summary>
    /// Called once for each joystick that gets no id from a previous joystick or from a registry
    /// record.
    /// </summary>
    private Func<int> getNewJoystickId;

    #endregion

    #region Constructors

    /// <summary>
    /// Registry, queue and device monitor are created in Initialize, not here, so Initialize has to
    /// run before Update or UpdateControllerData is used.
    /// </summary>
    public JoystickInputManager (
        ConfigVars configVars,
        Func<BridgedControllerHWInfo, HardwareJoystickMap_InputManager> getHardwareJoystickMap_InputManager,
        Func<int> getNewJoystickId
    )
    {
        this.configVars = configVars;
        this.getHardwareJoystickMap_InputManager = getHardwareJoystickMap_InputManager;
        this.getNewJoystickId = getNewJoystickId;

        pim = this;
        // The delegate is built once so GetInputDataUpdateDelegate hands out the same instance on
        // every call.
        _UpdateControllerInfo = new Action<int, ControllerDataUpdater>(UpdateControllerData);

        joysticks = new List<Joystick>();
        sleepHelper = new SystemSleepHelper();
    }

    #endregion

    #region Public Properties

    [CustomObfuscation(rename = false)]
    public override int deviceCount { get { return joystickCount; } }

    [CustomObfuscation(rename = false)]
    public override PlatformInputManager primaryInputManager {
        get { return pim; }
    }

    [CustomObfuscation(rename = false)]
    public override IInputSource inputSource { get { return null; } }

    [CustomObfuscation(rename = false)]
    public override InputSource inputSourceType { get { return NativeInputSource; } }

    #endregion

    #region Public Functions

    [CustomObfuscation(rename = false)]
    public override void Initialize () {
        registry = new JoystickRegistry();
        // The starting capacity matches the QueuedInput pool size of 24.
        taskQueue = new Queue<QueuedInput>(24);

        // The element callback feeds the input queue, and the attach and detach callbacks clear
        // that queue and flag a device refresh.
        hidApi = new HidDeviceMonitor(
            true,
            configVars.GetPlatformVar_useEnhancedDeviceSupport(),
            new ElementValueChangedHandler(OnElementValueChanged),
            new AttachedCallback(OnDeviceAdded),
            new DetachedCallback(OnDeviceRemoved)
        );

        // Removed again in OnDestroy; the handler drops queued input when focus is lost and
        // background input is not allowed.
        ReInput.ApplicationFocusChangedEvent += OnApplicationFocusChanged;
    }

    [CustomObfuscation(rename = false)]
    public override void Update (UpdateLoopType currentUpdateLoop) {

        // The refresh runs before polling, so a list rebuilt after an attach or detach is the one
        // that receives this frame's input.
        if (needsDeviceRefresh) RefreshJoysticks();

        hidApi.PollDevices();

        // The update loop is set on every button before queued values are applied, so button
        // samples land in the loop set for the current update loop.
        for (int i = 0; i < joystickCount; i++) {
            var joy = joysticks[i];
            if (joy == null) continue;
            joy.SetUpdateLoop(currentUpdateLoop);
        }

        // Queued stick, hat and button values are applied first, then each joystick reads its
        // driver state and recomputes mapped axes and buttons from those samples.
        ProcessQueuedInput();
        UpdateJoysticks();

        // Runs after all values for this frame are read, ending the frame on each device and
        // clearing its per-frame button flags.
        for (int i = 0; i < joystickCount; i++) {
            var joy = joysticks[i];
            if (joy == null) continue;
            joy.ClearTrueThisFrame();
        }

        sleepHelper.Update();
    }

    [CustomObfuscation(rename = false)]
    public override void OnDestroy() {
        // The null checks let OnDestroy run more than once without disposing the monitor or the
        // sleep helper twice.
        if (hidApi != null) {
            hidApi.Dispose();
            hidApi = null;
        }

        if (sleepHelper != null) {
            sleepHelper.Dispose();
            sleepHelper = null;
        }

        ReInput.ApplicationFocusChangedEvent -= OnApplicationFocusChanged;
    }

    [CustomObfuscation(rename = false)]
    public override Action<int, ControllerDataUpdater> GetInputDataUpdateDelegate () {
        return this._UpdateControllerInfo;
    }

    [CustomObfuscation(rename = false)]
    public override void UpdateControllerData(int inputManagerId, ControllerDataUpdater data) {
        for (int i = 0; i < joystickCount; i++) {
            if (joysticks[i].inputManagerId != inputManagerId) continue;
            joysticks[i].FillData(data);
            return;
        }

        Logger.LogError("Invalid joystick Id " + inputManagerId + "!");
    }

    [CustomObfuscation(rename = false)]
    public override void SystemDeviceConnected () {
        // Only flags the work; the device list is rebuilt on the next Update, and input is ignored
        // until then.
        needsDeviceRefresh = true;
        devicesReady = false;
        if (_SystemDeviceConnectedEvent != null) _SystemDeviceConnectedEvent();
    }

    [CustomObfuscation(rename = false)]
    public override void SystemDeviceDisconnected () {
        // Handled the same way as a connection: the rebuild on the next Update finds which
        // joysticks went away.
        needsDeviceRefresh = true;
        devicesReady = false;
        if (_SystemDeviceDisconnectedEvent != null) _SystemDeviceDisconnectedEvent();
    }

    [CustomObfuscation(rename = false)]
    public override void SetUnityJoystickId (int joystickId, int unityJoystickId) {
    }

    [CustomObfuscation(rename = false)]
    public override IUnifiedMouseSource GetUnifiedMouseSource() { return null; }

    [CustomObfuscation(rename = false)]
    public override IUnifiedKeyboardSource GetUnifiedKeyboardSource() { return null; }

    #endregion

    #region Private Functions

    /// <summary>
    /// Queries the monitor for the current devices and rebuilds from that list without first
    /// checking whether anything changed.
    /// </summary>
    private void RebuildJoysticks() {
        RebuildJoysticks(GetDetectedDevices());
    }

    /// <summary>
    /// Replaces the joystick list with one new Joystick per detected device, then assigns ids and
    /// compares old and new lists to decide which connect and disconnect events to raise. The
    /// previous list is edited in place and is not used again after this call.
    /// </summary>
    private void RebuildJoysticks(List<HidDevice> devices) {

        List<Joystick> previousJoysticks = joysticks;
        int previousCount = joystickCount;

        joysticks = new List<Joystick>();
        joystickCount = devices.Count;

        // Joysticks that are no longer available are dropped from the previous list
        List<Joystick> removedJoysticks = new List<Joystick>();
        // Walking backward keeps the remaining indexes valid as entries are removed; null entries
        // are left in place and skipped.
        for (int i = previousCount - 1; i >= 0; i--) {
            if (previousJoysticks[i] == null || previousJoysticks[i].IsAvailable) continue;
            removedJoysticks.Add(previousJoysticks[i]);
            previousJoysticks.RemoveAt(i);
        }
        // The count is taken again because removals shrank the previous list; the later loops
        // index it by this count.
        previousCount = previousJoysticks != null ? previousJoysticks.Count : 0;

        for (int i = 0; i < joystickCount; i++) {
            // The hardware index is the device's position in the detected list. The wake delegate
            // lets a joystick report input to the sleep helper.
            joysticks.Add(new Joystick(devices[i], i, getHardwareJoystickMap_InputManager, sleepHelper.HadInput));
        }

        // Runs before any event is raised, so listeners see joysticks that already carry their
        // final ids and the list is already sorted by input manager id.
        AssignJoystickIds(previousCount, joystickCount, previousJoysticks, joysticks);

        for (int i = 0; i < joystickCount; i++) {
            if (_UpdateControllerInfoEvent != null)
                _UpdateControllerInfoEvent(new UpdateControllerInfoEventArgs(joysticks[i]));
        }

        List<Joystick> connectedJoysticks = new List<Joystick>();
        List<Joystick> disconnectedJoysticks = new List<Joystick>();
        disconnectedJoysticks.AddRange(removedJoysticks);

        // A new joystick counts as connected when none of the surviving previous joysticks matches
        // its device in strict mode. For example, with previous [A, B] and new [A, C], only C is
        // reported as connected.
        for (int i = 0; i < joystickCount; i++) {
            bool found = false;
            for (int j = 0; j < previousCount; j++) {
                if (!joysticks[i].platformJoystick.Matches(previousJoysticks[j].platformJoystick, true)) continue;
                found = true;
                break;
            }
            if (!found) connectedJoysticks.Add(joysticks[i]);
        }

        // A surviving previous joystick counts as disconnected when no new joystick matches it; in
        // the example above, B joins any unavailable joysticks already gathered.
        for (int i = 0; i < previousCount; i++) {
            bool found = false;
            for (int j = 0; j < joystickCount; j++) {
                if (!previousJoysticks[i].platformJoystick.Matches(joysticks[j].platformJoystick, true)) continue;
                found = true;
                break;
            }
            if (!found) disconnectedJoysticks.Add(previousJoysticks[i]);
        }

        // All disconnections are reported before any connections.
        for (int i = 0; i < disconnectedJoysticks.Count; i++) {
            NotifyConnectionChanged(disconnectedJoysticks[i], false);
        }

        for (int i = 0; i < connectedJoysticks.Count; i++) {
            NotifyConnectionChanged(connectedJoysticks[i], true);
        }

        // Marks the list ready so element callbacks are queued again.
        devicesReady = true;
    }

    /// <summary>
    /// Drains the whole queue while holding the lock. Each entry goes to the joystick whose device
    /// is the same object as the queued controller.
    /// </summary>
    private void ProcessQueuedInput() {
        lock (eventCacheLockObject) {
            while (taskQueue.Count > 0) {
                var input = taskQueue.Dequeue();
                for (int i = 0; i < joystickCount; i++) {
                    // Entries whose controller is no longer in the list find no match and are
                    // dropped, but are still returned to the pool below.
                    if (joysticks[i].platformJoystick == input.platformController) {
                        // The element type arrives as an int from the monitor callback and is read
                        // here as a StickElement value.
                        joysticks[i].SetStickAxis((StickElement)input.ElementType, input.StickIndex, input.ElementIndex, input.Value, input.Timestamp);
                        break;
                    }
                }
                // Every dequeued entry is returned to the pool whether or not a joystick took it.
                QueuedInput.Release(input);
            }
        }
    }

    private void UpdateJoysticks() {
        for (int i = 0; i < joystickCount; i++) {
            if (joysticks[i] == null) continue;
            joysticks[i].Update();
        }
    }

    /// <summary>
    /// Updates the monitor's device count first, then copies the devices into a new list owned by
    /// the caller.
    /// </summary>
    private List<HidDevice> GetDetectedDevices () {
        hidApi.RefreshDeviceCount();

        return new List<HidDevice>(hidApi.GetDevices());
    }

    /// <summary>
    /// Gives each current joystick an input manager id and a rewired id, trying sources in this
    /// order: previous joysticks in exact then loose mode, registry records in exact then loose
    /// mode, then fresh ids. Each step only touches joysticks whose input manager id is still
    /// negative.
    /// </summary>
    private void AssignJoystickIds(int previousCount, int currentCount, List<Joystick> previousJoysticks, List<Joystick> currentJoysticks) {
        if (currentCount > 0) {
            // Sorting by hardware index first means that when several joysticks could take the
            // same old ids, the one earlier in device order gets them.
            currentJoysticks.Sort(Joystick.CompareByHardwareIndex);
        }

        // Carrying state over from the previous list only makes sense when both lists have
        // entries.
        if (previousCount > 0 && currentCount > 0) {
            CopyMatchingJoystickState(currentCount, currentJoysticks, previousCount, previousJoysticks, JoystickRegistry.MatchMode.Exact);
            CopyMatchingJoystickState(currentCount, currentJoysticks, previousCount, previousJoysticks, JoystickRegistry.MatchMode.Loose);
        }

        ApplyRegistryRecords(currentCount, currentJoysticks, JoystickRegistry.MatchMode.Exact);
        ApplyRegistryRecords(currentCount, currentJoysticks, JoystickRegistry.MatchMode.Loose);

        // Whatever is still unassigned gets a new id
        for (int i = 0; i < currentCount; i++) {
            Joystick joystick = currentJoysticks[i];
            if (joystick == null || joystick.inputManagerId >= 0) continue;
            // The new input manager id is the lowest one unused in the current list; the rewired
            // id comes from the delegate, and a registry record is created so the ids can come
            // back after a reconnect.
            joystick.inputManagerId = GetNextFreeInputManagerId(currentJoysticks);
            joystick.rewiredId = getNewJoystickId();
            registry.AddRecord(joystick);
        }

        // The list leaves this method ordered by input manager id, which is the order
        // UpdateControllerData searches and the rebuild's events follow.
        currentJoysticks.Sort(Joystick.CompareByInputManagerId);
    }

    /// <summary>
    /// Resets to -1 every non-null entry that holds the given input manager id, except the entry at
    /// skipIndex.
    /// </summary>
    private void ClearInputManagerId(List<Joystick> list, int skipIndex, int inputManagerId) {
        int count = list.Count;

        for (int i = 0; i < count; ++i) {
            if (i == skipIndex) continue;
            if (list[i] == null) continue;
            if (list[i].inputManagerId != inputManagerId) continue;
            list[i].inputManagerId = -1;
        }
    }

    /// <summary>
    /// True when no non-null entry in the list holds the id; entries with -1 never collide with a
    /// valid id.
    /// </summary>
    private bool IsInputManagerIdFree(List<Joystick> list, int inputManagerId) {
        int count = list.Count;

        for (int i = 0; i < count; ++i) {
            if (list[i] == null) continue;
            if (list[i].inputManagerId != inputManagerId) continue;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the smallest id from 0 upward that no non-null entry holds. For example, with ids
    /// {0, 1, 3, -1} the scan rejects 0 and 1 and returns 2. Each candidate rescans the whole list.
    /// </summary>
    private int GetNextFreeInputManagerId(List<Joystick> list) {
        int availableId = 0;

        bool isOccupied = true;
        int count = list.Count;

        while (isOccupied) {

            isOccupied = false;

            for (int i = 0; i < count; ++i) {
                if ((list[i] == null) || (list[i].inputManagerId != availableId)) continue;
                isOccupied = true;
                break;
            }

            if (isOccupied) {
                availableId++;
            }
        }
        return availableId;
    }

    /// <summary>
    /// Compares rewired ids across the list; a null list counts as containing nothing.
    /// </summary>
    private bool ContainsRewiredId(List<Joystick> list, int rewiredId) {
        if (list == null) return false;
        for (int i = 0; i < list.Count; ++i) {
            if (list[i].rewiredId == rewiredId) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// For each target that has no id yet, takes the ids and held state of the first source whose
    /// match score is high enough and whose rewired id is not already used by a target.
    /// </summary>
    private void CopyMatchingJoystickState(int targetCount, List<Joystick> targets, int sourceCount, List<Joystick> sources, JoystickRegistry.MatchMode matchMode) {

        // ComputeMatchScore returns only 0 or 2, so both thresholds pass on a score of 2. The real
        // difference between the passes is the strict flag handed to the device match.
        int requiredScore = (matchMode == JoystickRegistry.MatchMode.Exact) ? 2 : 1;
        bool strict = matchMode == JoystickRegistry.MatchMode.Exact;

        for (int i = 0; i < targetCount; ++i) {
            var target = targets[i];
            if (target == null || target.inputManagerId >= 0) continue;

            for (int j = 0; j < sourceCount; ++j) {
                var source = sources[j];
                if (source == null) continue;
                // Skipping sources whose rewired id is already in the target list stops two
                // current joysticks from taking the same old ids.
                if (ContainsRewiredId(targets, source.rewiredId)) continue;
                if (target.ComputeMatchScore(source, strict) < requiredScore) continue;

                // This copies the ids along with the button, stick, axis and pressure state, so a
                // matched controller keeps its held inputs across the rebuild. The first matching
                // source wins.
                target.CopyStateFrom(source);
                // Register finds the record by rewired id and refreshes it with the target's ids
                // and device details, or adds one if none exists.
                registry.Register(target);
                break;
            }
        }
    }

    /// <summary>
    /// Gives unassigned joysticks the ids stored for a matching registry record. A joystick with no
    /// available record is passed over, so a new device does not keep a returning one from its ids.
    /// </summary>
    private void ApplyRegistryRecords(int count, List<Joystick> list, JoystickRegistry.MatchMode matchMode) {
        for (int i = 0; i < count; ++i) {
            var joystick = list[i];
            if (joystick == null || joystick.inputManagerId >= 0) {
                continue;
            }

            var record = FindAvailableRecord(joystick, list, matchMode);
            if (record == null) continue;

            int id = record.inputManagerId;
            // Records with a negative input manager id are passed over here, although
            // FindAvailableRecord already rejects them.
            if (id < 0) continue;

            // If another current joystick already holds the stored id, the joystick gets the
            // lowest free id instead, and the record is updated to that id. For example, a record
            // stored with id 0 while id 0 is taken by a joystick carried over from the previous
            // list ends up with id 1 if 1 is free.
            if (!IsInputManagerIdFree(list, id)) {
                id = GetNextFreeInputManagerId(list);
                record.inputManagerId = id;
            }

            joystick.inputManagerId = id;
            joystick.rewiredId = record.rewiredId;
            registry.Register(joystick);
        }
    }

    /// <summary>
    /// Returns the first record that has a valid input manager id, matches the joystick in the
    /// given mode, and whose rewired id no joystick in the list holds yet; returns null if there is
    /// none.
    /// </summary>
    private JoystickRegistry.JoystickRecord FindAvailableRecord(Joystick joystick, List<Joystick> list, JoystickRegistry.MatchMode matchMode) {
        var records = registry.records;
        for (int i = 0; i < records.Count; ++i) {
            if (records[i].inputManagerId >= 0
                && records[i].MatchesJoystick(joystick, matchMode, false)
                && !ContainsRewiredId(list, records[i].rewiredId))
            {
                return records[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Rebuilds only when the device set differs from the joystick list, but always clears the
    /// refresh flag and marks devices ready, so input resumes even when nothing changed.
    /// </summary>
    private void RefreshJoysticks() {
        List<HidDevice> devices = GetDetectedDevices();
        if (HasDeviceListChanged(devices)) {
            RebuildJoysticks(devices);
        }
        needsDeviceRefresh = false;
        devicesReady = true;
    }

    /// <summary>
    /// Reports a change when any current joystick is no longer available, when a detected device
    /// matches no joystick, or when a joystick matches no detected device; all matching is strict.
    /// </summary>
    private bool HasDeviceListChanged(List<HidDevice> devices) {
        for (int i = 0; i < joystickCount; i++) {
            if (joysticks[i] == null) continue;
            if (!joysticks[i].IsAvailable) return true;
        }

        int deviceTotal = devices.Count;

        for (int i = 0; i < deviceTotal; i++) {
            bool found = false;
            for (int j = 0; j < joystickCount; j++) {
                if (!devices[i].Matches(joysticks[j].platformJoystick, true)) continue;
                found = true;
                break;
            }
            if (!found) return true;
        }

        for (int i = 0; i < joystickCount; i++) {
            if (joysticks[i] == null) continue;
            bool found = false;
            for (int j = 0; j < deviceTotal; j++) {
                if (!joysticks[i].platformJoystick.Matches(devices[j], true)) continue;
                found = true;
                break;
            }
            if (!found) return true;
        }

        return false;
    }

    /// <summary>
    /// Connections are reported with a full bridged controller, disconnections only with the
    /// rewired id. Either event is skipped when no handler is attached.
    /// </summary>
    private void NotifyConnectionChanged(Joystick joystick, bool connected) {
        if (connected) {
            if (_DeviceConnectedEvent != null) _DeviceConnectedEvent(joystick.ToBridgedController());
            return;
        }
        if (_DeviceDisconnectedEvent != null) _DeviceDisconnectedEvent(joystick.ToControllerDisconnectedEventArgs());
    }

    #endregion

    #region Events

    /// <summary>
    /// Queues one element change with the current real time as its timestamp. Changes are dropped
    /// while devices are not ready, for a null device, or when the application may not receive
    /// joystick input.
    /// </summary>
    private void OnElementValueChanged (IJoystick device, int elementType, int stickIndex, int elementIndex, int value) {
        if (!devicesReady) return;
        if (device == null) return;
        // Input is kept whenever running in the background is allowed; otherwise it must pass the
        // joystick input check.
        if (!ReInput.applicationRunInBackground && !ReInput.IsInputAllowed(ControllerType.Joystick)) return;

        lock (eventCacheLockObject) {
            taskQueue.Enqueue(QueuedInput.Create(device, elementType, stickIndex, elementIndex, value, ReInput.realTime));
        }
    }

    /// <summary>
    /// Clearing first discards values queued for the old device layout before the refresh is
    /// flagged.
    /// </summary>
    private void OnDeviceAdded () {
        ClearQueuedInput();
        SystemDeviceConnected();
    }

    private void OnDeviceRemoved () {
        ClearQueuedInput();
        SystemDeviceDisconnected();
    }

    /// <summary>
    /// Returns each queued entry to the pool instead of just clearing the queue, so pooled objects
    /// are reused.
    /// </summary>
    private void ClearQueuedInput() {
        lock (eventCacheLockObject) {
            while (taskQueue.Count > 0) {
                QueuedInput.Release(taskQueue.Dequeue());
            }
        }
    }

    /// <summary>
    /// Gaining focus changes nothing. Losing focus discards pending input only when neither
    /// background running nor joystick input is allowed.
    /// </summary>
    private void OnApplicationFocusChanged(bool hasFocus) {
        if (hasFocus)
            return;
        if (ReInput.applicationRunInBackground || ReInput.IsInputAllowed(ControllerType.Joystick))
            return;

        lock (eventCacheLockObject) {
            ClearQueuedInput();
        }
    }

    #endregion

    #region Private Classes

    /// <summary>
    /// Wraps one HID device. It keeps raw samples per hardware element and mapped axis and button
    /// values per element of its hardware map, and most members return early once the device is no
    /// longer available.
    /// </summary>
    private class Joystick : IDisposable, IInputManagerJoystick, IInputManagerJoystickPublic
    {
        #region Constants

        /// <summary>
        /// Minimum change in a mapped axis value, 0.01, that counts as new activity for the wake
        /// delegate.
        /// </summary>
        private const float ValueChangeThreshold = 0.01f;

        private const Rewired.InputPlatform OsxPlatform = Rewired.InputPlatform.OSX;
        private const Rewired.InputPlatform InternalDriverPlatform = (Rewired.InputPlatform)34;

        private const ControlDeviceType JoystickDeviceType = (ControlDeviceType)2;

        private const Rewired.Platforms.OSXAxis OsxAxisNone = Rewired.Platforms.OSXAxis.None;
        private const Rewired.Platforms.OSXAxis OsxAxisX = Rewired.Platforms.OSXAxis.X;
        private const Rewired.Platforms.OSXAxis OsxAxisY = Rewired.Platforms.OSXAxis.Y;
        private const Rewired.Platforms.OSXAxis OsxAxisOther = Rewired.Platforms.OSXAxis.Other;

        private const Rewired.Data.Mapping.AxisDirection AxisDirectionVertical = Rewired.Data.Mapping.AxisDirection.Vertical;
        private const Rewired.Data.Mapping.AxisDirection AxisDirectionHorizontal = Rewired.Data.Mapping.AxisDirection.Horizontal;

        /// <summary>
        /// These three values are compared against the integer source type of driver-platform axis
        /// and button maps.
        /// </summary>
        private const int CustomSourceButton = 0;
        private const int CustomSourceAxis = 1;
        private const int CustomSourceHat = 2;

        #endregion

        #region Variables

        /// <summary>
        /// Both ids start at -1 and are set only by the id assignment in the manager or by
        /// CopyStateFrom.
        /// </summary>
        private int _rewiredId;
        private int _inputManagerId;
        private int _systemId;

        /// <summary>
        /// Position of the device in the detected list when this joystick was built; used only to
        /// order joysticks before ids are assigned.
        /// </summary>
        public readonly int hardwareIndex;

        public Guid hardwareGuid;
        public string controllerName;

        public readonly HidDevice platformJoystick;

        public readonly int stickCount;

        /// <summary>
        /// Start as the device's own counts and are replaced by the hardware map's counts in
        /// LoadHardwareMap. The mapped axis and value arrays are sized from these.
        /// </summary>
        public int axisCount;
        public int buttonCount;

        /// <summary>
        /// The device's own element counts, kept apart from the mapped counts; raw button states
        /// and registry records use these.
        /// </summary>
        public readonly int hardwareAxisCount;
        public readonly int hardwareButtonCount;
        public readonly int hardwareHatCount;

        /// <summary>
        /// Raw per-element values filled from the driver each Update; both arrays are empty for
        /// native-group devices.
        /// </summary>
        public readonly float[] hardwareAxisValues;
        public readonly int[] hatValues;

        /// <summary>
        /// Raw states are indexed by hardware button, while pressure states are indexed by mapped
        /// button.
        /// </summary>
        public readonly ButtonState[] buttons;
        public readonly StickState[] sticks;
        public readonly PressureButtonState[] pressureButtons;

        /// <summary>
        /// Mapped axis values in the map's order, copied out by FillData.
        /// </summary>
        public readonly float[] axisValues;
        /// <summary>
        /// Latches to true the first time a mapped axis reads non-zero and is never reset here.
        /// </summary>
        private readonly bool[] axisActivated;

        private HardwareJoystickMap_InputManager hardwareMap;

        private Func<BridgedControllerHWInfo, HardwareJoystickMap_InputManager> getHardwareJoystickMap_InputManager;

        /// <summary>
        /// Called at most once per frame when an axis or button changes noticeably; may be null.
        /// </summary>
        private readonly Action wakeSystemDelegate;

        /// <summary>
        /// Set when the hardware map has an empty GUID; it also enables the synthetic hat layout in
        /// bridged controllers.
        /// </summary>
        private bool isUnknownController;
        /// <summary>
        /// Latches true on the first non-zero mapped axis or pressed mapped button, and FillData
        /// passes it on.
        /// </summary>
        private bool hasInput;
        /// <summary>
        /// The input frame in which the wake delegate last ran, shared by axes and buttons, which
        /// limits it to one call per frame.
        /// </summary>
        private uint lastFrame;
        private bool disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// The order matters: element counts are read before LoadHardwareMap builds the hardware
        /// info from them, and the map's counts must be in place before the mapped arrays and
        /// pressure buttons are sized.
        /// </summary>
        public Joystick(
            HidDevice joystick,
            int hardwareIndex,
            Func<BridgedControllerHWInfo, HardwareJoystickMap_InputManager> getHardwareJoystickMap_InputManager,
            Action wakeSystemDelegate)
        {
            platformJoystick = joystick;
            this.getHardwareJoystickMap_InputManager = getHardwareJoystickMap_InputManager;
            this.wakeSystemDelegate = wakeSystemDelegate;

            // Only native-group devices expose sticks; driver-group devices get none and are read
            // through the driver instead.
            stickCount = (joystick.Group == ElementGroup.Native) ? (joystick as JoystickFactory).StickCount : 0;

            axisCount = joystick.AxisCount;
            buttonCount = joystick.ButtonCount;
            hardwareAxisCount = axisCount;
            hardwareButtonCount = buttonCount;
            hardwareHatCount = joystick.PovCount;

            // -1 marks a joystick without ids, which is what the id assignment steps look for.
            _inputManagerId = -1;
            _rewiredId = -1;
            _systemId = joystick.Index;

            this.hardwareIndex = hardwareIndex;

            LoadHardwareMap();

            hardwareGuid = hardwareMap.hardwareMapIdentifier.guid;
            controllerName = hardwareMap.controllerName;

            // An empty GUID marks a controller without a known map.
            isUnknownController = hardwareGuid == Guid.Empty;

            sticks = new StickState[stickCount];

            // Native devices receive values per stick through queued element callbacks, while
            // driver devices are read in bulk by ReadDriverState; any other group throws.
            switch (joystick.Group) {
                case ElementGroup.Native:
                    for (int i = 0; i < stickCount; i++)
                        sticks[i] = new StickState((joystick as JoystickFactory).GetStick(i));

                    // Native devices get zero-length raw arrays, so CopyStateFrom and the driver
                    // lookups copy or read nothing for them.
                    hardwareAxisValues = new float[0];
                    hatValues = new int[0];

                    Rewired.Utils.ArrayTools.Fill(hardwareAxisValues, -1f);
                    break;

                case ElementGroup.Driver:
                    hardwareAxisValues = new float[hardwareAxisCount];
                    hatValues = new int[hardwareHatCount];
                    break;

                default:
                    throw new NotImplementedException();
            }

            // Raw buttons are sized by the hardware button count and pressure buttons by the
            // mapped count.
            buttons = CreateButtons(hardwareButtonCount);
            pressureButtons = CreatePressureButtons(buttonCount);

            axisValues = new float[axisCount];
            axisActivated = new bool[axisCount];

            // Runs last because it writes initial samples into the sticks created above.
            CalibrateAxes();
        }

        #endregion

        #region Public Properties

        [CustomObfuscation(rename = false)]
        public int rewiredId {
            get { return _rewiredId; }
            set { _rewiredId = value; }
        }

        [CustomObfuscation(rename = false)]
        public int inputManagerId {
            get { return _inputManagerId; }
            set { _inputManagerId = value; }
        }

        /// <summary>
        /// Falls back to the device's product name when the map's name is the literal "Unknown
        /// Controller".
        /// </summary>
        [CustomObfuscation(rename = false)]
        public string name {
            get {
                return controllerName != "Unknown Controller" ? controllerName : platformJoystick.ProductName;
            }
        }

        /// <summary>
        /// The device index captured at construction.
        /// </summary>
        [CustomObfuscation(rename = false)]
        public long? systemId {
            get { return _systemId; }
        }

        [CustomObfuscation(rename = false)]
        public int unityId { get { return 0; } }

        /// <summary>
        /// Empty once the device is unavailable; the persistent GUID below returns the same value.
        /// </summary>
        [CustomObfuscation(rename = false)]
        public Guid instanceGuid {
            get {
                return IsAvailable ? platformJoystick.InstanceGuid : Guid.Empty;
            }
        }

        [CustomObfuscation(rename = false)]
        public Guid persistentGuid {
            get {
                return instanceGuid;
            }
        }

        [CustomObfuscation(rename = false)]
        public Rewired.Controller.Extension extension {
            get { return IsAvailable ? platformJoystick.Extension : null; }
        }

        /// <summary>
        /// False after Dispose, without a device, or once the device itself reports it is gone;
        /// most members return early when it is false.
        /// </summary>
        public bool IsAvailable {
            get {
                return !disposed && platformJoystick != null && platformJoystick.IsAvailable;
            }
        }

        #endregion

        #region Public Functions

        [CustomObfuscation(rename = false)]
        public void SetVibration(float amount, int motorIndex) {
            if (!IsAvailable)
                return;
            if (platformJoystick == null || !platformJoystick.SupportsVibration)
                return;
            platformJoystick.SetVibration(motorIndex, amount, false);
        }

        [CustomObfuscation(rename = false)]
        public void StopVibration() {
            if (!IsAvailable)
                return;
            if (platformJoystick == null || !platformJoystick.SupportsVibration)
                return;
            platformJoystick.StopVibration();
        }

        /// <summary>
        /// Returns 2 when the other joystick has the same rewired id or its device matches this one
        /// with the given strictness, else 0; an unavailable joystick scores 0.
        /// </summary>
        public int ComputeMatchScore(Joystick other, bool strict) {
            if (!IsAvailable)
                return 0;
            if (other._rewiredId == _rewiredId || other.platformJoystick.Matches(platformJoystick, strict))
                return 2;
            return 0;
        }

        /// <summary>
        /// Stores one queued value with its timestamp on the addressed stick element, or on a raw
        /// button for Button. A stick index outside the stick count throws, as does an X or Y value
        /// for a stick without that axis.
        /// </summary>
        public void SetStickAxis(StickElement element, int stickIndex, int elementIndex, int value, double timestamp) {
            if (!IsAvailable)
                return;
            if (stickIndex < 0 || stickIndex >= stickCount)
                throw new ArgumentOutOfRangeException("stickIndex");

            StickState stick = sticks[stickIndex];

            switch (element) {
                case StickElement.XAxis:
                    if (!stick.HasXAxis)
                        throw new Exception("Stick " + stickIndex + " has no X-Axis but a value was assigned to it!");
                    stick.XAxisSample = new TimedValue(value, timestamp);
                    return;
                case StickElement.YAxis:
                    if (!stick.HasYAxis)
                        throw new Exception("Stick " + stickIndex + " has no Y-Axis but a value was assigned to it!");
                    stick.YAxisSample = new TimedValue(value, timestamp);
                    return;
                case StickElement.OtherAxis:
                    stick.SetAxis(elementIndex, value, timestamp);
                    return;
                case StickElement.Hat:
                    stick.SetHat(elementIndex, value, timestamp);
                    return;
                case StickElement.Button:
                    SetButton(elementIndex, value, timestamp);
                    return;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Takes over both ids and all held state from another joystick. Each array is copied only
        /// up to the shorter of the two lengths, so joysticks with different element counts copy
        /// partially without going out of bounds.
        /// </summary>
        public void CopyStateFrom(Joystick other) {
            if (!IsAvailable)
                return;
            if (other == null)
                return;
            _inputManagerId = other._inputManagerId;
            _rewiredId = other._rewiredId;
            for (int i = 0; i < Rewired.Utils.MathTools.Min(buttons.Length, other.buttons.Length); ++i)
                buttons[i].CopyFrom(other.buttons[i]);
            for (int i = 0; i < Rewired.Utils.MathTools.Min(sticks.Length, other.sticks.Length); ++i)
                sticks[i].CopyFrom(other.sticks[i]);
            for (int i = 0; i < Rewired.Utils.MathTools.Min(hardwareAxisValues.Length, other.hardwareAxisValues.Length); ++i)
                hardwareAxisValues[i] = other.hardwareAxisValues[i];
            for (int i = 0; i < Rewired.Utils.MathTools.Min(hatValues.Length, other.hatValues.Length); ++i)
                hatValues[i] = other.hatValues[i];
            for (int i = 0; i < Rewired.Utils.MathTools.Min(pressureButtons.Length, other.pressureButtons.Length); ++i)
                pressureButtons[i].CopyFrom(other.pressureButtons[i]);
            for (int i = 0; i < Rewired.Utils.MathTools.Min(axisValues.Length, other.axisValues.Length); ++i)
                axisValues[i] = other.axisValues[i];
            for (int i = 0; i < Rewired.Utils.MathTools.Min(axisActivated.Length, other.axisActivated.Length); ++i)
                axisActivated[i] = other.axisActivated[i];
            hasInput = other.hasInput;
        }

        /// <summary>
        /// Raw buttons follow the update loop chosen by the manager each frame.
        /// </summary>
        public void SetUpdateLoop(UpdateLoopType updateLoop) {
            if (!IsAvailable)
                return;
            for (int i = 0; i < hardwareButtonCount; i++) {
                if (buttons[i] == null)
                    continue;
                buttons[i].SetUpdateLoop(updateLoop);
            }
        }

        [CustomObfuscation(rename = false)]
        public void Update() {
            if (!IsAvailable)
                return;
            platformJoystick.Update();
            if (platformJoystick.Group == ElementGroup.Driver)
                ReadDriverState();
            UpdateAxes();
            UpdateButtons();
        }

        /// <summary>
        /// Tells the device this frame's update is finished, then clears the current loop's
        /// per-frame flag on each raw button.
        /// </summary>
        public void ClearTrueThisFrame() {
            if (!IsAvailable)
                return;
            platformJoystick.UpdateFinished();
            for (int i = 0; i < hardwareButtonCount; i++) {
                if (buttons[i] == null)
                    continue;
                buttons[i].ClearTrueThisFrame();
            }
        }

        /// <summary>
        /// Unlike ClearTrueThisFrame, it clears every loop's flag and does not check availability.
        /// </summary>
        public void ClearAllTrueThisFrame() {
            for (int i = 0; i < hardwareButtonCount; i++) {
                if (buttons[i] != null)
                    buttons[i].ClearAllTrueThisFrame();
            }
        }

        [CustomObfuscation(rename = false)]
        public void FillData (ControllerDataUpdater dataUpdater) {
            if (!IsAvailable)
                return;
            // The data object must have exactly the mapped axis and button counts, otherwise this
            // throws.
            if (axisCount != dataUpdater.axisCount || buttonCount != dataUpdater.buttonCount)
                throw new Exception("This controller signature does not match the data object!");
            for (int i = 0; i < axisCount; ++i) {
                dataUpdater.axisValues[i] = axisValues[i];
                dataUpdater.axisHasBeenPressedOSXLinux[i] = axisActivated[i];
            }
            for (int i = 0; i < buttonCount; ++i) {
                if (pressureButtons[i].IsPressureSensitive) {
                    dataUpdater.buttonPressureValues[i] = pressureButtons[i].Pressure;
                    continue;
                }
                dataUpdater.buttonValues[i] = pressureButtons[i].Pressure > 0f;
            }
            // Sets the received-input flag but never clears it.
            if (hasInput && !dataUpdater.hasReceivedInput)
                dataUpdater.hasReceivedInput = true;
        }

        /// <summary>
        /// Returns null when the device is unavailable; the constructor relies on this returning
        /// info because the device is set before the map is loaded.
        /// </summary>
        public BridgedControllerHWInfo CreateHardwareInfo () {
            if (!IsAvailable)
                return null;
            var info = new BridgedControllerHWInfo();
            FillHardwareInfo(info);
            return info;
        }

        [CustomObfuscation(rename = false)]
        public BridgedController ToBridgedController() {
            if (!IsAvailable)
                return null;
            var combo = new BridgedController();

            FillBridgedController(combo);

            return combo;
        }

        [CustomObfuscation(rename = false)]
        public ControllerDisconnectedEventArgs ToControllerDisconnectedEventArgs() {
            return new ControllerDisconnectedEventArgs(_rewiredId);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Timestamped writes go through the loop set, unlike driver reads, which write the current
        /// loop directly.
        /// </summary>
        private void SetButton(int hardwareButtonIndex, int value, double timestamp) {
            if (!IsAvailable)
                return;
            if (hardwareButtonIndex < 0 || hardwareButtonIndex >= hardwareButtonCount)
                throw new ArgumentOutOfRangeException("hardwareButtonIndex");
            buttons[hardwareButtonIndex].SetValue(value, timestamp, true);
        }

        /// <summary>
        /// Recomputes each mapped axis from its map entry. OSX maps read stick, button or hat
        /// samples, and driver maps read the raw driver arrays. A map with more entries than mapped
        /// axes throws, and any other platform throws as well.
        /// </summary>
        private void UpdateAxes() {
            if (axisCount <= 0)
                return;

            Rewired.InputPlatform platform = hardwareMap.map.platform;

            if (platform == OsxPlatform) {
                Rewired.Data.Mapping.HardwareJoystickMap.Platform_OSX_Base.Axis[] axisMaps = ((Rewired.Data.Mapping.HardwareJoystickMap.Platform_OSX_Base)hardwareMap.map).Axes_orig;
                if (axisMaps == null)
                    return;

                for (int i = 0; i < axisMaps.Length; i++) {
                    if (i >= axisCount)
                        throw new Exception("Number of axes in hardware map does not match number of axes found in controller!");

                    float value = GetAxisValue(axisMaps[i]);
                    // The wake delegate runs when the value moves by at least 0.01 and has not yet
                    // run this frame. For example, a move from 0.30 to 0.305 is ignored, while
                    // 0.30 to 0.32 triggers it.
                    if (lastFrame != Rewired.ReInput.absFrame && HasValueChanged(axisValues[i], value)) {
                        if (wakeSystemDelegate != null)
                            wakeSystemDelegate();
                        lastFrame = Rewired.ReInput.absFrame;
                    }

                    axisValues[i] = value;
                    if (!axisActivated[i] && value != 0f)
                        axisActivated[i] = true;
                    if (!hasInput && value != 0f)
                        hasInput = true;
                }
                return;
            }

            if (platform == InternalDriverPlatform) {
                Rewired.Data.Mapping.HardwareJoystickMap.Platform_InternalDriver_Base.Axis[] axisMaps = ((Rewired.Data.Mapping.HardwareJoystickMap.Platform_InternalDriver_Base)hardwareMap.map).Axes_orig;
                if (axisMaps == null)
                    return;

                for (int i = 0; i < axisMaps.Length; i++) {
                    if (i >= axisCount)
                        throw new Exception("Number of axes in hardware map does not match number of axes found in controller!");

                    float value = GetDriverAxisValue(axisMaps[i]);
                    if (lastFrame != Rewired.ReInput.absFrame && HasValueChanged(axisValues[i], value)) {
                        if (wakeSystemDelegate != null)
                            wakeSystemDelegate();
                        lastFrame = Rewired.ReInput.absFrame;
                    }

                    axisValues[i] = value;
                    if (!axisActivated[i] && value != 0f)
                        axisActivated[i] = true;
                    if (!hasInput && value != 0f)
                        hasInput = true;
                }
                return;
            }

            throw new ArgumentNullException();
        }

        /// <summary>
        /// Same pattern as UpdateAxes for mapped buttons, but activity is a change of pressed
        /// state: pressure crossing from 0 to above 0 or back.
        /// </summary>
        private void UpdateButtons() {
            if (buttonCount <= 0)
                return;

            Rewired.InputPlatform platform = hardwareMap.map.platform;

            if (platform == OsxPlatform) {
                Rewired.Data.Mapping.HardwareJoystickMap.Platform_OSX_Base.Button[] buttonMaps = ((Rewired.Data.Mapping.HardwareJoystickMap.Platform_OSX_Base)hardwareMap.map).Buttons_orig;
                if (buttonMaps == null)
                    return;

                for (int i = 0; i < buttonMaps.Length; i++) {
                    if (i >= buttonCount)
                        throw new Exception("Number of buttons in hardware map does not match number of buttons found in controller!");

                    float value = GetButtonValue(buttonMaps[i]);
                    if (lastFrame != Rewired.ReInput.absFrame && (pressureButtons[i].Pressure > 0f) != (value > 0f)) {
                        if (wakeSystemDelegate != null)
                            wakeSystemDelegate();
                        lastFrame = Rewired.ReInput.absFrame;
                    }

                    pressureButtons[i].Pressure = value;
                    if (!hasInput && pressureButtons[i].Pressure > 0f)
                        hasInput = true;
                }
                return;
            }

            if (platform == InternalDriverPlatform) {
                Rewired.Data.Mapping.HardwareJoystickMap.Platform_InternalDriver_Base.Button[] buttonMaps = ((Rewired.Data.Mapping.HardwareJoystickMap.Platform_InternalDriver_Base)hardwareMap.map).Buttons_orig;
                if (buttonMaps == null)
                    return;

                for (int i = 0; i < buttonMaps.Length; i++) {
                    if (i >= buttonCount)
                        throw new Exception("Number of buttons in hardware map does not match number of buttons found in controller!");

                    // Driver buttons are digital, so their mapped pressure is only 0 or 1.
                    float value = IsDriverButtonPressed(buttonMaps[i]) ? 1f : 0f;
                    if (lastFrame != Rewired.ReInput.absFrame && (pressureButtons[i].Pressure > 0f) != (value > 0f)) {
                        if (wakeSystemDelegate != null)
                            wakeSystemDelegate();
                        lastFrame = Rewired.ReInput.absFrame;
                    }

                    pressureButtons[i].Pressure = value;
                    if (!hasInput && pressureButtons[i].Pressure > 0f)
                        hasInput = true;
                }
                return;
            }

            throw new ArgumentNullException();
        }

        /// <summary>
        /// Resolves one OSX axis map entry from a stick axis, a raw button or a hat direction.
        /// Missing entries, out-of-range indexes and unknown source types read 0.
        /// </summary>
        private float GetAxisValue(Rewired.Data.Mapping.HardwareJoystickMap.Platform_OSX_Base.Axis a) {
            if (a == null)
                return 0f;

            if (a.sourceType == Rewired.Data.Mapping.HardwareElementSourceTypeWithHat.Axis) {
                if (a.sourceAxis == OsxAxisNone)
                    return 0f;
                StickState stick = GetStick(a.sourceStick);
                if (stick == null)
                    return 0f;
                return GetAxisValue(stick, a.sourceAxis, a.sourceOtherAxis);
            }

            if (a.sourceType == Rewired.Data.Mapping.HardwareElementSourceTypeWithHat.Button) {
                int sourceButton = a.sourceButton;
                if (sourceButton < 0 || sourceButton >= hardwareButtonCount)
                    return 0f;
                // Button indexes of 128 or more read 0 even when the hardware has that many
                // buttons.
                if (sourceButton >= 128)
                    return 0f;
                float value = buttons[sourceButton].Value;
                if (Rewired.Utils.MathTools.Approximately(value, 0f))
                    return 0f;
                // A button feeding the negative side gives a negative value, so a fully pressed
                // button reads -1.
                if (a.buttonAxisContribution == Rewired.Pole.Negative)
                    value *= -1f;
                return value;
            }

            if (a.sourceType == Rewired.Data.Mapping.HardwareElementSourceTypeWithHat.Hat) {
                StickState stick = GetStick(a.sourceStick);
                if (stick == null)
                    return 0f;
                int sourceHat = a.sourceHat;
                if (sourceHat < 0 || sourceHat >= stick.hatCount)
                    return 0f;
                if (sourceHat >= 4)
                    return 0f;
                int hatValue = stick.hatSamples[sourceHat].Value;
                if (hatValue < 0)
                    return 0f;

                // Any direction other than horizontal is treated as vertical.
                Rewired.Data.Mapping.AxisDirection direction = a.sourceHatDirection == AxisDirectionHorizontal ? AxisDirectionHorizontal : AxisDirectionVertical;
                float value = GetHatAxisValue(hatValue, direction);
                // The range keeps only one side of the hat axis. For example, with a positive
                // range, a hat pointing down gives -1 from GetHatAxisValue and is returned as 0.
                if (a.sourceHatRange == Rewired.AxisRange.Positive) {
                    if (value < 0f)
                        return 0f;
                } else if (a.sourceHatRange == Rewired.AxisRange.Negative) {
                    if (value > 0f)
                        return 0f;
                }
                if (a.invert)
                    value *= -1f;
                return value;
            }

            return 0f;
        }

        /// <summary>
        /// Reads the X, Y or numbered other axis of a stick and scales it to -1..1; other axes from
        /// index 14 up read 0.
        /// </summary>
        private float GetAxisValue(StickState stick, Rewired.Platforms.OSXAxis axis, int otherAxis) {
            if (stick == null)
                return 0f;
            switch (axis) {
                case OsxAxisX:
                    return ConvertAxisValue(stick.XAxisSample.Value);
                case OsxAxisY:
                    return ConvertAxisValue(stick.YAxisSample.Value);
                case OsxAxisOther:
                    if (otherAxis < 0 || otherAxis >= stick.otherAxisCount)
                        return 0f;
                    if (otherAxis >= 14)
                        return 0f;
                    return ConvertAxisValue(stick.axisSamples[otherAxis].Value);
                default:
                    return 0f;
            }
        }

        /// <summary>
        /// Resolves one OSX button map entry to a pressure value. For a button source, the ignore
        /// list and the combination rule are checked before the single source button is read.
        /// </summary>
        private float GetButtonValue(Rewired.Data.Mapping.HardwareJoystickMap.Platform_OSX_Base.Button a) {
            if (a == null)
                return 0f;

            if (a.sourceType == Rewired.Data.Mapping.HardwareElementSourceTypeWithHat.Button) {
                // Any pressed button on the ignore list forces this button to 0.
                if (a.ignoreIfButtonsActive) {
                    for (int i = 0; i < a.ignoreIfButtonsActiveButtons.Length; i++) {
                        if (buttons[a.ignoreIfButtonsActiveButtons[i]].IsPressed)
                            return 0f;
                    }
                }
                // Gives 1 only when every listed button is pressed; an empty list gives 0.
                if (a.requireMultipleButtons) {
                    bool result = false;
                    for (int i = 0; i < a.requiredButtons.Length; i++) {
                        if (!buttons[a.requiredButtons[i]].IsPressed)
                            return 0f;
                        result = true;
                    }
                    if (result)
                        return 1f;
                    return 0f;
                }
                int sourceButton = a.sourceButton;
                if (sourceButton < 0 || sourceButton >= hardwareButtonCount)
                    return 0f;
                if (sourceButton >= 128)
                    return 0f;
                return buttons[sourceButton].Value;
            }

            if (a.sourceType == Rewired.Data.Mapping.HardwareElementSourceTypeWithHat.Axis) {
                if (a.sourceAxis == OsxAxisNone)
                    return 0f;
                StickState stick = GetStick(a.sourceStick);
                if (stick == null)
                    return 0f;
                float value = GetAxisValue(stick, a.sourceAxis, a.sourceOtherAxis);
                // Axes become digital here. For example, with a dead zone of 0.2, a value of 0.15
                // reads 0, and -0.5 reads 1 only when the negative pole is chosen.
                if (Rewired.Utils.MathTools.Abs(value) <= a.axisDeadZone)
                    return 0f;
                if (a.sourceAxisPole == Rewired.Pole.Positive) {
                    if (value < 0f)
                        return 0f;
                } else if (value > 0f) {
                    return 0f;
                }
                return 1f;
            }

            if (a.sourceType == Rewired.Data.Mapping.HardwareElementSourceTypeWithHat.Hat) {
                StickState stick = GetStick(a.sourceStick);
                if (stick == null)
                    return 0f;
                int sourceHat = a.sourceHat;
                if (sourceHat < 0 || sourceHat >= stick.hatCount)
                    return 0f;
                if (sourceHat >= 4)
                    return 0f;
                int hatValue = stick.hatSamples[sourceHat].Value;
                // Hat directions are numbered clockwise from Up as 0 through UpLeft as 7, which
                // GetHatButtonValue multiplies by 4500.
                switch (a.sourceHatDirection) {
                    case Rewired.Data.Mapping.HatDirection.Up:
                        return GetHatButtonValue(hatValue, 0, a.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.UpRight:
                        return GetHatButtonValue(hatValue, 1, a.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.Right:
                        return GetHatButtonValue(hatValue, 2, a.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.DownRight:
                        return GetHatButtonValue(hatValue, 3, a.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.Down:
                        return GetHatButtonValue(hatValue, 4, a.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.DownLeft:
                        return GetHatButtonValue(hatValue, 5, a.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.Left:
                        return GetHatButtonValue(hatValue, 6, a.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.UpLeft:
                        return GetHatButtonValue(hatValue, 7, a.sourceHatType);
                    default:
                        return 0f;
                }
            }

            return 0f;
        }

        /// <summary>
        /// Tests whether a hat reading falls in the window of a direction, with directions 4500
        /// apart on a 0..36000 circle; a negative reading means no direction. For an 8-way hat the
        /// reading must equal the direction's center exactly. Otherwise the window is ±9000
        /// exclusive, so Right (center 9000) accepts 4500 and 13500 but not 0 or 18000.
        /// </summary>
        private float GetHatButtonValue(int value, int direction, Rewired.Data.Mapping.HatType hatType) {
            if (value < 0)
                return 0f;
            // On unknown controllers the shared helper decides per direction and may change the
            // hat type; when it declines, the direction reads 0.
            if (hardwareMap.isUnknownController && !Rewired.Utils.InputTools.HandleForced4WayHatsOnUnknownControllers(direction, ref hatType))
                return 0f;
            const int step = 4500;
            int center = step * direction;
            if (hatType == Rewired.Data.Mapping.HatType.Hat8Way && value != center)
                return 0f;
            int wrapThreshold = 27000;
            int halfRange = 9000;
            if (hatType == Rewired.Data.Mapping.HatType.Hat8Way) {
                wrapThreshold = 31500;
                halfRange = 4500;
            }
            // Readings near the top of the circle are moved below zero so Up can be tested around
            // 0. For example, with a 4-way hat, 31500 becomes -4500 and counts as Up, while 27000
            // does not.
            if (direction == 0 && value > wrapThreshold)
                value -= 36000;
            if (value < center + halfRange && value > center - halfRange)
                return 1f;
            return 0f;
        }

        /// <summary>
        /// Turns a hat reading into -1, 0 or 1 along one axis. Vertical gives 1 for up-side
        /// readings below 9000 or above 27000, -1 between them, and 0 at exactly 9000 or 27000.
        /// Horizontal gives 1 strictly between 0 and 18000, -1 above 18000, and 0 at 0 or 18000.
        /// </summary>
        private float GetHatAxisValue(int value, Rewired.Data.Mapping.AxisDirection direction) {
            if (value < 0)
                return 0f;
            if (direction == AxisDirectionVertical) {
                if (value > 27000 || value < 9000)
                    return 1f;
                if (value < 27000 && value > 9000)
                    return -1f;
                return 0f;
            }
            if (value > 0 && value < 18000)
                return 1f;
            if (value > 18000)
                return -1f;
            return 0f;
        }

        /// <summary>
        /// Scales a raw sample by 1/65536 and clamps it. For example, 32768 gives 0.5, -65536 gives
        /// -1, and 98304 is clamped to 1.
        /// </summary>
        private float ConvertAxisValue(int value) {
            if (value == 0)
                return 0f;
            return Rewired.Utils.MathTools.Clamp(Rewired.Utils.MathTools.Abs(value) / 65536f * Rewired.Utils.MathTools.Sign(value), -1f, 1f);
        }

        /// <summary>
        /// Returns null for indexes below zero, beyond the stick count, or of 4 or more, which
        /// callers read as 0.
        /// </summary>
        private StickState GetStick(int index) {
            if (index < 0 || index >= stickCount || index >= 4)
                return null;
            return sticks[index];
        }

        private ButtonState[] CreateButtons(int count) {
            ButtonState[] result = new ButtonState[count];
            for (int i = 0; i < count; i++) {
                // Raw buttons take their pressure sensitivity from the device's own per-button
                // report.
                result[i] = new ButtonState(platformJoystick.IsButtonPressureSensitive(i));
            }
            return result;
        }

        /// <summary>
        /// A mapped button is pressure sensitive only when its OSX map entry reads a single raw
        /// button within range and that raw button is pressure sensitive. Non-OSX maps give all
        /// mapped buttons plain on/off states.
        /// </summary>
        private PressureButtonState[] CreatePressureButtons(int count) {
            PressureButtonState[] result = new PressureButtonState[count];
            var osxMap = hardwareMap.map as Rewired.Data.Mapping.HardwareJoystickMap.Platform_OSX_Base;
            if (osxMap == null)
            {
                for (int i = 0; i < count; i++)
                {
                    result[i] = new PressureButtonState(false);
                }
                return result;
            }
            for (int i = 0; i < count; i++)
            {
                Rewired.Data.Mapping.HardwareJoystickMap.Platform_OSX_Base.Button mapping = osxMap.Buttons_orig[i];
                bool isPressureSensitive = false;
                if (mapping != null
                    && mapping.sourceType == Rewired.Data.Mapping.HardwareElementSourceTypeWithHat.Button
                    && !mapping.requireMultipleButtons && mapping.sourceButton >= 0 && mapping.sourceButton < hardwareButtonCount) {
                    isPressureSensitive = platformJoystick.IsButtonPressureSensitive(mapping.sourceButton);
                }
                result[i] = new PressureButtonState(isPressureSensitive);
            }
            return result;
        }

        /// <summary>
        /// Seeds the raw sample of each calibrated OSX stick axis with the map's zero point, so an
        /// axis that has not reported yet reads its resting value rather than 0.
        /// </summary>
        private void CalibrateAxes() {
            if (axisCount <= 0)
                return;
            if (hardwareMap.map.platform != OsxPlatform)
                return;
            Rewired.Data.Mapping.HardwareJoystickMap.Platform_OSX_Base.Axis[] axesMapping = ((Rewired.Data.Mapping.HardwareJoystickMap.Platform_OSX_Base)hardwareMap.map).Axes_orig;
            if (axesMapping == null)
                return;
            for (int i = 0; i < axesMapping.Length; ++i) {
                Rewired.Data.Mapping.HardwareJoystickMap.Platform_OSX_Base.Axis element = axesMapping[i];
                if (element.sourceType != Rewired.Data.Mapping.HardwareElementSourceTypeWithHat.Axis) continue;
                if (!element.calibrateAxis) continue;
                StickState stick = GetStick(element.sourceStick);
                if (stick == null) continue;
                float axisZero = element.axisZero;
                // The zero point is stored on the raw scale that ConvertAxisValue divides back.
                // For example, an axisZero of 0.5 is stored as 32768 and reads back as 0.5.
                int centerValue = (int)(axisZero * 65536f);
                double time = Rewired.ReInput.realTime;
                switch (element.sourceAxis) {
                    case OsxAxisX:
                        stick.XAxisSample = new TimedValue(centerValue, time);
                        break;
                    case OsxAxisY:
                        stick.YAxisSample = new TimedValue(centerValue, time);
                        break;
                    case OsxAxisOther:
                        if (element.sourceOtherAxis >= 0 && element.sourceOtherAxis < stick.otherAxisCount)
                            stick.axisSamples[element.sourceOtherAxis] = new TimedValue(centerValue, time);
                        break;
                }
            }
        }

        /// <summary>
        /// Looks up the map from this device's hardware info and adopts the map's axis and button
        /// counts; if no map is found, an error is logged and the counts stay at the hardware
        /// values.
        /// </summary>
        private void LoadHardwareMap() {
            hardwareMap = getHardwareJoystickMap_InputManager(CreateHardwareInfo());
            if (hardwareMap == null) {
                Rewired.Logger.LogError("Default hardware map not found!");
                return;
            }

            axisCount = hardwareMap.axisCount;
            buttonCount = hardwareMap.buttonCount;
        }

        /// <summary>
        /// Copies device identity and the hardware element counts into the info object; both
        /// CreateHardwareInfo and FillBridgedController use it.
        /// </summary>
        private void FillHardwareInfo(BridgedControllerHWInfo info) {
            info.inputManagerSource = platformJoystick.Source;
            info.inputSource = info.inputManagerSource;
            info.deviceType = JoystickDeviceType;

            info.hardwareIdentifier = platformJoystick.DisplayName;
            info.hardwareAxisCount = hardwareAxisCount;
            info.hardwareButtonCount = hardwareButtonCount;
            info.hardwareHatCount = hardwareHatCount;

            info.hw_productName = platformJoystick.ProductName;
            info.hw_productId = platformJoystick.ProductId;

            info.hw_manufacturer = platformJoystick.Manufacturer;
            info.hw_serialNumber = platformJoystick.SerialNumber;

            info.hw_vendorId = platformJoystick.VendorId;
            info.hw_version = (int)platformJoystick.Version;
            info.hw_supportsVibration = platformJoystick.SupportsVibration;
            info.hw_localVibrationMotorCount = platformJoystick != null ? platformJoystick.LocalMotorCount : 0;
        }

        /// <summary>
        /// Adds the mapped layout, counts and per-button pressure sensitivity on top of the
        /// hardware info.
        /// </summary>
        private void FillBridgedController(BridgedController combo) {
            FillHardwareInfo(combo);
            combo.sourceJoystick = this;

            combo.gameHardwareMap = hardwareMap.ToGameHardwareControllerMap();

            combo.instanceName = platformJoystick.ProductName;
            combo.productName = platformJoystick.ProductName;
            combo.isXInputDevice = false;

            combo.axisCount = axisCount;
            combo.buttonCount = buttonCount;
            combo.isButtonPressureSensitive = new bool[buttonCount];

            for (int i = 0; i < buttonCount; i++) {
                combo.isButtonPressureSensitive[i] = pressureButtons[i].IsPressureSensitive;
            }

            combo.unknownControllerHats = CreateUnknownControllerHats();
            combo.controllerTypeGuid = hardwareGuid;
            combo.controllerExtension = extension;
        }

        /// <summary>
        /// Only unknown controllers get this layout: 16 hats of 8 consecutive button indexes each,
        /// where hat i starts at 128 + i * 8. So hat 0 covers 128 to 135 and hat 15 covers 248 to
        /// 255.
        /// </summary>
        private UnknownControllerHat[] CreateUnknownControllerHats() {
            if (!isUnknownController)
                return null;
            var hats = new UnknownControllerHat[16];
            for (int i = 0; i < 16; i++) {
                int firstButton = 128 + i * 8;
                var hatButtons = new int[8];
                hatButtons[0] = firstButton;
                hatButtons[1] = firstButton + 1;
                hatButtons[2] = firstButton + 2;
                hatButtons[3] = firstButton + 3;
                hatButtons[4] = firstButton + 4;
                hatButtons[5] = firstButton + 5;
                hatButtons[6] = firstButton + 6;
                hatButtons[7] = firstButton + 7;
                var buttonSet = new UnknownControllerHat.HatButtons(hatButtons);
                hats[i] = new UnknownControllerHat(buttonSet);
            }
            return hats;
        }

        /// <summary>
        /// Copies every raw axis, button and hat value from the driver into this joystick's raw
        /// arrays; devices that are not driver instances are left unchanged.
        /// </summary>
        private void ReadDriverState() {
            var driver = platformJoystick as JoystickDriver;

            if (driver == null)
                return;
            for (int i = 0; i < hardwareAxisCount; i++) {
                hardwareAxisValues[i] = driver.GetAxisValue(i);
            }
            for (int i = 0; i < hardwareButtonCount; i++) {
                // Driver buttons are written into the current loop without a timestamp.
                buttons[i].SetValue(driver.GetButtonValue(i) ? 1 : 0, 0d, false);
            }
            for (int i = 0; i < hatValues.Length; i++) {
                hatValues[i] = driver.GetHatValue(i);
            }
        }

        /// <summary>
        /// Writes one mapped axis from a driver map entry and latches hasInput on a non-zero value;
        /// an index beyond the mapped axis count throws.
        /// </summary>
        private void SetAxisFromMap(Rewired.Data.Mapping.HardwareJoystickMap.Platform_InternalDriver_Base.Axis a, int index) {
            if (index >= axisCount)
                throw new Exception("Number of axes in hardware map does not match number of axes found in controller!");
            axisValues[index] = GetDriverAxisValue(a);
            if (!hasInput && axisValues[index] != 0f)
                hasInput = true;
        }

        /// <summary>
        /// Writes one mapped button as 0 or 1 from a driver map entry; an index beyond the mapped
        /// button count throws.
        /// </summary>
        private void SetButtonFromMap(Rewired.Data.Mapping.HardwareJoystickMap.Platform_InternalDriver_Base.Button a, int index) {
            if (index >= buttonCount)
                throw new Exception("Number of buttons in hardware map does not match number of buttons found in controller!");
            pressureButtons[index].Pressure = IsDriverButtonPressed(a) ? 1f : 0f;
            if (!hasInput && pressureButtons[index].Pressure >= 1f)
                hasInput = true;
        }

        /// <summary>
        /// Resolves a driver-platform axis map entry from a raw axis, a raw button or a hat. Raw
        /// axis indexes of 56 or more, button indexes of 256 or more and hat indexes of 4 or more
        /// read 0.
        /// </summary>
        private float GetDriverAxisValue(Rewired.Data.Mapping.HardwareJoystickMap.Platform_InternalDriver_Base.Axis a) {
            if (a.sourceType == CustomSourceAxis) {
                int sourceAxis = a.sourceAxis;
                if (sourceAxis < 0 || sourceAxis >= hardwareAxisCount)
                    return 0f;
                if (sourceAxis >= 56)
                    return 0f;
                return GetHardwareAxisValue(sourceAxis);
            }

            if (a.sourceType == CustomSourceButton) {
                int sourceButton = a.sourceButton;
                if (sourceButton < 0 || sourceButton >= hardwareButtonCount)
                    return 0f;
                if (sourceButton >= 256)
                    return 0f;
                if (!buttons[sourceButton].IsPressed)
                    return 0f;
                // A pressed button gives full deflection, +1 or -1 depending on the pole it feeds.
                return a.buttonAxisContribution == Rewired.Pole.Positive ? 1f : -1f;
            }

            if (a.sourceType == CustomSourceHat) {
                int sourceHat = a.sourceHat;
                if (sourceHat < 0 || sourceHat >= hardwareHatCount)
                    return 0f;
                if (sourceHat >= 4)
                    return 0f;
                int hatValue = hatValues[sourceHat];
                if (hatValue < 0)
                    return 0f;

                Rewired.Data.Mapping.AxisDirection direction = a.sourceHatDirection == AxisDirectionHorizontal ? AxisDirectionHorizontal : AxisDirectionVertical;
                float value = GetHatAxisValue(hatValue, direction);
                if (a.sourceHatRange == Rewired.AxisRange.Positive) {
                    if (value < 0f)
                        return 0f;
                } else if (a.sourceHatRange == Rewired.AxisRange.Negative) {
                    if (value > 0f)
                        return 0f;
                }
                if (a.invert)
                    value *= -1f;
                return value;
            }

            return 0f;
        }

        /// <summary>
        /// Out-of-range indexes read 0 instead of throwing.
        /// </summary>
        private float GetHardwareAxisValue(int index) {
            if (index < 0) return 0f;
            if (index >= hardwareAxisCount) return 0f;
            return hardwareAxisValues[index];
        }

        /// <summary>
        /// Driver counterpart of GetButtonValue with a yes or no result; it has no ignore list or
        /// button combinations.
        /// </summary>
        private bool IsDriverButtonPressed(Rewired.Data.Mapping.HardwareJoystickMap.Platform_InternalDriver_Base.Button a) {
            if (a.sourceType == CustomSourceButton) {
                int sourceButton = a.sourceButton;
                if (sourceButton < 0 || sourceButton >= hardwareButtonCount)
                    return false;
                if (sourceButton >= 256)
                    return false;
                return buttons[sourceButton].IsPressed;
            }

            if (a.sourceType == CustomSourceAxis) {
                int sourceAxis = a.sourceAxis;
                if (sourceAxis < 0 || sourceAxis >= hardwareAxisCount)
                    return false;
                if (sourceAxis >= 56)
                    return false;
                float value = GetHardwareAxisValue(sourceAxis);
                // Values inside the dead zone, or on the wrong side of the chosen pole, do not
                // press the button.
                if (Rewired.Utils.MathTools.Abs(value) <= a.axisDeadZone)
                    return false;
                if (a.sourceAxisPole == Rewired.Pole.Positive) {
                    if (value < 0f)
                        return false;
                } else if (value > 0f) {
                    return false;
                }
                return true;
            }

            if (a.sourceType == CustomSourceHat) {
                int sourceHat = a.sourceHat;
                if (sourceHat < 0 || sourceHat >= hardwareHatCount)
                    return false;
                if (sourceHat >= 4)
                    return false;
                switch (a.sourceHatDirection) {
                    case Rewired.Data.Mapping.HatDirection.Up:
                        return IsHatDirectionActive(hatValues[sourceHat], 0, a.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.UpRight:
                        return IsHatDirectionActive(hatValues[sourceHat], 1, a.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.Right:
                        return IsHatDirectionActive(hatValues[sourceHat], 2, a.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.DownRight:
                        return IsHatDirectionActive(hatValues[sourceHat], 3, a.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.Down:
                        return IsHatDirectionActive(hatValues[sourceHat], 4, a.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.DownLeft:
                        return IsHatDirectionActive(hatValues[sourceHat], 5, a.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.Left:
                        return IsHatDirectionActive(hatValues[sourceHat], 6, a.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.UpLeft:
                        return IsHatDirectionActive(hatValues[sourceHat], 7, a.sourceHatType);
                    default:
                        return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Same window test as GetHatButtonValue but without the unknown-controller handling. For
        /// example, an 8-way hat reading 4500 is active only for UpRight.
        /// </summary>
        private bool IsHatDirectionActive(int value, int direction, Rewired.Data.Mapping.HatType hatType) {
            if (value < 0)
                return false;
            const int step = 4500;
            int center = step * direction;
            if (hatType == Rewired.Data.Mapping.HatType.Hat8Way && value != center)
                return false;
            int wrapThreshold = 27000;
            int halfRange = 9000;
            if (hatType == Rewired.Data.Mapping.HatType.Hat8Way) {
                wrapThreshold = 31500;
                halfRange = 4500;
            }
            if (direction == 0 && value > wrapThreshold)
                value -= 36000;
            if (value < center + halfRange && value > center - halfRange)
                return true;
            return false;
        }

        /// <summary>
        /// Gives the same results as GetHatAxisValue for the same reading and direction.
        /// </summary>
        private float GetHatAxisDirectionValue(int value, Rewired.Data.Mapping.AxisDirection direction) {
            if (value < 0)
                return 0f;
            if (direction == AxisDirectionVertical) {
                if (value > 27000 || value < 9000)
                    return 1f;
                if (value < 27000 && value > 9000)
                    return -1f;
                return 0f;
            }
            if (value > 0 && value < 18000)
                return 1f;
            if (value > 18000)
                return -1f;
            return 0f;
        }

        /// <summary>
        /// Uses an inclusive threshold: a change of exactly 0.01 counts.
        /// </summary>
        private static bool HasValueChanged(float oldValue, float newValue) {
            return Rewired.Utils.MathTools.Abs(newValue - oldValue) >= ValueChangeThreshold;
        }

        ~Joystick () {
            Dispose(false);
        }

        public void Dispose () {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only marks the joystick disposed, which makes IsAvailable false; the device object is
        /// not released here.
        /// </summary>
        protected virtual void Dispose (bool disposing) {
            if (disposed) return;
            disposed = true;
        }

        /// <summary>
        /// Orders joysticks by input manager id, so those still holding -1 sort first.
        /// </summary>
        public static int CompareByInputManagerId(Joystick a, Joystick b) {
            if (a._inputManagerId < b._inputManagerId) return -1;
            else if (a._inputManagerId > b._inputManagerId) return 1;
            else return 0;
        }

        public static int CompareByHardwareIndex(Joystick a, Joystick b) {
            if (a.hardwareIndex < b.hardwareIndex) return -1;
            else if (a.hardwareIndex > b.hardwareIndex) return 1;
            else return 0;
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Raw samples of one native stick. X and Y are optional and only checked for presence;
        /// other axes and hats are indexed arrays.
        /// </summary>
        public class StickState
        {
            public readonly bool HasXAxis;
            public readonly bool HasYAxis;
            public readonly int otherAxisCount;
            public readonly int hatCount;
            public TimedValue XAxisSample;
            public TimedValue YAxisSample;
            public readonly TimedValue[] axisSamples;
            public readonly HatValue[] hatSamples;

            public StickState(HidStick stick) {
                HasXAxis = stick.XAxis != null;
                HasYAxis = stick.YAxis != null;
                otherAxisCount = stick.OtherAxisCount;
                hatCount = stick.PovCount;
                // The arrays stay null when their count is zero; SetAxis and SetHat check the
                // index against the count first, so they throw instead of touching a null array.
                if (otherAxisCount > 0) {
                    axisSamples = new TimedValue[otherAxisCount];
                }
                if (hatCount > 0) {
                    hatSamples = new HatValue[hatCount];
                    for (int i = 0; i < hatCount; i++) {
                        // Hats start at -1, which every hat reader treats as no direction.
                        hatSamples[i].Value = -1;
                    }
                }
            }

            public void SetAxis(int index, int value, double timestamp) {
                if (index < 0 || index >= otherAxisCount)
                    throw new ArgumentOutOfRangeException("index");
                axisSamples[index].Value = value;
                axisSamples[index].Timestamp = timestamp;
            }

            public void SetHat(int index, int value, double timestamp) {
                if (index < 0 || index >= hatCount)
                    throw new ArgumentOutOfRangeException("index");
                hatSamples[index].Value = value;
                hatSamples[index].Timestamp = timestamp;
            }

            /// <summary>
            /// Copies samples up to the shorter length; when either side has no hat array, the hat
            /// samples are left as they are.
            /// </summary>
            public void CopyFrom(StickState other) {
                if (other == null)
                    return;
                XAxisSample = other.XAxisSample;
                YAxisSample = other.YAxisSample;
                if (axisSamples != null && other.axisSamples != null) {
                    for (int i = 0; i < Rewired.Utils.MathTools.Min(axisSamples.Length, other.axisSamples.Length); i++)
                        axisSamples[i] = other.axisSamples[i];
                }
                if (hatSamples == null || other.hatSamples == null)
                    return;
                for (int i = 0; i < Rewired.Utils.MathTools.Min(hatSamples.Length, other.hatSamples.Length); i++)
                    hatSamples[i] = other.hatSamples[i];
            }
        }

        /// <summary>
        /// Raw state of one hardware button. The on/off state lives in a loop set, while the raw
        /// value and pressure are kept alongside it.
        /// </summary>
        public class ButtonState
        {
            public readonly bool isPressureSensitive;
            private int rawValue;
            public float pressure;
            private ButtonLoopSet loopSet;

            public int RawValue {
                get { return rawValue; }
            }

            /// <summary>
            /// Pressure-sensitive buttons report their pressure; others report 1 or 0 from the
            /// current loop's state.
            /// </summary>
            public float Value {
                get {
                    if (isPressureSensitive)
                        return pressure;
                    return loopSet.Current.effectiveValue[0] ? 1f : 0f;
                }
            }

            public bool IsPressed {
                get { return loopSet.Current.effectiveValue[0]; }
            }

            public ButtonState(bool isPressureSensitive) {
                this.isPressureSensitive = isPressureSensitive;
                // One tracked value, starting on the update loop from the global configuration.
                loopSet = new ButtonLoopSet(ReInput.configVars.updateLoop, 1);
            }

            /// <summary>
            /// For a pressure-sensitive button, a positive raw value is scaled by 1/65536 and
            /// clamped, so 32768 gives pressure 0.5 and counts as pressed. Zero or negative gives 0
            /// and not pressed. Other buttons are pressed for any positive value.
            /// </summary>
            public void SetValue(int value, double timestamp, bool useTimestamp) {
                rawValue = value;
                bool pressed;
                if (isPressureSensitive) {
                    if (value > 0) {
                        pressure = Rewired.Utils.MathTools.Clamp(value / 65536f, 0f, 1f);
                        pressed = true;
                    } else {
                        pressure = 0f;
                        pressed = false;
                    }
                } else {
                    pressed = value > 0;
                    pressure = pressed ? 1f : 0f;
                }
                // With a timestamp the value goes through the loop set's timed write; without one
                // it is written straight into the current loop.
                if (useTimestamp) {
                    loopSet.SetValue(0, pressed, timestamp);
                    return;
                }
                loopSet.Current.SetValue(0, pressed);
            }

            public void CopyFrom(ButtonState other) {
                if (other == null)
                    return;
                rawValue = other.rawValue;
                pressure = other.pressure;
                loopSet = other.loopSet;
            }

            public void SetUpdateLoop(UpdateLoopType updateLoop) {
                loopSet.SetUpdateLoop(updateLoop);
            }

            public void ClearTrueThisFrame() {
                loopSet.Current.ClearWasTrueThisFrame();
            }

            public void ClearAllTrueThisFrame() {
                for (int i = 0; i < loopSet.Count; i++) {
                    loopSet[i].ClearWasTrueThisFrame();
                }
            }
        }

        /// <summary>
        /// Mapped button pressure. Only the pressure is copied between joysticks, since sensitivity
        /// is fixed at construction.
        /// </summary>
        public class PressureButtonState
        {
            public float Pressure;
            public readonly bool IsPressureSensitive;

            public PressureButtonState(bool isPressureSensitive) {
                IsPressureSensitive = isPressureSensitive;
            }

            public void CopyFrom(PressureButtonState other) {
                if (other == null)
                    return;
                Pressure = other.Pressure;
            }
        }

        public struct TimedValue
        {
            public int Value;
            public double Timestamp;

            public TimedValue(int value, double timestamp) {
                Value = value;
                Timestamp = timestamp;
            }
        }

        public struct HatValue
        {
            public int Value;
            public double Timestamp;

            public HatValue(int value, double timestamp) {
                Value = value;
                Timestamp = timestamp;
            }
        }

        #endregion
    }

    /// <summary>
    /// Remembers ids and device details for every joystick that has been given ids. Records survive
    /// rebuilds and let a returning controller get its old ids.
    /// </summary>
    private class JoystickRegistry
    {
        #region Public Variables

        public List<JoystickRecord> records;

        #endregion

        #region Constructors

        public JoystickRegistry() {
            records = new List<JoystickRecord>();
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Looks for a record by rewired id alone. If found, it refreshes all fields from the
        /// joystick and drops other records with the same rewired id; otherwise it adds a new
        /// record.
        /// </summary>
        public void Register(Joystick joystick) {
            if (joystick == null) return;
            int count = records.Count;
            for (int i = 0; i < count; ++i) {
                if (!records[i].MatchesJoystick(joystick, MatchMode.Exact, true)) continue;

                records[i].rewiredId = joystick.rewiredId;
                records[i].inputManagerId = joystick.inputManagerId;
                records[i].stickCount = joystick.stickCount;
                records[i].axisCount = joystick.hardwareAxisCount;
                records[i].buttonCount = joystick.hardwareButtonCount;
                records[i].hatCount = joystick.hardwareHatCount;
                records[i].productName = joystick.platformJoystick.ProductName;
                records[i].manufacturer = joystick.platformJoystick.Manufacturer;
                records[i].serialNumber = joystick.platformJoystick.SerialNumber;
                records[i].vendorId = joystick.platformJoystick.VendorId;
                records[i].productId = joystick.platformJoystick.ProductId;
                records[i].version = joystick.platformJoystick.Version;
                records[i].flags = joystick.platformJoystick.Flags;
                records[i].localMotorCount = joystick.platformJoystick.LocalMotorCount;
                RemoveDuplicates(joystick.rewiredId, i);
                return;
            }
            AddRecord(joystick);
        }

        /// <summary>
        /// Appends a new record, then removes any older record with the same rewired id, so at most
        /// one record per rewired id remains.
        /// </summary>
        public void AddRecord(Joystick joystick) {
            JoystickRecord record = new JoystickRecord();
            record.rewiredId = joystick.rewiredId;
            record.inputManagerId = joystick.inputManagerId;
            record.stickCount = joystick.stickCount;
            record.axisCount = joystick.hardwareAxisCount;
            record.buttonCount = joystick.hardwareButtonCount;
            record.hatCount = joystick.hardwareHatCount;
            record.productName = joystick.platformJoystick.ProductName;
            record.manufacturer = joystick.platformJoystick.Manufacturer;
            record.serialNumber = joystick.platformJoystick.SerialNumber;
            record.vendorId = joystick.platformJoystick.VendorId;
            record.productId = joystick.platformJoystick.ProductId;
            record.version = joystick.platformJoystick.Version;
            record.flags = joystick.platformJoystick.Flags;
            record.localMotorCount = joystick.platformJoystick.LocalMotorCount;
            records.Add(record);
            RemoveDuplicates(joystick.rewiredId, records.Count - 1);
        }

        /// <summary>
        /// Both lookups return on the first record that matches in the given mode, including any
        /// record sharing the joystick's rewired id.
        /// </summary>
        public bool HasMatch(Joystick joystick, MatchMode matchMode) {
            int count = records.Count;
            for (int i = 0; i < count; ++i) {
                if (records[i].MatchesJoystick(joystick, matchMode, false)) {
                    return true;
                }
            }
            return false;
        }

        public JoystickRecord FindMatch(Joystick joystick, MatchMode matchMode) {
            int count = records.Count;
            for (int i = 0; i < count; ++i) {
                if (records[i].MatchesJoystick(joystick, matchMode, false)) {
                    return records[i];
                }
            }
            return null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Walks backward so removing entries never shifts the kept index before it is reached. For
        /// example, with rewired ids [3, 5, 3] and the last record kept, index 0 is removed and the
        /// result is [5, 3].
        /// </summary>
        private void RemoveDuplicates(int rewiredId, int keepIndex) {
            for (int i = records.Count - 1; i >= 0; --i) {
                if (i == keepIndex) continue;
                if (records[i].rewiredId != rewiredId) continue;
                records.RemoveAt(i);
            }
        }

        #endregion

        #region Public Classes

        /// <summary>
        /// Snapshot of one joystick's ids, element counts and device identity at the time it was
        /// registered.
        /// </summary>
        public class JoystickRecord
        {
            #region Public Variables

            public int rewiredId;
            public int inputManagerId;
            public int stickCount;

            public int axisCount;
            public int buttonCount;
            public int hatCount;

            public string productName;
            public string manufacturer;
            public string serialNumber;

            public int vendorId;
            public int productId;

            public long version;
            public long flags;

            public int localMotorCount;

            #endregion

            #region Public Functions

            public bool MatchesJoystick(Joystick joystick, MatchMode matchMode, bool idOnly) {
                // A shared rewired id matches in any mode and skips every other check.
                if (joystick.rewiredId == rewiredId) {
                    return true;
                }
                if (idOnly) return false;
                // Apart from a shared rewired id, a record matches only when stick, button, axis,
                // hat and motor counts are all equal.
                if (stickCount != joystick.stickCount) {
                    return false;
                }
                if (buttonCount != joystick.hardwareButtonCount) {
                    return false;
                }
                if (axisCount != joystick.hardwareAxisCount) {
                    return false;
                }
                if (hatCount != joystick.hardwareHatCount) {
                    return false;
                }
                if (localMotorCount != joystick.platformJoystick.LocalMotorCount) {
                    return false;
                }
                // Exact mode also requires vendor, product, version, serial number, product name
                // and manufacturer to be equal. Loose mode checks the same fields except the
                // serial number, so a different unit of the same model can match.
                if (matchMode == MatchMode.Exact) {
                    if (vendorId != joystick.platformJoystick.VendorId) {
                        return false;
                    }
                    if (productId != joystick.platformJoystick.ProductId) {
                        return false;
                    }
                    if (version != joystick.platformJoystick.Version) {
                        return false;
                    }
                    if (serialNumber != joystick.platformJoystick.SerialNumber) {
                        return false;
                    }
                    if (productName != joystick.platformJoystick.ProductName) {
                        return false;
                    }
                    if (manufacturer != joystick.platformJoystick.Manufacturer) {
                        return false;
                    }
                    return true;
                } else if (matchMode == MatchMode.Loose) {
                    if (vendorId != joystick.platformJoystick.VendorId) {
                        return false;
                    }
                    if (productId != joystick.platformJoystick.ProductId) {
                        return false;
                    }
                    if (version != joystick.platformJoystick.Version) {
                        return false;
                    }
                    if (productName != joystick.platformJoystick.ProductName) {
                        return false;
                    }
                    if (manufacturer != joystick.platformJoystick.Manufacturer) {
                        return false;
                    }
                    return true;
                }
                // Any mode other than Exact or Loose throws.
                throw new NotImplementedException();
            }

            #endregion
        }

        public enum MatchMode
        {
            Exact = 0,
            Loose = 1
        }

        #endregion
    }

    /// <summary>
    /// Pooled record of one element change, carrying the device object and the raw values from the
    /// callback until ProcessQueuedInput applies them.
    /// </summary>
    private class QueuedInput
    {
        #region Constants

        private const int PoolSize = 24;

        #endregion

        #region Public Variables

        public IJoystick platformController;

        public int ElementType;
        public int StickIndex;
        public int ElementIndex;
        public int Value;

        public double Timestamp;

        #endregion

        #region Private Variables

        /// <summary>
        /// One shared pool of 24 objects; items come from Create and go back through Release.
        /// </summary>
        private static Rewired.Utils.Classes.Utility.ObjectPool<QueuedInput> pool =
            new Rewired.Utils.Classes.Utility.ObjectPool<QueuedInput>(PoolSize, () => new QueuedInput(), null);

        #endregion

        #region Constructors

        private QueuedInput () {
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Every field is overwritten, so values left in a reused pooled object never leak into a
        /// new entry.
        /// </summary>
        public static QueuedInput Create (IJoystick controller, int elementType, int stickIndex, int elementIndex, int value, double timestamp) {
            QueuedInput input = pool.Get();
            input.platformController = controller;
            input.ElementType = elementType;
            input.StickIndex = stickIndex;
            input.ElementIndex = elementIndex;
            input.Value = value;
            input.Timestamp = timestamp;
            return input;
        }

        /// <summary>
        /// A null input is ignored.
        /// </summary>
        public static void Release(QueuedInput input) {
            if (input == null) return;
            pool.Return(input);
        }

        #endregion
    }

    /// <summary>
    /// The integer element type from the device callback is cast to these values, so the numbering
    /// has to match the order the callback uses.
    /// </summary>
    private enum StickElement
    {
        XAxis = 0,
        YAxis = 1,
        OtherAxis = 2,
        Hat = 3,
        Button = 4
    }

    #endregion
}
