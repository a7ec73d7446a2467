/*
 * Traces the outer border of the covered cells in a two-dimensional bool map and places fence
 * lanes and pillars along it, reusing pooled components. PositionFence first picks the gate cell.
 * It then walks the border from the corner with the highest indices, and at each step it checks
 * the neighbouring cells, picks a pillar type and a move, and places one lane and one pillar.
 * GetNewComponent hands out pool components in order by index and creates new ones when the pool
 * runs short; ClearUnused destroys any left over after the walk.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace PELSALIA.AoK
{
    public class FencePositioner
    {
        /// <summary>
        /// The gate goes in the second-to-last column of dimension 0; for a map 6 cells wide that
        /// is column 4.
        /// </summary>
        private const int gateOffset = 2;
        private int gatePosX;
        private int gatePosY;

        private const  int gateFocusOffset = 5;

        private readonly List<FenceComponent> spawnedFenceRefs;
        private readonly FenceComponent prefab;
        private readonly Action<IntVector2> clickCallback;

        private readonly int gridSize;

        /// <summary>
        /// Starts off the map at (-100,-100) and keeps its last value until a gate is placed; it is
        /// not reset between PositionFence calls.
        /// </summary>
        private UnityEngine.Vector3 gateFocusPosition = new UnityEngine.Vector3(-100,-100);

        public UnityEngine.Vector3 GateFocusPosition => gateFocusPosition;

        public FencePositioner(List<FenceComponent> spawnPool, FenceComponent prefab, int gridSize, Action<IntVector2> clickCallback)
        {
            this.gridSize = gridSize;
            this.spawnedFenceRefs = spawnPool;
            this.prefab = prefab;
            this.clickCallback = clickCallback;
        }

        /// <summary>
        /// Counts the pool components handed out during the current walk, and also serves as the
        /// step limit.
        /// </summary>
        private int                                  index;
        private bool[,]                              expansionMap;

        public void PositionFence(bool[,] data)
        {
            this.expansionMap = data;
            this.index = 0;

            // Dimension 0 must be at least 2, or this index is negative and the lookup below
            // throws. gatePosY becomes the lowest covered row in that column; if no cell there is
            // covered, it keeps its previous value.
            gatePosX = data.GetLength(0) - gateOffset;

            for (int i = 0, length = data.GetLength(1); i < length; i++)
            {
                if (data[gatePosX, i])
                {
                    gatePosY = i;
                    break;
                }
            }

            IntVector2 start = new IntVector2((data.GetLength(0) - 1), data.GetLength(1) - 1);

            IntVector2 currentPos = start;

            IntVector2 targetPos = start;

            // The direction is the side the fence faces, and movement runs along its local right:
            // facing Up (+x), the walk steps toward -y.
            MoveDirection direction = MoveDirection.Up;

            // The loop ends only once the walk is back on the start cell facing Up, which closes
            // the outline.
            do
            {
                // Each step uses two components, so this stops the walk after 51 steps and returns
                // before ClearUnused.
                if (index > 100)
                {
                    GGLog.LogError("Fence positioner could not completed, can't find a way", LogMessageType.Expansion);
                    return;
                }

                MoveDirection newDirection;

                FenceType type;

                // Example: start at (1,1) facing Up in a fully covered 2x2 map. The forward-right
                // cell (2,0) is off the map but the right cell (1,0) is covered, so the walk moves
                // to (1,0) with a straight pillar. At (1,0) neither check hits, so it turns in
                // place to face Right and places an outer pillar.
                switch (CalculateSituation(currentPos, direction))
                {
                    case TileSituation.TopRight:
                        newDirection = Turn(direction, false);
                        targetPos += ToPos(direction) + ToPos(LocalRight(direction));
                        type = FenceType.InnerPillar;
                        break;
                    case TileSituation.Right:
                        newDirection = direction;
                        targetPos += ToPos(LocalRight(direction));
                        type = FenceType.Pillar;
                        break;
                    default:
                        newDirection = Turn(direction, true);
                        targetPos = currentPos;
                        type = FenceType.OuterPillar;
                        break;
                }

                AddFence(direction, currentPos);
                AddPillar(type, direction, currentPos);

                currentPos = targetPos;
                direction = newDirection;

            } while (currentPos != start || direction != MoveDirection.Up);

            ClearUnused();
        }

        private TileSituation CalculateSituation(IntVector2 current, MoveDirection direction)
        {
            MoveDirection localRight = LocalRight(direction);

            IntVector2 pos = current + ToPos(localRight) + ToPos(direction);

            if (IsTileCovered(pos))
            {
                return TileSituation.TopRight;
            }

            pos = current + ToPos(localRight);

            return IsTileCovered(pos) ? TileSituation.Right : TileSituation.Turn;
        }

        /// <summary>
        /// Cells outside the map count as uncovered, so the edge of the map acts as a border.
        /// </summary>
        private bool IsTileCovered(IntVector2 pos)
        {
            if (pos.x < 0 || pos.x >= expansionMap.GetLength(0))
            {
                return false;
            }

            if (pos.y < 0 || pos.y >= expansionMap.GetLength(1))
            {
                return false;
            }

            return expansionMap[pos.x, pos.y];
        }

        private void AddFence(MoveDirection oldDir, IntVector2 oldPos)
        {
            FenceComponent component = GetNewComponent();

            FenceType type = FenceType.Lane;

            // The gate takes the place of the lane placed while facing Right on the gate cell; its
            // focus point is the component position shifted by gateFocusOffset along x.
            if (oldDir == MoveDirection.Right && oldPos.x == gatePosX && oldPos.y == gatePosY)
            {
                type = FenceType.Gate;
            }
            
            component.Setup(type, ToGroundDir(oldDir), oldPos);
            if (type == FenceType.Gate)
            {
                gateFocusPosition = component.position;
                gateFocusPosition.x += gateFocusOffset; 
            }
            
        }

        private void AddPillar(FenceType type, MoveDirection oldDir, IntVector2 oldPos)
        {
            FenceComponent component = GetNewComponent();

            // A pillar faces one quarter turn clockwise from the lane on the same cell.
            oldDir = Turn(oldDir, true);

            component.Setup(type, ToGroundDir(oldDir), oldPos);
        }

        private FenceComponent GetNewComponent()
        {
            // ComponentSetup runs only on a newly created instance; reused pool entries keep that
            // setup and are changed only through Setup.
            if (spawnedFenceRefs.Count == index)
            {
                FenceComponent component = Object.Instantiate(prefab);
                component.ComponentSetup(gridSize, clickCallback);
                spawnedFenceRefs.Add(component);
            }

            FenceComponent usedComponent = spawnedFenceRefs[index++];

            return usedComponent;
        }

        private void ClearUnused()
        {
            // Runs from the end so that RemoveAt never shifts an entry still to be visited.
            for (int i = spawnedFenceRefs.Count - 1; i >= index; i--)
            {
                Object.Destroy(spawnedFenceRefs[i].gameObject);
                spawnedFenceRefs.RemoveAt(i);
            }
        }

        /// <summary>
        /// Moves to the next value in enum order and wraps Left back to Up, the same as a clockwise
        /// Turn.
        /// </summary>
        private static MoveDirection LocalRight(MoveDirection current)
        {
            int newIndex = (int)current + 1;

            if (newIndex == 4)
            {
                newIndex = 0;
            }

            return (MoveDirection)newIndex;
        }

        /// <summary>
        /// Up and Down move along x and Left and Right along y; Right steps toward lower y.
        /// </summary>
        private static IntVector2 ToPos(MoveDirection direction)
        {
            switch (direction)
            {
                case MoveDirection.Up:
                    return new IntVector2(1, 0);
                case MoveDirection.Down:
                    return new IntVector2(-1, 0);
                case MoveDirection.Left:
                    return new IntVector2(0, 1);
                case MoveDirection.Right:
                    return new IntVector2(0, -1);
                default:
                    return IntVector2.zero;
            }
        }

        private static MoveDirection Turn(MoveDirection direction, bool clockwise)
        {
            int newIndex = (int)direction;

            newIndex = (clockwise ? newIndex + 1 : newIndex - 1);

            if (newIndex == 4)
            {
                newIndex = 0;
            }
            else if (newIndex == -1)
            {
                newIndex = (int)MoveDirection.Left;
            }

            return (MoveDirection)newIndex;
        }

        private static GroundDirection ToGroundDir(MoveDirection dir)
        {
            GroundDirection result = GroundDirection.North;

            switch (dir)
            {
                case MoveDirection.Up:
                    result = GroundDirection.North;
                    break;
                case MoveDirection.Left:
                    result = GroundDirection.West;
                    break;
                case MoveDirection.Down:
                    result = GroundDirection.South;
                    break;
                case MoveDirection.Right:
                    result = GroundDirection.East;
                    break;
            }

            return result;
        }

        private enum MoveDirection
        {
            Up,
            Right,
            Down,
            Left
        }

        private enum TileSituation
        {
            TopRight,
            Right,
            Turn,
        }
    }
}
