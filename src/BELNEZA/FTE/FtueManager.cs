/*
 * Runs tutorial sequences from gamedata one step at a time through a single scene instance; the
 * static entry points do nothing until Awake has run or while Setup.FTEEnabled is off.
 * CheckAndStartSequence picks a sequence, and ProcessCurrentStep shows triggers, popups and
 * callouts, then waits for an event or calls ExecuteCurrentStep. ExecuteCurrentStep shows dialog
 * with StartNextStep as its continue callback. StartNextStep saves checkpoints and advances;
 * passing the end completes the sequence and may chain into the next prefixed one. CleanUp resets
 * all state.
 */
using Hail.UI;
using System;
using System.Collections.Generic;
using BELNEZA.Client;
using BELNEZA.Client.Gamedata;
using BELNEZA.Events;
using TuneSDK;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BELNEZA.FTE
{
    public class FtueManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the latest Awake, so a second manager replaces the first.
        /// </summary>
        private static FtueManager _instance;

        private bool _inTutorial;

        public static bool InTutorial
        {
            get
            {
                // Reports false when no manager exists.
                return _instance != null && _instance._inTutorial;
            }
        }

        private List<FTEData> _currentSequence;

        /// <summary>
        /// Position in _currentSequence. Equal to Count means every step has run.
        /// </summary>
        private int _currentIndex;

        private FteDialogController _dialogController;

        /// <summary>
        /// Copied from the current step. Update reacts to open popups only while this is true.
        /// </summary>
        private bool _allowPopup;

        /// <summary>
        /// True means Update has removed the current step's triggers because a popup is open, and
        /// it must reapply them once the popup layer is empty.
        /// </summary>
        private bool _showTriggers;

        /// <summary>
        /// Maps each component id to the most recently registered instance.
        /// </summary>
        private Dictionary<string, FtueComponent> _componentDict = new Dictionary<string, FtueComponent>();

        /// <summary>
        /// Callbacks queued by WaitForDialogEnd; OnDialogEnd runs them and then clears the list.
        /// </summary>
        private List<Action> _onDialogEndActions = new List<Action>();

        public static bool CheckAndStartSequence(string id, bool isPrefix = false)
        {
            if (_instance == null || !Setup.FTEEnabled)
            {
                return false;
            }
            return _instance.CheckAndStartSequenceInternal(id, isPrefix);
        }

        public static void RegisterComponent(FtueComponent component)
        {
            if (_instance == null || !Setup.FTEEnabled)
            {
                return;
            }
            _instance.RegisterComponentInternal(component);
        }

        public static void UnregisterComponent(FtueComponent component)
        {
            if (_instance == null || !Setup.FTEEnabled)
            {
                return;
            }
            _instance.UnregisterComponentInternal(component);
        }

        public static bool InFteBattles()
        {
            if (_instance == null || !Setup.FTEEnabled || ClientManager.Instance == null)
            {
                return false;
            }
            // The player counts as in the scripted battles while total wins are below the number
            // of FTEBattles entries. For example, with 3 entries, 2 wins gives true and 3 wins
            // gives false.
            return ClientManager.Instance.UserStat.TotalWins < GamedataManager.Instance.Gamedata.FTEBattles.Items.Count;
        }

        public static void WaitForDialogEnd(Action onDialogEnd)
        {
            // With no dialog on the current step, the callback runs at once. Otherwise it waits
            // until a later step without dialogue closes the box, or until CleanUp runs.
            if (_instance == null || !Setup.FTEEnabled || !_instance._inTutorial || !_instance.CurrentStepHasDialog())
            {
                // Nothing to wait for, routing back
                if (onDialogEnd != null)
                {
                    onDialogEnd();
                }
                return;
            }
            if (onDialogEnd != null)
            {
                _instance._onDialogEndActions.Add(onDialogEnd);
            }
        }

        public static void ForceCleanUp()
        {
            if (_instance == null || !Setup.FTEEnabled)
            {
                return;
            }
            // Ends any running sequence without completing it. No continuation starts, and nothing
            // is recorded beyond checkpoints already saved.
            _instance.CleanUp();
        }

        private void Awake()
        {
            _instance = this;
        }

        private void Update()
        {
            // Only steps with AllowPopup react to popups. Comparing popup presence with
            // _showTriggers means triggers are removed or reapplied once per change, not every
            // frame.
            if (!_allowPopup)
            {
                return;
            }
            if (_currentSequence == null || _currentIndex >= _currentSequence.Count)
            {
                return;
            }
            FTEData data = _currentSequence[_currentIndex];
            if (WindowsManager.GetWindowCountForLayer(UILayer.POPUP) > 0)
            {
                // There're windows blocking the way, remove triggers
                if (!_showTriggers)
                {
                    for (int i = 0; i < data.ComponentIds.Count; i++)
                    {
                        if (_componentDict.ContainsKey(data.ComponentIds[i])) {
                            _componentDict[data.ComponentIds[i]].RemoveTrigger();
                        }
                    }
                    _showTriggers = true;
                }
            }
            else
            {
                // No more windows, put triggers back on
                if (_showTriggers)
                {
                    for (int i = 0; i < data.ComponentIds.Count; i++)
                    {
                        if (_componentDict.ContainsKey(data.ComponentIds[i]))
                        {
                            // Reapplying with the current step data brings back the arrow and any
                            // forcing as they were before the popup.
                            _componentDict[data.ComponentIds[i]].ShowTrigger(data);
                        }
                    }
                    _showTriggers = false;
                }
            }
        }

        private bool CheckAndStartSequenceInternal(string id, bool isPrefix)
        {
            // A start is refused while another sequence is running, so chained starts must come
            // after CleanUp.
            if (_inTutorial)
            {
                // Already in the middle of a sequence, skip this one
                string currentId = _currentSequence[_currentIndex].ID;
                return false;
            }

            if (GamedataManager.Instance == null || SettingsManager.Instance == null)
            {
                // All necessary singletons aren't loaded yet
                // We do not want to start the sequence at this point
                return false;
            }

            // Completed ids are read once here and used for both the prefix search and the checks
            // below.
            List<string> completedFTEs = SettingsManager.Instance.GetCompletedFteIds();
            string startId = id;
            if (isPrefix)
            {
                // Search in list of possible ids
                startId = GetNextAvailableId(id, completedFTEs);
                if (string.IsNullOrEmpty(startId))
                {
                    return false;
                }
            }
            // Here completion is checked against the sequence id, while GetNextAvailableId checks
            // the first step's ID.
            if (completedFTEs.Contains(startId))
            {
                // Sequence already completed, skip and ignore this id
                return false;
            }
            List<FTEData> sequence = GamedataManager.Instance.Gamedata.FTE.GetFTESequence(startId);
            if (sequence == null || sequence.Count <= 0)
            {
                return false;
            }
            bool sequencePreReqsMet = ArePreReqsMetForSequence(sequence, completedFTEs);
            if (!sequencePreReqsMet)
            {
                return false;
            }
            // State is set before ProcessCurrentStep, which may run through several steps
            // immediately or end the sequence at once.
            _currentSequence = sequence;
            _currentIndex = 0;
            _inTutorial = true;
            ProcessCurrentStep();
            return true;
        }

        /// <summary>
        /// Returns the first id, in GetIdsFromPrefix order, whose sequence is non-empty, whose
        /// first step is not completed and whose prerequisites are met; otherwise null. For
        /// example, with ids a_1 and a_2 where a_1's first step is completed, a_2 is returned if
        /// its prerequisites are met.
        /// </summary>
        private string GetNextAvailableId(string prefix, List<string> completedIds)
        {
            // Go through all the sequences that match the prefix
            List<string> sortedIds = GamedataManager.Instance.Gamedata.FTE.GetIdsFromPrefix(prefix);
            for (int i = 0; i < sortedIds.Count; i++)
            {
                List<FTEData> sequence = GamedataManager.Instance.Gamedata.FTE.GetFTESequence(sortedIds[i]);
                if (sequence == null || sequence.Count <= 0)
                {
                    continue;
                }
                if (completedIds.Contains(sequence[0].ID))
                {
                    // Completed already, move on
                    continue;
                }
                bool prereqsMet = ArePreReqsMetForSequence(sequence, completedIds);
                if (prereqsMet)
                {
                    return sortedIds[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Only the first step's PrereqIds count, and null or empty means met. For example,
        /// prerequisites [x, y] with only x completed returns false when y is reached.
        /// </summary>
        private bool ArePreReqsMetForSequence(List<FTEData> sequence, List<string> completedIds)
        {
            // Only check for prereqs for the first item in a sequence
            bool allPrereqsMet = true;
            if (sequence[0].PrereqIds != null && sequence[0].PrereqIds.Count > 0)
            {
                for (int i = 0; i < sequence[0].PrereqIds.Count; i++)
                {
                    if (!completedIds.Contains(sequence[0].PrereqIds[i]))
                    {
                        allPrereqsMet = false;
                        break;
                    }
                }
            }
            return allPrereqsMet;
        }

        private void RegisterComponentInternal(FtueComponent component)
        {
            if (component == null)
            {
                return;
            }
            // Re-registering an id replaces the old entry rather than throwing on the duplicate
            // key in Add.
            if (_componentDict.ContainsKey(component.Id))
            {
                // Component already registered, probably because a panel gets reopened
                // Remove the existing one and add the new one
                _componentDict.Remove(component.Id);
            }
            _componentDict.Add(component.Id, component);
            // Covers components that appear after their step began: the trigger is shown as soon
            // as they register.
            if (_inTutorial)
            {
                // If this id is currently relevant, add trigger
                if (_currentSequence != null && _currentIndex < _currentSequence.Count)
                {
                    FTEData data = _currentSequence[_currentIndex];
                    if (data.ComponentIds != null && data.ComponentIds.Contains(component.Id))
                    {
                        component.ShowTrigger(data);
                    }
                }
            }
        }

        private void UnregisterComponentInternal(FtueComponent component)
        {
            if (component == null)
            {
                return;
            }
            // Removes the entry only if it is this exact instance. Destroying an old copy after a
            // newer one has registered under the same id therefore leaves the newer one in place.
            if (!_componentDict.ContainsKey(component.Id) || _componentDict[component.Id] != component)
            {
                return;
            }
            _componentDict.Remove(component.Id);
        }

        private void ProcessCurrentStep()
        {
            if (_currentSequence == null || _currentSequence.Count <= 0)
            {
                // There's nothing in the sequence, stop this tutorial
                CleanUp();
                return;
            }
            // An index past the last step means the sequence has finished.
            if (_currentIndex > _currentSequence.Count - 1)
            {
                CompleteCurrentSequence();
                return;
            }
            FTEData currentData = _currentSequence[_currentIndex];
            // A step without dialogue closes any open dialog and runs queued WaitForDialogEnd
            // callbacks. A step with dialogue leaves the box up for ExecuteCurrentStep to
            // re-initialise.
            if (string.IsNullOrEmpty(currentData.DialogueId))
            {
                if (_dialogController != null && _dialogController.HasDialog)
                {
                    // End current dialog
                    _dialogController.EndDialog();
                    OnDialogEnd();
                }
            }
            
            // Only registered components get triggers here; components that register later get
            // theirs in RegisterComponentInternal.
            if (currentData.ComponentIds != null && currentData.ComponentIds.Count > 0)
            {
                // Show triggers for all the components pointed to by this data set
                for (int i = 0; i < currentData.ComponentIds.Count; i++)
                {
                    if (_componentDict.ContainsKey(currentData.ComponentIds[i]))
                    {
                        _componentDict[currentData.ComponentIds[i]].ShowTrigger(currentData);
                    }
                }
            }
            // Set before the popup below opens, so on the next Update an AllowPopup step hides its
            // triggers behind its own popup, while other steps keep them.
            _allowPopup = currentData.AllowPopup;
            if (!string.IsNullOrEmpty(currentData.PopupPrefab))
            {
                WindowsManager.Open(currentData.PopupPrefab, UILayer.POPUP, false);
            }
            if (!string.IsNullOrEmpty(currentData.CalloutText))
            {
                GlobalCalloutsController.ShowCallout(LocalizationManager.Instance.Localize(currentData.CalloutText),
                    GlobalCalloutsController.GetPresetPosition(GlobalCalloutsController.PresetPosition.TOP),
                    "Hail/FTE/FTETextCallout", null);
            }
            // EventOnly steps never reach ExecuteCurrentStep. They show no dialog, and the event
            // moves straight to the next step.
            if (currentData.EventOnly)
            {
                if (string.IsNullOrEmpty(currentData.EventId))
                {
                    // Event id cannot be null, something is wrong, just exit the sequence
                    CleanUp();
                    return;
                }
                // The sequence move on can only proceed when the event is triggered
                GameEventsManager.Instance.RegisterListener(currentData.EventId, StartNextStep);
            }
            else
            {
                // Otherwise an EventId delays the dialog until the event fires; without one, the
                // step executes now.
                if (!string.IsNullOrEmpty(currentData.EventId))
                {
                    // Execute but wait for the trigger
                    GameEventsManager.Instance.RegisterListener(currentData.EventId, ExecuteCurrentStep);
                }
                else
                {
                    ExecuteCurrentStep();
                }
            }
        }

        private void ExecuteCurrentStep()
        {
            if (_currentSequence == null || _currentSequence.Count <= 0 || _currentIndex > _currentSequence.Count - 1)
            {
                CleanUp();
                return;
            }
            FTEData currentData = _currentSequence[_currentIndex];
            if (!string.IsNullOrEmpty(currentData.EventId))
            {
                // Unregisters first, so a repeated event cannot run the same step twice.
                GameEventsManager.Instance.UnregisterListener(currentData.EventId, ExecuteCurrentStep);
            }
            if (!string.IsNullOrEmpty(currentData.DialogueId))
            {
                // Set up dialog
                if (_dialogController == null)
                {
                    // Loaded once on first need and kept. CleanUp passes it to RemoveFromCanvas
                    // but does not drop the reference.
                    _dialogController = UIPrefabsManager.Load<FteDialogController>("Hail/FTE/FteDialog", false, false, false);
                    WindowsManager.AddToCanvas(_dialogController.gameObject, UILayer.DIALOGUE);
                }
                _dialogController.ToggleHitBox(true);
                // The dialog's continue click calls StartNextStep, so dialog steps advance only on
                // a click.
                _dialogController.Init(currentData, StartNextStep);
            }
            else
            {
                // A step with no dialogue advances immediately, so several such steps can run
                // within one call.
                StartNextStep();
            }
        }

        private void StartNextStep()
        {
            if (_currentSequence != null && _currentIndex < _currentSequence.Count && !string.IsNullOrEmpty(_currentSequence[_currentIndex].EventId))
            {
                // Just in case the step was triggered by the sequence moving on
                GameEventsManager.Instance.UnregisterListener(_currentSequence[_currentIndex].EventId, StartNextStep);
            }
            if (_dialogController != null)
            {
                _dialogController.ToggleHitBox(false);
            }
            // Triggers are cleared from every registered component, not only this step's.
            foreach(FtueComponent component in _componentDict.Values)
            {
                component.RemoveTrigger();
            }
            // Only steps flagged Checkpoint record their ID. Those recorded IDs are what the
            // completion and prerequisite checks read.
            if (_currentSequence[_currentIndex].Checkpoint)
            {
                // Record progress
                SettingsManager.Instance.AddIdToCompletedFTEs(_currentSequence[_currentIndex].ID);
            }
            _currentIndex++;
            // Recursion continues through every step that needs no wait, until one waits or the
            // sequence ends.
            ProcessCurrentStep();
        }

        private bool CurrentStepHasDialog()
        {
            if (_currentSequence == null || _currentSequence.Count <= 0 || _currentIndex > _currentSequence.Count - 1)
            {
                return false;
            }
            return !string.IsNullOrEmpty(_currentSequence[_currentIndex].DialogueId);
        }

        private void OnDialogEnd()
        {
            if (_onDialogEndActions == null)
            {
                return;
            }
            for (int i = 0; i < _onDialogEndActions.Count; i++)
            {
                if (_onDialogEndActions[i] != null)
                {
                    _onDialogEndActions[i]();
                }
            }
            _onDialogEndActions.Clear();
        }

        private void CompleteCurrentSequence()
        {
            if (_currentSequence == null || _currentSequence.Count <= 0)
            {
                CleanUp();
                return;
            }
            // Reached only when the index passed the end. Any count other than exactly Count ends
            // the sequence without saving or chaining.
            if (_currentIndex != _currentSequence.Count)
            {
                // This is not supposed to happen but somehow it did
                // Treat this as a fail and don't continue the sequence
                CleanUp();
                return;
            }
            if (SettingsManager.Instance == null)
            {
                // Something very wrong happened, just clean up and return
                CleanUp();
                return;
            }

            // Log tutorial complete event
            if (_currentSequence[0].ID.Equals(GamedataManager.Instance.Gamedata.Constants.GetConstantByID("fte_final_sequence")))
            {
                // Reports a tutorial_complete event through Tune only when the first step's ID
                // matches the fte_final_sequence constant.
                Tune.MeasureEvent("tutorial_complete");
            }

            // Check if we're continuing another sequence
            string sequenceToContinue = string.Empty;
            if (_currentSequence[_currentSequence.Count - 1].ContinueSequence)
            {
                // This sequence should continue
                // Most likely one part of a sequence that necessitates multiple prefixed sequences
                int index = _currentSequence[0].ID.LastIndexOf('_');
                sequenceToContinue = _currentSequence[0].ID.Substring(0, index);
            }

            // The prefix is computed before CleanUp because CleanUp empties the sequence list.
            // CleanUp must also run before the restart, since a start is refused while _inTutorial
            // is set.
            CleanUp();
            if (!string.IsNullOrEmpty(sequenceToContinue))
            {
                // Try to start the next sequence
                CheckAndStartSequenceInternal(sequenceToContinue, true);
            }
        }

        private void CleanUp()
        {
            if (_currentSequence != null)
            {
                // Unregisters both handlers the current step might hold, since it may be waiting
                // through either one.
                if (_currentIndex < _currentSequence.Count && !string.IsNullOrEmpty(_currentSequence[_currentIndex].EventId))
                {
                    GameEventsManager.Instance.UnregisterListener(_currentSequence[_currentIndex].EventId, StartNextStep);
                    GameEventsManager.Instance.UnregisterListener(_currentSequence[_currentIndex].EventId, ExecuteCurrentStep);
                }
                _currentSequence.Clear();
            }
            // Runs any pending WaitForDialogEnd callbacks, so callers waiting on dialog are
            // released even when a sequence is aborted.
            OnDialogEnd();
            if (_dialogController != null)
            {
                WindowsManager.RemoveFromCanvas(_dialogController.gameObject);
            }
            _currentIndex = 0;
            _inTutorial = false;
            _allowPopup = false;
        }
    }
}
