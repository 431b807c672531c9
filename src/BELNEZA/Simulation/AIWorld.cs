/*
 * Holds the fixed geometry of an 18 by 32 cell arena, measured both in grid cells and in sim units
 * of 1000 per cell, and answers placement and movement questions against it. Static helpers work
 * in sim units to clamp positions, test which side, lane or river band a point is in, and steer
 * units onto the two bridges. Instance methods work in grid cells: SnapInSpawnableArea first pulls
 * a requested cell into the deployable region with SnapIntoBounds, then, if a king tower zone or a
 * registered building blocks it, walks outward with FindNearestValidPoint, which tests each cell
 * through CheckValidGrid. Team 1 is handled by mirroring coordinates through the arena centre,
 * applying team 0 rules, and mirroring back. The occupied-building list is the only mutable state
 * these checks share, and the constructor publishes the newest instance through Instance until
 * CleanUp clears it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using BELNEZA;

namespace BELNEZA.Simulation {
    /// <summary>
    /// Only the building list and the two path flags are per-instance; all geometry constants and
    /// sim-unit helpers are static and can be called without a world.
    /// </summary>
    public class AIWorld {
        public AIWorld () {
            // Each construction overwrites Instance, so the most recently created world is the one
            // static callers reach.
            Instance = this;
        }

        /// <summary>
        /// Null until a world is constructed and again after CleanUp.
        /// </summary>
        public static AIWorld Instance {
            get;
            private set;
        }

        public bool DrawPaths;
        public bool OnlyPathWhenObstructed;

        /// <summary>
        /// Sim units per grid cell; every SIM_ size equals its GRID_ counterpart times this, e.g.
        /// GRID_WIDTH 18 gives SIM_WIDTH 18000.
        /// </summary>
        public const int GRID_RESOLUTION  = 1000;
        public const int GRID_HALF_RESOLUTION = GRID_RESOLUTION/2;
        public const int GRID_WIDTH  = 18; 
        public const int GRID_HEIGHT = 32;
        public const int SIM_WIDTH  = 18000;
        public const int SIM_HEIGHT = 32000;

        public const int GRID_HALF_WIDTH  = 9; 
        public const int GRID_HALF_HEIGHT = 16;
        public const int SIM_HALF_WIDTH  = 9000; 
        public const int SIM_HALF_HEIGHT = 16000;

        //Lane constants
        public const int GRID_KING_TOWER_POSITION_Y = 3;
        public const int GRID_BLACK_HOLE_POSITION_Y = 21;
        public const int GRID_LANE_A_X_LEFT = 3;
        public const int GRID_LANE_A_X_RIGHT = 4;
        public const int GRID_LANE_B_X_LEFT = 14;
        public const int GRID_LANE_B_X_RIGHT = 15;
        public const int SIM_LANE_A_X_LEFT = 3000;
        /// <summary>
        /// Lane centres 3500 and 14500 are the centres of columns 3 and 14, the bridge columns used
        /// by the grid checks.
        /// </summary>
        public const int SIM_LANE_A_X_CENTER = 3500;
        public const int SIM_LANE_A_X_RIGHT = 4000;
        public const int SIM_LANE_B_X_LEFT = 14000;
        public const int SIM_LANE_B_X_CENTER = 14500;
        public const int SIM_LANE_B_X_RIGHT = 15000;
        public const int SIM_KING_TOWER_POSITION_Y = 3000;
        //Tower constants
        public const int GRID_TOWER_TEAM_0_Y = 6;
        public const int GRID_TOWER_TEAM_1_Y = 25;
        public const int SIM_TOWER_A_X = 3500;
        public const int SIM_TOWER_B_X = 14500;
        public const int SIM_TOWER_TEAM0_Y = 6500;
        public const int SIM_TOWER_TEAM1_Y = 25500;
        //Bridge constants
        public const int GRID_BRIDGE_WIDTH = 3;
        public const int SIM_BRIDGE_WIDTH = 3000;
        public const int SIM_BRIDGE_HALF_WIDTH = 1500;
        /// <summary>
        /// Bridge spans run two cells either side of each lane centre, giving 1500 to 5500 for
        /// bridge A and 12500 to 16500 for bridge B; InLane, ClampToBridges and GetRiverAvoidVector
        /// test against these spans, not SIM_BRIDGE_WIDTH.
        /// </summary>
        public const int SIM_BRIDGE_A_X_LEFT = SIM_LANE_A_X_CENTER - (2 * GRID_RESOLUTION);
        public const int SIM_BRIDGE_A_X_RIGHT = SIM_LANE_A_X_CENTER + (2 * GRID_RESOLUTION);
        public const int SIM_BRIDGE_B_X_LEFT = SIM_LANE_B_X_CENTER - (2 * GRID_RESOLUTION);
        public const int SIM_BRIDGE_B_X_RIGHT = SIM_LANE_B_X_CENTER + (2 * GRID_RESOLUTION);
        //River constants

        public const int GRID_RIVER_Y_BOTTOM = 15;
        /// <summary>
        /// The sim river band runs from 14500 to 17500, the centres of rows 14 and 17; tests
        /// against it are strict, so a point exactly on either edge is off the river.
        /// </summary>
        public const int SIM_RIVER_Y_BOTTOM = (14 * GRID_RESOLUTION) + GRID_HALF_RESOLUTION;
        public const int GRID_RIVER_Y_TOP = 16;
        public const int SIM_RIVER_Y_TOP = (17 * GRID_RESOLUTION) + GRID_HALF_RESOLUTION;

        //Spawn points
        public const int GRID_BRIDGE_A_X = 3;
        public const int GRID_BRIDGE_B_X = 14;

        //position names
        public const string POSITION_CENTER = "center";
        public const string POSITION_MAIN_TOWER = "maintower";
        public const string POSITION_BLACK_HOLE = "blackhole";

        //Deployment area
        const int PLAYER_NORMAL_Y = 15;
        const int PLAYER_EXPANDED_Y = 22;
        const int OPPONENT_NORMAL_Y = 17;
        const int OPPONENT_EXPANDED_Y = 10;

        /// <summary>
        /// Clamps to the inclusive range 0..18000 by 0..32000, so the far edge itself is kept,
        /// whereas InBounds treats 18000 or 32000 as outside.
        /// </summary>
        public static void ClampInBounds(ref int posX, ref int posY) {
            posX = Math.Max(Math.Min(posX, SIM_WIDTH), 0);
            posY = Math.Max(Math.Min(posY, SIM_HEIGHT), 0);
        }

        /// <summary>
        /// Any x below 9000 picks lane A's centre 3500; everything else, including exactly 9000,
        /// picks lane B's centre 14500.
        /// </summary>
        public static int GetClosestCenterLaneXOffset (int posX) {
            return posX < (SIM_HALF_WIDTH) ? SIM_LANE_A_X_CENTER : SIM_LANE_B_X_CENTER;
        }

        /// <summary>
        /// Clamps x into the bridge span on its half: x = 800 gives 1500, x = 7000 gives 5500, and
        /// x = 9000 falls to the B side and gives 12500.
        /// </summary>
        public static int GetClosestLaneXOffset (int posX) {
            return posX < (SIM_HALF_WIDTH) ? Math.Max(Math.Min(posX, SIM_BRIDGE_A_X_RIGHT), SIM_BRIDGE_A_X_LEFT) : Math.Max(Math.Min(posX, SIM_BRIDGE_B_X_RIGHT), SIM_BRIDGE_B_X_LEFT);
        }

        /// <summary>
        /// Splits at y = 16000 with strict comparisons, so a point exactly on the midline belongs
        /// to neither team's end.
        /// </summary>
        public static bool InDefensiveEnd (int team, int posX, int posY) {
            if (team == 0) {
                return posY < SIM_HALF_HEIGHT;
            } else {
                return posY > SIM_HALF_HEIGHT;
            }
        }

        /// <summary>
        /// Stops one and a half cells short of the enemy tower row centre: team 0 must be below
        /// 24000, team 1 above 8000.
        /// </summary>
        public static bool BeforeEnemyTowers (int team, int posX, int posY) {
            if (team == 0) {
                return posY < SIM_TOWER_TEAM1_Y - (3 * GRID_HALF_RESOLUTION);
            } else {
                return posY > SIM_TOWER_TEAM0_Y + (3 * GRID_HALF_RESOLUTION);
            }
        }

        /// <summary>
        /// True in the strip between the team's back edge and half a cell past its own tower
        /// centre: 0 &lt; y &lt; 7000 for team 0, 25000 &lt; y &lt; 32000 for team 1.
        /// </summary>
        public static bool BeforeAllyTowers (int team, int posX, int posY) {
            if (team == 0) {
                return posY > 0 && posY < SIM_TOWER_TEAM0_Y + (GRID_RESOLUTION/2);
            } else {
                return posY < SIM_HEIGHT && posY > SIM_TOWER_TEAM1_Y - (GRID_RESOLUTION/2);
            }
        }

        /// <summary>
        /// Open intervals, so x exactly 1500, 5500, 12500 or 16500 is not in a lane.
        /// </summary>
        public static bool InLane (int posX) {
            return (posX > SIM_BRIDGE_A_X_LEFT && posX < SIM_BRIDGE_A_X_RIGHT) || (posX > SIM_BRIDGE_B_X_LEFT && posX < SIM_BRIDGE_B_X_RIGHT);
        }

        /// <summary>
        /// A point is on the river only when strictly inside the 14500..17500 band and outside both
        /// bridge spans.
        /// </summary>
        public static bool OnRiver (int posX, int posY) {
            return !InLane(posX) && posY < SIM_RIVER_Y_TOP && posY > SIM_RIVER_Y_BOTTOM;
        }

        /// <summary>
        /// Acts only while posY is strictly inside the river band. Within a quarter cell (250
        /// units) of a bridge span, x is clamped onto the bridge and, if that moved it, y is pushed
        /// to the bank on the same side of the midline; a point already on the bridge is untouched.
        /// Elsewhere only y changes. Example: (5600, 15000) becomes (5500, 14500); (9000, 16500)
        /// with prevPosY 14000 becomes (9000, 14500).
        /// </summary>
        public static void ClampToBridges (ref int posX, ref int posY, int prevPosY) {
            if (posY < SIM_RIVER_Y_TOP && posY > SIM_RIVER_Y_BOTTOM) {
                if (posX >= (SIM_BRIDGE_A_X_LEFT - (GRID_RESOLUTION / 4)) && posX <= (SIM_BRIDGE_A_X_RIGHT + GRID_RESOLUTION / 4)) {
                    int posXclamp = Math.Max(Math.Min(posX, SIM_BRIDGE_A_X_RIGHT), SIM_BRIDGE_A_X_LEFT);
                    if (posX != posXclamp) {
                        posX = posXclamp;
                        if (posY > SIM_HALF_HEIGHT) {
                            posY = SIM_RIVER_Y_TOP;
                        } else {
                            posY = SIM_RIVER_Y_BOTTOM;
                        }
                    }
                } else if (posX >= (SIM_BRIDGE_B_X_LEFT - (GRID_RESOLUTION / 4)) && posX <= (SIM_BRIDGE_B_X_RIGHT + GRID_RESOLUTION / 4)) {
                    int posXclamp = Math.Max(Math.Min(posX, SIM_BRIDGE_B_X_RIGHT), SIM_BRIDGE_B_X_LEFT);
                    if (posX != posXclamp) {
                        posX = posXclamp;
                        if (posY > SIM_HALF_HEIGHT) {
                            posY = SIM_RIVER_Y_TOP;
                        } else {
                            posY = SIM_RIVER_Y_BOTTOM;
                        }
                    }
                } else {
                    // Uses the previous y, not the current one, so a unit that crossed the midline
                    // inside the river is returned to the bank it started from rather than the
                    // nearer one.
                    if (prevPosY < SIM_HALF_HEIGHT) {
                        posY = SIM_RIVER_Y_BOTTOM;
                    } else {
                        posY = SIM_RIVER_Y_TOP;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a sim-unit offset that would carry the point out of the river, or (0, 0) when x
        /// is inside a bridge span or y is outside the band. The x part is set only within 25 units
        /// outside a bridge edge and points back to that edge; the y part points to the bank on the
        /// point's side of the midline. Example: (9000, 15000) gives (0, -500); (1490, 16200) gives
        /// (10, 1300).
        /// </summary>
        public static IntVector2 GetRiverAvoidVector (int posX, int posY, int radius) {
            int deltaX = 0;
            int deltaY = 0;
            if (!InLane(posX)) {
                if (posY < SIM_RIVER_Y_TOP && posY > SIM_RIVER_Y_BOTTOM) {
                    if (posX < SIM_BRIDGE_A_X_LEFT && posX > SIM_BRIDGE_A_X_LEFT - 25) {
                        deltaX = SIM_BRIDGE_A_X_LEFT - posX;
                    } else if (posX < SIM_BRIDGE_A_X_RIGHT + 25 && posX > SIM_BRIDGE_A_X_RIGHT) {
                        deltaX = SIM_BRIDGE_A_X_RIGHT - posX;
                    } else if (posX < SIM_BRIDGE_B_X_LEFT && posX > SIM_BRIDGE_B_X_LEFT - 25) {
                        deltaX = SIM_BRIDGE_B_X_LEFT - posX;
                    } else if (posX < SIM_BRIDGE_B_X_RIGHT + 25 && posX > SIM_BRIDGE_B_X_RIGHT) {
                        deltaX = SIM_BRIDGE_B_X_RIGHT - posX;
                    }
                }
                // y exactly 16000 goes to the top bank because only the second test is inclusive.
                if (posY > SIM_RIVER_Y_BOTTOM && posY < SIM_HALF_HEIGHT) {
                    deltaY = SIM_RIVER_Y_BOTTOM - posY;
                } else if (posY < SIM_RIVER_Y_TOP && posY >= SIM_HALF_HEIGHT) {
                    deltaY = SIM_RIVER_Y_TOP - posY;
                }
            }
            return new IntVector2(deltaX, deltaY);
        }

        /// <summary>
        /// Converts a sim position to a cell index by removing the half-cell offset and dividing:
        /// 3500 and 3999 both give 3. Integer division truncates toward zero, so everything from 0
        /// to 1499 lands in cell 0.
        /// </summary>
        public static IntVector2 GridToSnap (IntVector2 gridPoint) {
            int snapX = (gridPoint.X - GRID_HALF_RESOLUTION) / GRID_RESOLUTION;
            int snapY = (gridPoint.Y - GRID_HALF_RESOLUTION) / GRID_RESOLUTION;
            return new IntVector2(snapX, snapY);
        }

        /// <summary>
        /// Returns the centre of a whole cell in sim units, so cell 3 gives 3500; GridToSnap of the
        /// result gives the cell back.
        /// </summary>
        public static IntVector2 SnapToGrid (IntVector2 snapPoint) {
            int gridX = (snapPoint.X * GRID_RESOLUTION) + GRID_HALF_RESOLUTION;
            int gridY = (snapPoint.Y * GRID_RESOLUTION) + GRID_HALF_RESOLUTION;
            return new IntVector2(gridX, gridY);
        }

        /// <summary>
        /// Named labels replace the position with a fixed cell on centre column 9: "center" row 16,
        /// "maintower" row 3, "blackhole" row 21; any other label, including null, returns the
        /// position unchanged.
        /// </summary>
        public static IntVector2 OverrideSnap (IntVector2 position, string snapLabel) {
            switch (snapLabel) {
                case POSITION_CENTER:
                    return new IntVector2 (GRID_HALF_WIDTH, GRID_HALF_HEIGHT);
                case POSITION_MAIN_TOWER:
                    return new IntVector2 (GRID_HALF_WIDTH, GRID_KING_TOWER_POSITION_Y);
                case POSITION_BLACK_HOLE:
                    return new IntVector2 (GRID_HALF_WIDTH, GRID_BLACK_HOLE_POSITION_Y);
                default:
                    return position;
            }
        }

        private const int SNAP_RESOLUTION = 32; //32 x 32 Snap resolution

        /// <summary>
        /// Building positions that CheckBuildingInterference compares with grid-cell arguments;
        /// duplicates are kept and the whole list is scanned on every call.
        /// </summary>
        private List<IntVector2> _occupiedCoords = new List<IntVector2>();
        
        public void AddBuildingToOccupied (IntVector2 pos) {
            _occupiedCoords.Add(pos);
        }

        public void RemoveBuildingFromOccupied(IntVector2 pos) {
            // List.Remove drops only the first equal entry, so a position added twice stays
            // occupied until removed twice.
            _occupiedCoords.Remove(pos);
        }

        public bool InBounds(IntVector2 p) {
            return InBounds(p.X, p.Y);
        }

        /// <summary>
        /// Tests sim-unit ranges, 0..17999 by 0..31999, despite the grid-style parameter names.
        /// </summary>
        public bool InBounds(int gridX, int gridY) {
            return gridX >= 0 && gridX < SIM_WIDTH && gridY >= 0 && gridY < SIM_HEIGHT;
        }

        /// <summary>
        /// Clears only the static reference; this instance's occupied list is left as it is.
        /// </summary>
        public void CleanUp() {
            Instance = null;
        }

        /// <summary>
        /// Spiral search around (x, y) returning the first cell CheckValidGrid accepts. The walk
        /// traces diamonds of growing Manhattan radius: starting one row below the centre, it steps
        /// diagonally through four directions and, on closing a ring, drops one more row to begin
        /// the next. Radius 1 tests (x, y-1), (x-1, y), (x, y+1), (x+1, y); radius 2 starts at (x,
        /// y-2). After GRID_RESOLUTION (1000) tests with no pass, the last cell reached is returned
        /// without a check.
        /// </summary>
        private IntVector2 FindNearestValidPoint(int x, int y, int slot, int cardType, int objective, bool disregardTeam = false) {
            if (CheckValidGrid(x, y, slot, cardType, objective, disregardTeam)) return new IntVector2(x, y);

            //Direction Enum
            int direction = 0;

            // On row 0 the first step goes to x-1 instead, and on column 0 to y+1; column 0 wins
            // when both hold.
            if (y == 0) direction = 1;
            if (x == 0) direction = 2;

            //Generate spiral that looks for valid
            int n_x = x;
            int n_y = y;
            //First move to the non occupied square (1 square offset)
            if (direction == 0) { n_y--; }
            if (direction == 1) { n_x--; }
            if (direction == 2) { n_y++; }
            if (direction == 3) { n_x++; }

            for (int count = 0; count < GRID_RESOLUTION; count++) {
                //Break when we find enough space for the card
                if (CheckValidGrid(n_x, n_y, slot, cardType, objective, disregardTeam)) {
                    return new IntVector2(n_x, n_y);
                }

                //Rotate in spiral.
                switch (direction) {
                    // Each case takes one diagonal step and turns when the walk regains the
                    // centre's row or column, which is a corner of the diamond.
                    case 0:
                        n_x = n_x - 1;
                        n_y = n_y + 1;
                        if (n_y == y) {
                            direction = 1;
                        }
                        break;
                    case 1:
                        n_x = n_x + 1;
                        n_y = n_y + 1;
                        if (n_x == x) {
                            direction = 2;
                        }
                        break;
                    case 2:
                        n_x = n_x + 1;
                        n_y = n_y - 1;
                        if (n_y == y) {
                            direction = 3;
                        }
                        break;
                    case 3:
                        n_x = n_x - 1;
                        n_y = n_y - 1;
                        if (n_x == x) {
                            direction = 0;
                            // Having returned to the ring's starting corner, step one more row
                            // down so the next ring is one cell larger.
                            n_y -= 1;
                        }
                        break;
                }
            }

            return new IntVector2(n_x, n_y);
        }

        /// <summary>
        /// Sim-unit version of the objective caps in SnapIntoBounds. The margin (1 - cardType) *
        /// 1000 is one cell for cardType 0 and nothing for cardType 1. Objective 3 allows y up to
        /// 22000 - margin everywhere, objectives 1 and 2 allow that on one half only, and the
        /// default caps y at 15000 - margin. Example: team 1, cardType 0, default objective, y
        /// 12000 mirrors to 20000, caps to 14000 and returns as 18000.
        /// </summary>
        public static void ClampInSpawnableArea(ref int posX, ref int posY, int team, int cardType, int objective) {
            if (team == 1) {
                posX = SIM_WIDTH - posX;
                posY = SIM_HEIGHT - posY;
            }
            switch (objective) {
                case 1:
                    if (posX < SIM_HALF_WIDTH) {
                        if (posY > (PLAYER_EXPANDED_Y * GRID_RESOLUTION) - ((1 - cardType) * GRID_RESOLUTION)) {
                            posY = (PLAYER_EXPANDED_Y * GRID_RESOLUTION) - ((1 - cardType) * GRID_RESOLUTION);
                        }
                    } else {
                        // Past the expanded limit on the right half, the point moves across to x =
                        // 9000 - margin at the expanded row: cardType 0 at (12000, 23000) becomes
                        // (8000, 21000); between the two limits only y is capped.
                        if (posY > (PLAYER_EXPANDED_Y * GRID_RESOLUTION) - ((1 - cardType) * GRID_RESOLUTION)) {
                            posY = (PLAYER_EXPANDED_Y * GRID_RESOLUTION) - ((1 - cardType) * GRID_RESOLUTION);
                            posX = SIM_HALF_WIDTH - ((1 - cardType) * GRID_RESOLUTION);
                        } else if (posY > SIM_LANE_B_X_RIGHT - ((1 - cardType) * GRID_RESOLUTION)) {
                            posY = SIM_LANE_B_X_RIGHT - ((1 - cardType) * GRID_RESOLUTION);
                        }
                    }
                    break;
                case 2:
                    if (posX < SIM_HALF_WIDTH) {
                        if (posY > (PLAYER_EXPANDED_Y * GRID_RESOLUTION) - ((1 - cardType) * GRID_RESOLUTION)) {
                            posY = (PLAYER_EXPANDED_Y * GRID_RESOLUTION) - ((1 - cardType) * GRID_RESOLUTION);
                            // Mirror of objective 1: past the expanded row, the left half jumps
                            // right to x = 9000 + cardType * 1000.
                            posX = SIM_HALF_WIDTH + ((cardType) * GRID_RESOLUTION);
                        } else if (posY > SIM_LANE_B_X_RIGHT - ((1 - cardType) * GRID_RESOLUTION)) {
                            posY = SIM_LANE_B_X_RIGHT - ((1 - cardType) * GRID_RESOLUTION);
                        }
                    } else {
                        if (posY > (PLAYER_EXPANDED_Y * GRID_RESOLUTION) - ((1 - cardType) * GRID_RESOLUTION)) {
                            posY = (PLAYER_EXPANDED_Y * GRID_RESOLUTION) - ((1 - cardType) * GRID_RESOLUTION);
                        }
                    }
                    break;
                case 3: //Center
                    if (posY > (PLAYER_EXPANDED_Y * GRID_RESOLUTION) - ((1 - cardType) * GRID_RESOLUTION)) {
                        posY = (PLAYER_EXPANDED_Y * GRID_RESOLUTION) - ((1 - cardType) * GRID_RESOLUTION);
                    }
                    break;
                default:
                    if (posY > SIM_LANE_B_X_RIGHT - ((1 - cardType) * GRID_RESOLUTION)) {
                        posY = SIM_LANE_B_X_RIGHT - ((1 - cardType) * GRID_RESOLUTION);
                    }
                    break;
            }
            if (team == 1) {
                posX = SIM_WIDTH - posX;
                posY = SIM_HEIGHT - posY;
            }
        }

        /// <summary>
        /// Two-stage placement in grid cells: a cell outside the region is first snapped into the
        /// spawn area, then only king tower or building interference triggers the spiral search.
        /// Example: team 0, cardType 0, default objective, (10, 20) snaps to (10, 14); if a
        /// building blocks (10, 14) the search starts from there.
        /// </summary>
        public IntVector2 SnapInSpawnableArea(int x, int y, int slot, int cardType, int objective, bool disregardTeam = false) {
            if (!IsInBounds(x, y, slot, cardType, objective, disregardTeam)) {
                IntVector2 e = SnapIntoBounds(x, y, slot, cardType, objective, disregardTeam);
                x = e.X;
                y = e.Y;
            }

            if (CheckKingTowerInterference(x, y, slot, cardType) || CheckBuildingInterference(x, y, cardType)) {
                IntVector2 fvp = FindNearestValidPoint(x, y, slot, cardType, objective, disregardTeam);
                x = fvp.X;
                y = fvp.Y;
            }
            return new IntVector2(x, y);
        }

        /// <summary>
        /// Pulls a grid cell toward a placeable one without checking towers or buildings. Types 2
        /// and above only stay on the 18 by 32 grid. Smaller types keep cardType cells from the low
        /// edges and the right edge, move river rows off bridge columns 3 and 14 (row 15 to 14, row
        /// 16 to 17), then cap the row to the team's spawn region; the caps 21 - cardType and 14 -
        /// cardType are the highest rows IsInSpawnArea accepts.
        /// </summary>
        private IntVector2 SnapIntoBounds(int x, int y, int slot, int cardType, int objective, bool disregardTeam = false) {
            //AOE cards can be cast anywhere
            if (cardType >= 2) { // From 2-4 in radius
                // x at 17 or beyond becomes 17 and y at 32 or beyond becomes 31, so the result is
                // always on the grid.
                if (x < 0) x = 0; if (x >= GRID_WIDTH - 1) x = GRID_WIDTH - 1; if (y < 0) y = 0; if (y >= GRID_HEIGHT) y = GRID_HEIGHT - 1;
                return new IntVector2(x, y);
            } else {
                if (x <= cardType) x = cardType;
                if (y <= cardType) y = cardType;
                if (x > GRID_WIDTH - 1 - cardType) x = GRID_WIDTH - 1 - cardType;
                //Avoids placing building on free roam section.
                if (y == GRID_RIVER_Y_BOTTOM) if (x != GRID_BRIDGE_A_X && x != GRID_BRIDGE_B_X) y = GRID_RIVER_Y_BOTTOM - 1;
                if (y == GRID_RIVER_Y_TOP) if (x != GRID_BRIDGE_A_X && x != GRID_BRIDGE_B_X) y = 17; //Second River tile straight across on the bridge
                if (y >= GRID_HEIGHT) y = GRID_HEIGHT - 1;
                //Now lets snap into the summoning radius
                if (!disregardTeam) {
                    // Mirror team 1's cell into team 0's frame so one set of row caps serves both
                    // sides; the mirror is undone after the switch.
                    if (AISystem.SlotToTeam(slot) == 1) {
                        x = (GRID_WIDTH - 1) - x;
                        y = (GRID_HEIGHT - 1) - y;
                    }
                    switch (objective) {
                        case 1:
                            if (x < GRID_HALF_WIDTH) {
                                if (y > GRID_BLACK_HOLE_POSITION_Y - cardType) {
                                    y = GRID_BLACK_HOLE_POSITION_Y - cardType;
                                }
                            } else {
                                if (y > GRID_BLACK_HOLE_POSITION_Y - cardType) {
                                    y = GRID_BLACK_HOLE_POSITION_Y - cardType;
                                    // Past the expanded row on the right half, the cell moves to
                                    // column 8 - cardType: team 0, cardType 1, (12, 25) becomes
                                    // (7, 20).
                                    x = (GRID_HALF_WIDTH-1) - cardType;
                                } else if (y > 14 - cardType) {
                                    y = 14 - cardType;
                                }
                            }
                            break;
                        case 2:
                            if (x < GRID_HALF_WIDTH) {
                                if (y > GRID_BLACK_HOLE_POSITION_Y - cardType) {
                                    y = GRID_BLACK_HOLE_POSITION_Y - cardType;
                                    x = (GRID_HALF_WIDTH) + cardType;
                                } else if (y > 14 - cardType) {
                                    y = 14 - cardType;
                                }
                            } else {
                                if (y > GRID_BLACK_HOLE_POSITION_Y - cardType) {
                                    y = GRID_BLACK_HOLE_POSITION_Y - cardType;
                                }
                            }
                            break;
                        case 3: //Center
                            if (y > GRID_BLACK_HOLE_POSITION_Y - cardType) {
                                y = GRID_BLACK_HOLE_POSITION_Y - cardType;
                            }
                            break;
                        default:
                            if (y > 14 - cardType) {
                                y = 14 - cardType;
                            }
                            break;
                    }
                    if (AISystem.SlotToTeam(slot) == 1) {
                        x = (GRID_WIDTH - 1) - x;
                        y = (GRID_HEIGHT - 1) - y;
                    }
                }
            }
            return new IntVector2(x, y);
        }

        /// <summary>
        /// Full validity test for one grid cell, ordered from cheap bounds checks to the list scan.
        /// Types 2 and above are accepted anywhere on the grid before any other test; off-grid they
        /// fall through and fail the margin check. Smaller types must keep cardType cells from
        /// every edge, avoid river rows 15 and 16 except on columns 3 and 14, avoid the king tower
        /// zone, lie in the spawn area and keep clear of buildings.
        /// </summary>
        private bool CheckValidGrid(int x, int y, int slot, int cardType, int objective, bool disregardTeam = false) {
            //Cheeky cheeky; AOE cards can be cast anywhere! (Or drag)
            if (cardType >= 2) { // From 2-4 in radius
                if (x >= 0 && y >= 0 && x < GRID_WIDTH && y < GRID_HEIGHT) { return true; }
            }

            if (x < cardType || y < cardType || x >= GRID_WIDTH - cardType || y >= GRID_HEIGHT - cardType) {
                return false;
            }
            //Avoids placing building on free roam section.
            if (y >= GRID_RIVER_Y_BOTTOM && y <= GRID_RIVER_Y_TOP) {
                if (x != GRID_BRIDGE_A_X && x != GRID_BRIDGE_B_X) return false;
            }

            if (CheckKingTowerInterference(x, y, slot, cardType)) {
                return false;
            }

            if (!IsInSpawnArea(x, y, slot, cardType, objective, disregardTeam)) {
                return false;
            }

            if (CheckBuildingInterference(x, y, cardType)) {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Bounds plus spawn area only; SnapInSpawnableArea uses it to decide whether
        /// SnapIntoBounds runs, leaving tower and building checks to the later step.
        /// </summary>
        private bool IsInBounds(int x, int y, int slot, int cardType, int objective, bool disregardTeam = false) {
            if (cardType >= 2) { // From 2-4 in radius
                if (x < 0 || y < 0 || x >= GRID_WIDTH || y >= GRID_HEIGHT) { return false; }
            } else if (x < cardType || y < cardType || x >= GRID_WIDTH - cardType || y >= GRID_HEIGHT - cardType) { return false; }
            return IsInSpawnArea(x, y, slot, cardType, objective, disregardTeam);
        }

        /// <summary>
        /// Reports whether a cell lies in the blocked zone around the team's king tower, after
        /// mirroring team 1 into team 0's frame. Types 2 and above are never blocked. Type 1 is
        /// blocked on rows up to 5 at columns 6 to 11. Other types are blocked at columns 7 to 10
        /// on rows 2, 3 and 4; row 1 and all other cells pass.
        /// </summary>
        private bool CheckKingTowerInterference(int x, int y, int slot, int cardType) {
            if (AISystem.SlotToTeam(slot) == 1) {
                x = (GRID_WIDTH - 1) - x;
                y = (GRID_HEIGHT - 1) - y;
            }
            //permit AOE cards
            if (cardType >= 2) { return false; }
            if (cardType == 1) { 
                if (y <= GRID_KING_TOWER_POSITION_Y + 2) {
                    if (x > 5 && x < GRID_HALF_WIDTH) {
                        return true;
                    }
                    if (x < GRID_WIDTH - 6 && x >= GRID_HALF_WIDTH) {
                        return true;
                    }
                }
            } else {
                if (y == GRID_KING_TOWER_POSITION_Y - 2) {
                    // The column bounds reuse GRID_TOWER_TEAM_0_Y + 1 (7) and OPPONENT_EXPANDED_Y
                    // (10) as plain numbers, giving columns 7 to 10.
                    if (x >= GRID_TOWER_TEAM_0_Y + 1 && x <= OPPONENT_EXPANDED_Y) { // side line
                        return false; 
                    }
                }
                if (y >= GRID_KING_TOWER_POSITION_Y - 1 && y <= GRID_KING_TOWER_POSITION_Y) {
                    if (x >= GRID_TOWER_TEAM_0_Y + 1 && x <= OPPONENT_EXPANDED_Y) { // side line
                        // If its the way its in the safe zone
                        if (x < GRID_HALF_WIDTH) { // Left side of King Tower
                            return true; //If the sprite cannot be placed, it is on the safe zone
                        } else {
                            return true; //If the sprite cannot be placed, it is on the safe zone 
                        }
                    }
                } else if(y == GRID_KING_TOWER_POSITION_Y + 1) {
                    if (x >= GRID_TOWER_TEAM_0_Y + 1 && x <= OPPONENT_EXPANDED_Y) { // side line
                        return true; //If the sprite cannot be placed, it is on the safe zone
                    }
                }
            }
            return false; //it can be placed
        }

        /// <summary>
        /// Treats each building as blocking a square: a cell is blocked when it lies within 1 +
        /// cardType cells of a building on both axes. A building at (5, 5) blocks columns and rows
        /// 4 to 6 for cardType 0, and 3 to 7 for cardType 1. An empty list never blocks, and larger
        /// card types are not exempt, so SnapInSpawnableArea can still search for them.
        /// </summary>
        public bool CheckBuildingInterference(int x, int y, int cardType) {
            for (int i = 0; i < _occupiedCoords.Count; i++) {
                if (Math.Abs(_occupiedCoords[i].X - x) < 2 + cardType) {
                    if (Math.Abs(_occupiedCoords[i].Y - y) < 2 + cardType) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The river and top-edge rules apply to every call; with disregardTeam the cell then
        /// passes. Otherwise team 1 is mirrored and the row is tested against the objective: below
        /// 22 - cardType on an expanded side, below 15 - cardType on a normal side. Objective 1
        /// expands the left half, 2 the right, 3 both, any other value neither. Example: team 1,
        /// cardType 0, default objective, row 20 mirrors to 11 and passes.
        /// </summary>
        private bool IsInSpawnArea(int x, int y, int slot, int cardType, int objective, bool disregardTeam = false) {
            if (y >= GRID_RIVER_Y_BOTTOM && y <= GRID_RIVER_Y_TOP) {
                if (x != GRID_BRIDGE_A_X && x != GRID_BRIDGE_B_X) return false;
            }
            if (y >= GRID_HEIGHT) return false;
            if (!disregardTeam) {
                if (AISystem.SlotToTeam(slot) == 1) {
                    x = (GRID_WIDTH - 1) - x;
                    y = (GRID_HEIGHT - 1) - y;
                }
                switch (objective) {
                    case 1:
                        if (x < GRID_HALF_WIDTH) {
                            if (y < PLAYER_EXPANDED_Y - cardType) { return true; }
                        } else {
                            if (y < PLAYER_NORMAL_Y - cardType) { return true; }
                        }
                        break;
                    case 2:
                        if (x < GRID_HALF_WIDTH) {
                            if (y < PLAYER_NORMAL_Y - cardType) { return true; }
                        } else {
                            if (y < PLAYER_EXPANDED_Y - cardType) { return true; }
                        }
                        break;
                    case 3: //Center
                        if (y < PLAYER_EXPANDED_Y - cardType) { return true; }
                        break;
                    default:
                        if (y < PLAYER_NORMAL_Y - cardType) { return true; }
                        break;
                }
                return false;
            } else {
                return true;
            }
        }
    }
}
