/*
 * Drives the player's card placement on the battle HUD. Picking a card builds a preview (proxy
 * actors, a ground marker and a floating name label) stored per card id. Pointer movement raycasts
 * to the ground, converts the hit to a grid cell and snaps that cell into the spawnable area. A
 * click or drag end checks the target and energy before sending a spawn action. Cancels,
 * rejections and failed spawns all go through CleanUpSpawnInfo, and the last snapped cell is kept
 * in one shared field for the per-frame highlight and aggro passes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using BELNEZA.Simulation;
using BELNEZA.Keystone.UI;

namespace Hail.UI
{
    public class BattleHudSpawnController : UIMonoBehaviour
    {
        /*
            High Level:
            Input Flow:
            1) On click, the Hud controller spawns a unit preview controller
                    and does a raytrace for the mouse position to find where the unit will spawn on touch up.
            2) The position of this preview is updated with the mouse position / inputPosition until released
            3) At release, the preview is deactivated
            4) When releasing inside the bounds of the world, the controller "spawns a unit" in the callback of the sim action
            5) On cancel or outside the bounds, it destroys the preview and resets the input.
        */




        string _unitPreviewPrefabPath = "Hail/1.0_Battle/UnitPlacementPreview";

        /// <summary>
        /// Keyed by the card id from GetID, with one entry per card being placed.
        /// StartUnitPlacement reuses an existing entry instead of building a second preview for the
        /// same card.
        /// </summary>
        Dictionary<string, SpawnInfo> _spawnInfo = new Dictionary<string, SpawnInfo>();


        /// <summary>
        /// Vertical lift in world units that GetUnitUIPosition adds before a unit anchor is
        /// converted to UI space, so labels and callouts sit above the model.
        /// </summary>
        [SerializeField]
        float _WorldUnitUIYOffset = 4f;
        /// <summary>
        /// Extra upward shift, in UI rect units, for the mana-spent callout shown after a
        /// successful spawn.
        /// </summary>
        [SerializeField]
        float _ManaUsedYOffset = 1f;

        /// <summary>
        /// Far-away position used to park a preview and its label while a card is selected but not
        /// being dragged.
        /// </summary>
        Vector3 _offScreenPos = new Vector3(9999f, 9999f, 9999f);


        string groundColliderResPath = "Gameplay/GroundCollider";

        DropZoneController _dropZoneController;

        /// <summary>
        /// Per-card placement state: the card, its preview object and label, the transform the
        /// label follows, and flags for dragging and for a spawn request in flight.
        /// </summary>
        private class SpawnInfo
        {
            public CardData CardData;
            public string UnitId = string.Empty;
            /// <summary>
            /// Stays -1 until the constructor sets it. ProcessInput and SpawnUnit use it to read
            /// the card back from the player's tray.
            /// </summary>
            public int SlotIndex = -1;

            public BattleHudSpawnUnitPreviewController UnitPreview;
            public PreSpawnTextController UnitPreSpawnText;
            /// <summary>
            /// Set by StartUnitPlacement. The per-frame highlight and aggro passes skip entries
            /// where it is false.
            /// </summary>
            public bool Dragged;
            /// <summary>
            /// Set once a spawn action has been sent, so repeated input on the same entry does not
            /// send a second one.
            /// </summary>
            public bool IsSpawning;

            /// <summary>
            /// Anchor for the floating label: the proxy actor's HealthBarLocation child when one is
            /// found, otherwise the preview root.
            /// </summary>
            public Transform UnitUIPosition;

            public SpawnInfo(CardData data, string id, int index)
            {
                CardData = data;
                UnitId = id;
                SlotIndex = index;
            }
        }

        /// <summary>
        /// Camera used for every screen-to-ground raycast, looked up through the singleton on each
        /// access.
        /// </summary>
        Camera SuperCam { get { return SuperCamManager.Instance.MainCamera.Cam; } }

        /// <summary>
        /// Last grid cell produced by SnapInSpawnableArea, or by OverrideSnap, in
        /// UpdateUnitPosition. It is one field for all entries, and UpdateSpellHighlight and
        /// UpdateAgro center their queries on it.
        /// </summary>
        IntVector2 _clamp;

        void Start()
        {
            // Creates an instance of the ground collider prefab loaded from Resources, then starts
            // with an empty spawn table.
            UnityEngine.Object grdcollider = Instantiate(Resources.Load<GameObject>(groundColliderResPath));

            _spawnInfo.Clear();
        }

        /// <summary>
        /// Called when a card is picked, with drag true when the pointer is already holding it.
        /// Builds or reuses the card's SpawnInfo, shows the preview only while dragging, and turns
        /// on the drop-zone visuals. A null card does nothing.
        /// </summary>
        public void StartUnitPlacement(CardData cardData, int unitType = 0, bool drag = false, Vector3 startPosition = default(Vector3))
        {
            if (cardData == null)
                return;

            SpawnInfo v;

            // A new entry is keyed by UnitId, which the constructor set from the same GetID value,
            // so later calls for this card find it here.
            if (_spawnInfo.ContainsKey(cardData.GetID()))
                v = _spawnInfo[cardData.GetID()];
            else
            {
                // The unitType argument becomes the entry's SlotIndex, which is the tray slot that
                // ProcessInput and SpawnUnit look the card up by.
                v = CreateSpawnViewForCard(cardData, unitType);
                _spawnInfo.Add(v.UnitId, v);
            }

            if (v == null || v.UnitPreview == null)
                return;

            v.Dragged = drag;

            // Compare before calling SetActive so a state that already matches is left untouched.
            if (v.UnitPreview.gameObject.activeSelf != drag)
                v.UnitPreview.gameObject.SetActive(drag);

            if (drag)
            {
                // Placed at the raw start position first. UpdateUnitPosition then replaces it with
                // the raycast and snapped world position.
                v.UnitPreview.transform.position = startPosition;

                UpdateUnitPosition(v.UnitId, startPosition);
            }
            else
            {
                // When not dragging, the preview and label are parked off screen, which hides them
                // without destroying them.
                v.UnitPreview.transform.position = _offScreenPos;
                if (v.UnitPreSpawnText != null)
                    SetTextPosition(v.UnitPreSpawnText.gameObject, _offScreenPos);
            }

            // The first argument is true only for cards that are neither free-spawn nor spells.
            // The second switches on the grid overlay.
            ToggleDropZone(!cardData.Model.FreeSpawn && cardData.Model.CardType != GameplayCommon.CardTypes.SPELL, true);
        }


        /// <summary>
        /// Loads the preview prefab and parents every proxy actor created from the card under it.
        /// It also creates the name label on the battle UI canvas, hidden until the first position
        /// update.
        /// </summary>
        SpawnInfo CreateSpawnViewForCard(CardData cardData, int slotIndex)
        {
            SpawnInfo info = new SpawnInfo(cardData, cardData.GetID(), slotIndex);

            //create a view for each unit in the card.
            BattleHudSpawnUnitPreviewController view = UIPrefabsManager.Load<BattleHudSpawnUnitPreviewController>(_unitPreviewPrefabPath, false, false);

            List<GameObject> actors = ActorManager.Instance.CreateProxyActorsFromCard(cardData);

            for (int i = 0; i < actors.Count; i++)
            {
                // Passing worldPositionStays as false keeps each actor's local transform relative
                // to the preview root.
                actors[i].transform.SetParent(view.transform, false);

                if (i == 0) //only do this for the single unit.
                {
                    // Includes inactive children, so a disabled HealthBarLocation is still found.
                    // The first name match wins.
                    Transform[] plox = actors[i].GetComponentsInChildren<Transform>(true);
                    for (int j = 0; j < plox.Length; j++)
                    {
                        if (plox[j].name.Contains("HealthBarLocation"))
                        {
                            info.UnitUIPosition = plox[j];
                            break;
                        }
                    }
                }
            }

            view.transform.localScale = Vector3.one;

            view.Init(cardData);

            info.UnitPreview = view;

            // Fallback so the label always has an anchor, even when the model has no health bar
            // marker.
            if (info.UnitUIPosition == null)
                info.UnitUIPosition = info.UnitPreview.transform;

            PreSpawnTextController preSpawnText = UIPrefabsManager.Load<PreSpawnTextController>("Hail/1.0_Battle/Callouts/UnitName", false, false);
            WindowsManager.AddToCanvas(preSpawnText.gameObject, UILayer.BATTLE);
            // The label starts far from the visible area and inactive. UpdateUnitPosition moves it
            // and shows it once the preview lands on a valid row.
            preSpawnText.transform.position = new Vector3(999f, 999f);
            preSpawnText.gameObject.SetActive(false);

            preSpawnText.Init(cardData);
            info.UnitPreSpawnText = preSpawnText;

            return info;
        }


        //Raytrace to find where the preview should be when
        //"dragging or hovering" in battle hud.

        public void UpdateUnitPosition(string unitId, Vector3 pos)
        {
            // Makes a card's preview follow the pointer. A negative row hides the preview and
            // leaves it at the raw hit point. Otherwise the cell is snapped into the player's
            // spawnable area, or to the card's SpawnAt override, and the preview sits on that
            // cell. An unknown id or a missing camera does nothing.
            if (SuperCam == null)
                return;
            if (!_spawnInfo.ContainsKey(unitId))
                return;

            SpawnInfo info = _spawnInfo[unitId];

            Vector3 position = RaycastToGround(pos);

            IntVector2 gridPosition;
            HailGame.WorldToGrid(position, out gridPosition);

            // Rows below zero count as outside the placement area, so the preview and label are
            // hidden there.
            bool show = gridPosition.Y >= 0;

            if (info.UnitPreview.gameObject.activeSelf != show)
                info.UnitPreview.gameObject.SetActive(show);

            CardModel cardModel = null;
            if (gridPosition.Y >= 0)
            {
                cardModel = GamedataProvider.Gamedata.Cards.GetCardModelByID(info.UnitId);

                // Stored in the shared _clamp field, so the highlight and aggro passes later use
                // this snapped cell rather than the raw pointer cell.
                _clamp = BELNEZA.Simulation.AIWorld.Instance.SnapInSpawnableArea(gridPosition.X, gridPosition.Y, BELNEZA.Simulation.AISystem.TeamToSlot((int)HailGame.PlayerTags.PLAYER), (int)cardModel.CardType, HailGame.Instance.Player.Objective, cardModel.FreeSpawn);

                Vector3 worldPos;
                if (!string.IsNullOrEmpty(cardModel.SpawnAt))
                {
                    // Cards with a SpawnAt value replace the snapped cell and convert to world
                    // space without the 0.5 argument used for other cards. ProcessInput applies
                    // the same rule, so the spawn lands where the preview stood.
                    _clamp = BELNEZA.Simulation.AIWorld.OverrideSnap(_clamp, cardModel.SpawnAt);
                    HailGame.GridToWorld(_clamp, out worldPos);
                }
                else
                {
                    HailGame.GridToWorld(_clamp, out worldPos, 0.5f);
                }

                info.UnitPreview.transform.position = worldPos;

                ActorManager.Instance.ToggleProxyIndicator(info.UnitId, true);
            }
            else
            {
                ActorManager.Instance.ToggleProxyIndicator(info.UnitId, false);
                // The hidden preview still tracks the raw ground hit, so its position stays
                // current.
                info.UnitPreview.transform.position = position;
            }


            // Keeps the name above the unit at all times

            if (info.UnitPreSpawnText != null && info.UnitUIPosition != null)
            {
                // The label follows the anchor's world position on every update, and its
                // visibility matches the preview's.
                SetTextPosition(info.UnitPreSpawnText.gameObject, info.UnitUIPosition.position);
                if (info.UnitPreSpawnText.gameObject.activeSelf != show)
                    info.UnitPreSpawnText.gameObject.SetActive(show);
            }
        }

        /// <summary>
        /// Lifts the world point by _WorldUnitUIYOffset, then converts it from the world camera
        /// into UI camera space.
        /// </summary>
        void SetTextPosition(GameObject spawnText, Vector3 unitUIPos)
        {
            spawnText.transform.position = WindowsManager.SuperCamToUICam(GetUnitUIPosition(unitUIPos));
        }
        public void Update()
        {
            // While the actor manager is fast-updating, the highlight and aggro passes are skipped
            // for that frame.
            if (ActorManager.Instance.IsFastUpdating)
                return;

            UpdateSpellHighlight();
            UpdateAgro();
        }

        /// <summary>
        /// For each dragged spell or building, asks the simulation for player-side agents inside
        /// the card's area around the shared snapped cell and highlights each matching actor. Does
        /// nothing when the simulation is not running.
        /// </summary>
        public void UpdateSpellHighlight()
        {
            if (AISystem.Instance == null)
                return;


            foreach (KeyValuePair<string, SpawnInfo> kvp in _spawnInfo)
            {
                if (!kvp.Value.Dragged)
                    continue;

                if (kvp.Value.CardData.Model.CardType != GameplayCommon.CardTypes.SPELL
                     && kvp.Value.CardData.Model.CardType != GameplayCommon.CardTypes.BUILDING)
                    continue;

                IntVector2 gridPos;
                HailGame.WorldToPosition(kvp.Value.UnitPreview.transform.position, out gridPos);

                ActorManager.Instance.ToggleProxyIndicator(kvp.Key, gridPos.Y > 0);

                // Centers the query on _clamp, the last cell snapped by UpdateUnitPosition, rather
                // than on this preview's own position.
                IntVector2 gp = AIWorld.SnapToGrid(_clamp);

                List<AIAgent> agents;
                // Buildings query with their Range and half their Size, while spells use
                // SplashDiameter with no extra radius. Both read the card's first unit.
                if (kvp.Value.CardData.Model.CardType == GameplayCommon.CardTypes.BUILDING)
                    agents = BELNEZA.Simulation.AISystem.Instance.GetAgentsFromRange(gp, BELNEZA.Simulation.AISystem.TeamToSlot((int)HailGame.PlayerTags.PLAYER), kvp.Value.CardData.Units[0].Data.Range, kvp.Value.CardData.Units[0].Data.Size / 2, kvp.Value.CardData.Units[0].Data.TargetType);
                else
                    agents = BELNEZA.Simulation.AISystem.Instance.GetAgentsFromRange(gp, BELNEZA.Simulation.AISystem.TeamToSlot((int)HailGame.PlayerTags.PLAYER), kvp.Value.CardData.Units[0].Data.SplashDiameter, 0, kvp.Value.CardData.Units[0].Data.TargetType);

                for (int i = 0; i < agents.Count; i++)
                {
                    // Only agents with a registered actor can be highlighted; the others are
                    // skipped.
                    if (ActorManager.Instance.Actors.ContainsKey(agents[i]))
                    {
                        HailActor actor = (HailActor)ActorManager.Instance.Actors[agents[i]];
                        if (actor != null)
                            actor.StartHighlight();
                    }
                }
            }
        }

        /// <summary>
        /// For each dragged non-spell card, finds player-side agents whose sight covers the first
        /// unit at the shared snapped cell, using its move type and size, and starts their aggro
        /// display.
        /// </summary>
        public void UpdateAgro()
        {
            if (AISystem.Instance == null)
                return;


            foreach (KeyValuePair<string, SpawnInfo> kvp in _spawnInfo)
            {
                if (!kvp.Value.Dragged)
                    continue;

                if (kvp.Value.CardData.Model.CardType == GameplayCommon.CardTypes.SPELL)
                    continue;


                IntVector2 gridPosition;
                HailGame.WorldToPosition(kvp.Value.UnitPreview.transform.position, out gridPosition);

                // A preview below row zero ends the whole pass, including any entries not yet
                // visited.
                if (gridPosition.Y < 0)
                    return;

                IntVector2 gp = AIWorld.SnapToGrid(_clamp);

                List<AIAgent> agents = BELNEZA.Simulation.AISystem.Instance.GetAgentsFromAgentSight(gp,
                                            BELNEZA.Simulation.AISystem.TeamToSlot((int)HailGame.PlayerTags.PLAYER),
                                            kvp.Value.CardData.Units[0].Data.MoveType,
                                            kvp.Value.CardData.Units[0].Data.Size
                                        );

                for (int i = 0; i < agents.Count; i++)
                {
                    if (ActorManager.Instance.Actors.ContainsKey(agents[i]))
                    {
                        HailActor actor = (HailActor)ActorManager.Instance.Actors[agents[i]];
                        if (actor != null)
                            actor.StartAgro();
                    }
                }
            }
        }




        /// <summary>
        /// Casts a ray from the camera through the screen point against the Ground layer only and
        /// returns the hit point. A miss returns (500, 500, 500).
        /// </summary>
        public Vector3 RaycastToGround(Vector3 pos)
        {
            // NameToLayer gives a layer index, and shifting 1 by it builds the single-layer bit
            // mask that Physics.Raycast expects.
            int groundLayer = 1 << LayerMask.NameToLayer("Ground");

            RaycastHit hit;
            Ray ray = SuperCam.ScreenPointToRay(pos);

            if (Physics.Raycast(ray, out hit, float.MaxValue, groundLayer))
            {
                return hit.point;
            }

            return Vector3.one * 500;
        }


        /// <summary>
        /// A click and a drag end both go through the same checks and spawn path in ProcessInput.
        /// </summary>
        public void ProcessClick(string unitId, Vector3 inputPosition, Action<bool> inputAccepted = null)
        {
            ProcessInput(unitId, inputPosition, inputAccepted);
        }

        public void ProcessDragEnd(string unitId, Vector3 inputPosition, Action<bool> inputAccepted = null)
        {
            ProcessInput(unitId, inputPosition, inputAccepted);
        }
        /// <summary>
        /// Checks a tap or release in this order: target row not negative, a card id given, a
        /// SpawnInfo for that id, and a card in its tray slot. Any failure reports false through
        /// inputAccepted. It then snaps the cell as UpdateUnitPosition does and checks energy.
        /// </summary>
        private void ProcessInput(string unitId, Vector3 inputPosition, Action<bool> inputAccepted = null)
        {
            Vector3 position = RaycastToGround(inputPosition);

            IntVector2 gridPosition;
            HailGame.WorldToPosition(position, out gridPosition);

            // A release off the field is rejected with no callout, and the preview stays where it
            // is.
            if (gridPosition.Y < 0)
            {
                if (inputAccepted != null)
                    inputAccepted(false);

                return;
            }

            if (string.IsNullOrEmpty(unitId))
            {
                //there's no card selected in the UI
                string message = LocalizationProvider.Localize("ID_BATTLE_HUD_NOCARDSELECTED");
                GlobalCalloutsController.ShowCallout(message, WindowsManager.ScreenPointToUIRect(inputPosition), "Hail/1.0_Battle/BattleTextCallout");

                if (inputAccepted != null)
                    inputAccepted(false);

                return;
            }

            if (!_spawnInfo.ContainsKey(unitId))
            {
                if (inputAccepted != null)
                    inputAccepted(false);

                return;
            }

            SpawnInfo info = _spawnInfo[unitId];
            // The card is read from the tray by the stored slot, so an emptied slot rejects the
            // input.
            CardData data = HailGame.Instance.Player.Loadout.GetCardFromTray(info.SlotIndex);
            if (data == null)
            {
                if (inputAccepted != null)
                    inputAccepted(false);

                return;
            }
            IntVector2 grid;
            HailGame.WorldToGrid(position, out grid);
            IntVector2 gp = BELNEZA.Simulation.AIWorld.Instance.SnapInSpawnableArea(grid.X, grid.Y, BELNEZA.Simulation.AISystem.TeamToSlot((int)HailGame.PlayerTags.PLAYER), (int)data.Model.CardType, HailGame.Instance.Player.Objective, data.Model.FreeSpawn);
            bool overrideSpawn = !string.IsNullOrEmpty(data.Model.SpawnAt);
            if (overrideSpawn)
                gp = BELNEZA.Simulation.AIWorld.OverrideSnap(gp, data.Model.SpawnAt);

            // Accepts the spawn if enough energy arrives within half a generation interval. For
            // example, with an interval of 30, a wait of up to 15 ticks passes, while 16 or more
            // shows the not-enough-energy callout.
            int ticks = (int)BELNEZA.Simulation.AISystem.Instance.GetTicksUntilEnoughEnergy(BELNEZA.Simulation.AISystem.TeamToSlot((int)HailGame.PlayerTags.PLAYER), data.Model.Cost);
            if (ticks <= BELNEZA.Simulation.AISystem.Instance.ManaGenerationInterval / 2)
            {
                Vector3 worldPos;
                if (overrideSpawn)
                    HailGame.GridToWorld(gp, out worldPos);
                else
                    HailGame.GridToWorld(gp, out worldPos, 0.5f);
                // Snaps the preview and label to the final cell before spawning, because SpawnUnit
                // reads the target cell back from the preview's position.
                info.UnitPreview.gameObject.SetActive(grid.Y >= 0); //zero or less no spawny
                info.UnitPreview.transform.position = worldPos;


                if (info.UnitPreSpawnText != null && info.UnitUIPosition != null)
                {
                    info.UnitPreSpawnText.transform.position = WindowsManager.SuperCamToUICam(GetUnitUIPosition(info.UnitUIPosition.position));
                    info.UnitPreSpawnText.gameObject.SetActive(grid.Y >= 0);
                }

                SpawnUnit(info.UnitId, inputAccepted);
            }
            else
            {
                //there's not enough energy, do nothing
                string message = LocalizationProvider.Localize("ID_BATTLE_HUD_NOTENOUGHENERGY");
                GlobalCalloutsController.ShowCallout(message, WindowsManager.ScreenPointToUIRect(inputPosition), "Hail/1.0_Battle/BattleTextCallout");

                // On rejection, the placement is cancelled, the entry removed and the drop zone
                // hidden.
                ActorManager.Instance.CancelUnitPlacement(unitId);

                CleanUpSpawnInfo(data.Model.ID);

                ToggleDropZone(false, false);

                if (inputAccepted != null)
                    inputAccepted(false);
            }
        }


        /// <summary>
        /// Cancels one card's placement. The drop zone is hidden only when no other card is still
        /// being placed.
        /// </summary>
        public void CancelPlacement(string unitId)
        {
            ActorManager.Instance.CancelUnitPlacement(unitId);

            CleanUpSpawnInfo(unitId);

            if (_spawnInfo.Count <= 0)
                ToggleDropZone(false, false);
        }


        public void CancelAllPlacement()
        {
            ActorManager.Instance.CancelAllUnitPlacements();

            // Keys are copied into a list first, because CleanUpSpawnInfo removes entries from the
            // dictionary being walked.
            List<string> unitIds = _spawnInfo.Keys.ToList();

            for (int i = 0; i < unitIds.Count; i++)
            {
                CleanUpSpawnInfo(unitIds[i]);
            }

            ToggleDropZone(false, false);
        }

        public void HideDropZone()
        {
            ToggleDropZone(false, false);
        }

        /// <summary>
        /// Loads the drop-zone prefab on first use, then widens it on the given side.
        /// </summary>
        public void IncreaseDropZone(bool left)
        {
            if (_dropZoneController == null)
                _dropZoneController = UIPrefabsManager.Load<DropZoneController>("Hail/1.0_Battle/Indicators/DropZone", false, false);

            _dropZoneController.IncreaseDropZone(left);
        }

        public void CleanUpSpawn(string unitId)
        {
            CleanUpSpawnInfo(unitId);
        }



        /// <summary>
        /// Sends the spawn action at the grid cell under the entry's preview. A non-negative row
        /// sends once, guarded by IsSpawning. A negative row or an empty tray slot reports false,
        /// and a negative row also cancels. The drop zone is hidden right after sending, before the
        /// simulation answers.
        /// </summary>
        public void SpawnUnit(string unitId, Action<bool> inputAccepted = null)
        {
            SpawnInfo info = _spawnInfo[unitId];
            if (info != null)
            {
                CardData data = HailGame.Instance.Player.Loadout.GetCardFromTray(info.SlotIndex);
                if (data == null)
                {
                    if (inputAccepted != null)
                        inputAccepted(false);

                    return;
                }

                IntVector2 gp;
                HailGame.WorldToPosition(info.UnitPreview.transform.position, out gp);
                if (gp.Y >= 0)
                {
                    if (info.IsSpawning)
                        return;

                    // The anchor position and label are copied into locals before the asynchronous
                    // call, because a cleanup before the callback runs would null the label on the
                    // entry.
                    Vector3 unitPosition = info.UnitUIPosition.transform.position;
                    PreSpawnTextController prespawnText = info.UnitPreSpawnText;

                    Action<bool> inputCallback = inputAccepted;

                    info.IsSpawning = true;
                    HailGame.Instance.SendSpawnCardAction(data, 0, gp, (success) =>
                    {
                        if (success)
                        {
                            if (inputCallback != null)
                                inputCallback(true);

                            // The mana-spent callout is placed above the unit's anchor, then
                            // shifted up by _ManaUsedYOffset.
                            Vector2 pointInSpace = WindowsManager.SuperCamToUIRect(GetUnitUIPosition(unitPosition));
                            pointInSpace.y += _ManaUsedYOffset;


                            //show a callout of the mana lost
                            GlobalCalloutsController.ShowCallout("-" + data.Model.Cost, pointInSpace, "Hail/1.0_Battle/Callouts/ManaUsed");

                            if (prespawnText != null)
                                prespawnText.OnUnitPlaced();
                        }
                        else
                        {
                            // When the spawn is rejected, the preview is removed, false is
                            // reported and the low connectivity indicator is shown.
                            ActorManager.Instance.CancelUnitPlacement(unitId);
                            CleanUpSpawnInfo(data.Model.ID);

                            if (inputCallback != null)
                                inputCallback(false);

                            ActorManager.Instance.ShowLowConnectivityIndicator();
                        }
                    });
                }
                else
                {
                    ActorManager.Instance.CancelUnitPlacement(unitId);
                    CleanUpSpawnInfo(data.Model.ID);

                    if (inputAccepted != null)
                        inputAccepted(false);
                }
            }

            ToggleDropZone(false, false);
        }

        /// <summary>
        /// Removes the label from the canvas, destroys the preview object and drops the entry.
        /// Unknown ids are ignored, so calling it twice has no further effect.
        /// </summary>
        void CleanUpSpawnInfo(string unitId)
        {
            if (_spawnInfo.ContainsKey(unitId))
            {
                SpawnInfo info = _spawnInfo[unitId];

                if (info.UnitPreSpawnText != null)
                {
                    WindowsManager.RemoveFromCanvas(info.UnitPreSpawnText.gameObject);
                    info.UnitPreSpawnText = null;
                }

                if (info.UnitPreview != null)
                {
                    GameObject.Destroy(info.UnitPreview.gameObject);
                    info.UnitPreview = null;
                }

                _spawnInfo.Remove(unitId);
            }
        }

        /// <summary>
        /// Sets the renderer's grid blend to 1 or 0, then forwards both flags to the drop-zone
        /// controller, loading it on first use.
        /// </summary>
        void ToggleDropZone(bool enemyZone, bool grid)
        {
            if (RenderGlobals.Instance != null)
                RenderGlobals.Instance.GridMix = grid ? 1 : 0;

            if (_dropZoneController == null)
                _dropZoneController = UIPrefabsManager.Load<DropZoneController>("Hail/1.0_Battle/Indicators/DropZone", false, false);

            _dropZoneController.Toggle(enemyZone, grid);
        }

        /// <summary>
        /// Adds _WorldUnitUIYOffset to y only. With the default of 4, (2, 1, 3) becomes (2, 5, 3).
        /// </summary>
        Vector3 GetUnitUIPosition(Vector3 position)
        {
            return new Vector3(position.x, position.y + _WorldUnitUIYOffset, position.z);
        }

        /// <summary>
        /// Raycasts the pointer to the ground, flattens the hit to y 0, converts it to a grid cell
        /// and asks the simulation whether that cell is inside the world. A missed raycast gives
        /// the (500, 500, 500) fallback point.
        /// </summary>
        public bool InBounds(Vector3 mousePosition)
        {
            Vector3 wp = RaycastToGround(mousePosition);
            var pos = new Vector3(wp.x, 0, wp.z);

            IntVector2 c;
            HailGame.WorldToGrid(pos, out c);
            return BELNEZA.Simulation.AIWorld.Instance.InBounds(c);
        }
    }
}
