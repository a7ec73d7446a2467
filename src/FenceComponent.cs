/*
 * Places one fence piece, pillar or gate on the isometric farm grid and forwards taps on it as
 * tile coordinates. ComponentSetup has to run first, because it stores the grid size used by the
 * placement math and creates the input handler the pointer callbacks use. Setup then computes the
 * iso position and size from the direction and tile. It also picks the collider and sprite setup
 * from config by fence type and direction, and records Type, Direction and Position. AdjustVisual
 * later swaps the fence sprite for a level and asset name, based on the recorded Type and
 * Direction.
 */
using System;
using System.Diagnostics;
using IsoTools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using Debug = UnityEngine.Debug;

namespace PELSALIA.AoK
{
    public sealed class FenceComponent : IsoObject, IPointerDownHandler, IPointerUpHandler
    {
        [Header("Renderer")]
        [SerializeField]
        private SpriteRenderer dirtRenderer;

        [SerializeField]
        private SpriteRenderer fenceRenderer;

        [SerializeField]
        private SortingGroup sortingGroupDirt;

        [SerializeField]
        private SortingGroup sortingGroupFence;

        [SerializeField]
        private FenceColliderWidget fenceCollider;

        [SerializeField]
        private FenceSetupConfiguration config;

        public FenceType Type
        {
            get;
            private set;
        }

        public GroundDirection Direction
        {
            get;
            private set;
        }

        private IntVector2 Position { get; set; }


        private IsoInputHandler inputHandler;

        private Action<IntVector2> clickCallback;

        /// <summary>
        /// Tiles per cell edge; the placement formulas multiply tile positions by it, so it stays 0
        /// until ComponentSetup runs.
        /// </summary>
        private int GridSize;

        public void ComponentSetup(int gridSize, Action<IntVector2> clickCallback)
        {
            GridSize = gridSize;
            this.clickCallback = clickCallback;
            inputHandler = new IsoInputHandler(StartCoroutine, StopCoroutine)
            {
                TapAction = OnComponentClicked
            };
        }

        public void Setup(FenceType fenceType, GroundDirection direction, IntVector2 tilePositon)
        {
            SetupTransform(fenceType, direction, tilePositon);
            // The config entry is picked by the requested type before any gate downgrade, so a
            // gate keeps the gate collider and sprite placement even when it is recorded as a
            // Lane.
            var fenceSetupList = config.Dict[(int)fenceType];
            SetupCollider(fenceSetupList.ColliderSetup, direction);
            // When the fence style supports no gate, the type becomes Lane for the dirt setup and
            // for the stored Type that AdjustVisual later uses.
            if (fenceType == FenceType.Gate && !config.FenceSupportsGate)
            {
                fenceType = FenceType.Lane;
            }
            var fenceSetup = fenceSetupList.List[(int)direction];
            // The fence sprite uses sorting order 30, above the dirt at 10.
            SetupSpriteRenderer(fenceRenderer, fenceSetup.Fence, sortingGroupFence, 30);
            if (dirtRenderer != null)
            {
                SetupDirtRenderer(fenceType, direction, fenceSetup.Dirt);
            }

            this.Type = fenceType;
            this.Direction = direction;
            this.Position = tilePositon;
        }

        private void SetupDirtRenderer(FenceType fenceType, GroundDirection direction, FenceSpriteSetup setup)
        {
            // Pillars get no dirt patch at all.
            if (fenceType == FenceType.InnerPillar || fenceType == FenceType.Pillar)
            {
                dirtRenderer.enabled = false;
                return;
            }

            dirtRenderer.enabled = true;
            // Only Gate and Lane load a direction-based dirt sprite; the remaining types keep
            // whatever sprite the renderer already has, and all of them get the configured
            // position, flip and order.
            bool isFence = fenceType != FenceType.Gate && fenceType != FenceType.Lane;
            if (!isFence)
            {
                var sprite = direction.GetDirtSprite(false);
                dirtRenderer.SetSpriteAsync(sprite, null);
            }

            SetupSpriteRenderer(dirtRenderer, setup, sortingGroupDirt, 10);
        }

        private static void SetupSpriteRenderer(SpriteRenderer spriteRenderer, FenceSpriteSetup setup, SortingGroup sortingGroup, int sortLayer)
        {
            spriteRenderer.transform.localPosition = setup.LocalPosition;
            spriteRenderer.flipX = setup.FlipX;
            spriteRenderer.flipY = setup.FlipY;
            spriteRenderer.sortingOrder = sortLayer;
            sortingGroup.sortingOrder = sortLayer;
        }

        private void SetupTransform(FenceType fenceType, GroundDirection direction, IntVector2 tilePositon)
        {
            if (fenceType == FenceType.Lane || fenceType == FenceType.Gate)
            {
                SetupTranformFence(direction, tilePositon);
            }
            else
            {
                SetupTranformPillar(direction, tilePositon, fenceType);
            }
        }

        /// <summary>
        /// A fence piece covers GridSize - 1 tiles along one edge of its cell. Example with
        /// GridSize 3, West at tile (2,1): pos becomes (1 + 6, 3 + 3) = (7, 6) plus farm origin and
        /// FenceOffset, and size becomes (2, 1, 1).
        /// </summary>
        private void SetupTranformFence(GroundDirection direction, IntVector2 tilePositon)
        {
            Vector3 pos = Vector3.zero;
            Vector3 size = Vector3.one;
            switch (direction)
            {
                case GroundDirection.West:
                    pos.x = 1;
                    pos.y = GridSize;
                    size.x = GridSize - 1;
                    break;
                case GroundDirection.South:
                    pos.x = -1;
                    pos.y = 1;
                    size.y = GridSize - 1;
                    break;
                case GroundDirection.East:
                    pos.x = 0;
                    pos.y = -1;
                    size.x = GridSize - 1;
                    break;
                case GroundDirection.North:
                    pos.x = GridSize;
                    size.y = GridSize - 1;
                    break;
            }
            pos.x += GridSize * tilePositon.x + FarmService.CurrentFarm.OriginX + config.FenceOffset.x;
            pos.y += GridSize * tilePositon.y + FarmService.CurrentFarm.OriginY + config.FenceOffset.y;

            base.position = pos;
            base.size = size;
        }

        /// <summary>
        /// A pillar is one tile at a corner of the cell; an InnerPillar shifts one tile inward for
        /// North, South and West, while East has no shift. Example with GridSize 3, North
        /// InnerPillar at tile (0,0): (3 - 1, 3) = (2, 3) plus origin and offset.
        /// </summary>
        private void SetupTranformPillar(GroundDirection direction, IntVector2 tilePositon, FenceType fenceType)
        {
            Vector3 pos = Vector3.zero;
            Vector3 size = Vector3.one;
            switch (direction)
            {
                case GroundDirection.North:
                    pos.x = GridSize;
                    pos.y = GridSize;
                    if (fenceType == FenceType.InnerPillar)
                    {
                        pos.x--;
                    }
                    break;
                case GroundDirection.South:
                    pos.x = -1;
                    pos.y = -1;
                    if (fenceType == FenceType.InnerPillar)
                    {
                        pos.x++;
                    }
                    break;
                case GroundDirection.West:
                    pos.x = -1;
                    pos.y = GridSize;
                    if (fenceType == FenceType.InnerPillar)
                    {
                        pos.y--;
                    }
                    break;
                case GroundDirection.East:
                    pos.y = -1;
                    pos.x = GridSize;
                    break;
            }
            pos.x += GridSize * tilePositon.x + FarmService.CurrentFarm.OriginX + config.FenceOffset.x;
            pos.y += GridSize * tilePositon.y + FarmService.CurrentFarm.OriginY + config.FenceOffset.y;

            base.position = pos;
            base.size = size;
        }
        
        private void SetupCollider(ColliderSetup colliderSetup, GroundDirection direction)
        {
            if (colliderSetup.IsActive)
            {
                // North and South use the mirrored collider angle, while East and West use the
                // plain isometric angle; any other direction gets a zero offset.
                bool isMirrored = direction == GroundDirection.North || direction == GroundDirection.South;
                Vector2 offset;
                switch (direction)
                {
                    case GroundDirection.North:
                        offset = colliderSetup.NorthOffset;
                        break;
                    case GroundDirection.East:
                        offset = colliderSetup.EastOffset;
                        break;
                    case GroundDirection.South:
                        offset = colliderSetup.SouthOffset;
                        break;
                    case GroundDirection.West:
                        offset = colliderSetup.WestOffset;
                        break;
                    default:
                        offset = new Vector2(0, 0);
                        break;
                }
                
                fenceCollider.Show(colliderSetup.ColliderSize,offset,isMirrored);
            }
            else
            {
                fenceCollider.Hide();
            }
        }

        public void AdjustVisual(int level, string xmlName)
        {
            // Relies on Setup having set Type and Direction.
            fenceRenderer.SetSpriteAsync(Type.GetFenceSprite(Direction,xmlName,level), null);
        }

        [Conditional("UNITY_EDITOR")]
        private void SetDebugName()
        {
            gameObject.name = $"Fence: {Type} {Direction} {Position}";
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // inputHandler exists only after ComponentSetup, so a pointer event before that call
            // dereferences null.
            inputHandler.HandlePointerDown(eventData, CameraService.MainCamera.CameraPosition);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            inputHandler.HandlePointerUp();
        }

        private void OnComponentClicked()
        {
            // Uses the iso position of touch 0 rather than this piece's own Position, and passes
            // its x and y to the callback as an IntVector2.
            Vector3 clickIso = IsoWorld.Instance.TouchIsoPosition(0);
            this.clickCallback.Dispatch(new IntVector2(clickIso.x, clickIso.y));
        }
    }
}
