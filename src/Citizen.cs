/*
 * Moves a character along a list of waypoints on a grid, one cell step at a time. Spawn plans the
 * first leg with the jump point finder and then either loads the visual object or reuses it. Each
 * Update call moves the position from the current step's start toward its target, then advances
 * through the remaining steps, then to the next waypoint leg, and finally raises Completed.
 * Positions are stored in farm-local grid coordinates and shifted by the current farm origin only
 * when they are written to the visual component. Despawn hides the object for a later Spawn, while
 * Destroy releases it so the asset loads again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EpPathFinding.cs;
using UnityEngine;

namespace PELSALIA.AoK
{
    public sealed class Citizen
    {
        /// <summary>
        /// Kept across Despawn and Spawn, and cleared only by Destroy.
        /// </summary>
        private IsoCharacterComponent _isoObjectComponent;
        private static readonly Vector3 DefaultIsoSize = new Vector3(1, 1, 2);
        /// <summary>
        /// Seconds taken by each single grid step, not by the whole route.
        /// </summary>
        private float _walkingTime;

        private List<GridPos> _wayPoints;
        private JumpPointParam _jParam;

        private bool _isAssetLoaded;
        private bool _isSpawned;
        private bool _isWalking;

        /// <summary>
        /// Index of the waypoint the current leg heads to. After Spawn it is 1, because the
        /// post-increment reads waypoint 0 as the start and waypoint 1 as the end.
        /// </summary>
        private int _targetWayPointIndex;

        /// <summary>
        /// Remaining step targets of the current leg, with the leg's start and first target already
        /// removed.
        /// </summary>
        private List<GridPos> _path;
        private GridPos _startPosition;
        private GridPos _targetPosition;

        /// <summary>
        /// Offset from _startPosition to _targetPosition. It is stored even while not walking, so
        /// SetupIsoObject can apply the facing later.
        /// </summary>
        private int _directionX;
        private int _directionY;

        /// <summary>
        /// Seconds spent in the current step, reset to zero whenever a new step or leg begins.
        /// </summary>
        private float _currentTime;

        public string UsedSkin { get; private set; }
        public event Action<Citizen> Completed;

        public void Spawn(List<GridPos> wayPoints, string skin, float walkingTime, JumpPointParam jParam)
        {
            _wayPoints = wayPoints;
            UsedSkin = skin;
            _walkingTime = walkingTime;
            _jParam = jParam;
            _targetWayPointIndex = 0;

            // With fewer than two waypoints, or no path for the first leg, Completed is raised
            // before any asset is touched. A start equal to its end counts as success with an
            // empty step list.
            if (wayPoints.Count < 2 || StartNewPath(wayPoints[_targetWayPointIndex++], wayPoints[_targetWayPointIndex]) == false)
            {
                Completed?.Invoke(this);
                return;
            }

            // Set before loading so that InstantiateIsoCitizen knows to start walking whenever it
            // runs.
            _isSpawned = true;
            if (_isAssetLoaded == false)
            {
                LoadAsset();
            }
            else
            {
                SetupIsoObject();
            }
        }

        /// <summary>
        /// Hides the object without destroying it, so the next Spawn reuses it. If called before
        /// loading finishes, the pending load leaves the object unshown.
        /// </summary>
        public async Task Despawn()
        {
            _isWalking = false;
            _isSpawned = false;
            if (_isAssetLoaded)
                await _isoObjectComponent.Hide(0.5f);
        }

        /// <summary>
        /// Resets the loaded flag, so the next Spawn loads the asset again.
        /// </summary>
        public void Destroy()
        {
            if (_isoObjectComponent != null)
            {
                if (_isoObjectComponent.gameObject != null)
                {
                    UnityEngine.Object.Destroy(_isoObjectComponent.gameObject);
                }
                else
                {
                    UnityEngine.Object.Destroy(_isoObjectComponent);
                }
            }

            _isoObjectComponent = null;
            _path = null;
            _isSpawned = false;
            _isAssetLoaded = false;
            _isWalking = false;
        }

        private void LoadAsset()
        {
            // If loading fails, only a warning is logged: the citizen never walks and Completed is
            // not raised.
            AssetBundleService.Get<GameObject>(UsedSkin)
                              .Then(InstantiateIsoCitizen, ex => { GGLog.LogWarning("Could not load citizen asset!", LogMessageType.Assets); });
        }

        private void InstantiateIsoCitizen(GameObject prefab)
        {
            GameObject isoObject = UnityEngine.Object.Instantiate(prefab);
            _isoObjectComponent = isoObject.GetComponent<IsoCharacterComponent>();
            // This spot has no farm origin applied; SetupIsoObject replaces it with the shifted
            // start when the citizen is spawned.
            if (_wayPoints != null && _wayPoints.Count > 0)
            {
                _isoObjectComponent.tilePosition = new Vector3(_wayPoints[0].x, _wayPoints[0].y, 0f);
            }

            _isAssetLoaded = true;

            if (_isSpawned == false)
                return;

            SetupIsoObject();
        }

        private void SetupIsoObject()
        {
            // Must come before UpdateDirection, which applies the facing only while walking.
            _isWalking = true;
            _isoObjectComponent.size = DefaultIsoSize;
            _isoObjectComponent.tilePosition = new Vector3(_startPosition.x + FarmService.CurrentFarm.OriginX, _startPosition.y + FarmService.CurrentFarm.OriginY, _isoObjectComponent.tilePositionZ);
            _isoObjectComponent.Show();
            UpdateDirection(_directionX, _directionY);
        }

        private bool StartNewPath(GridPos startPoint, GridPos endPoint)
        {
            // Missing or identical points give an empty leg that counts as success, so the step
            // end moves straight on to the next waypoint.
            if (startPoint == null || endPoint == null || (startPoint.x == endPoint.x && startPoint.y == endPoint.y))
            {
                _path?.Clear();
                return true;
            }

            _jParam.Reset(startPoint, endPoint);
            List<GridPos> fullPath = JumpPointFinder.FindPath(_jParam);
            _path = JumpPointFinder.GetFullPath(fullPath, false);
            if (_path.Count < 2)
            {
                return false;
            }

            _path[0] = startPoint;

            _startPosition = _path[0];
            _path.RemoveAt(0);

            _targetPosition = _path[0];
            _path.RemoveAt(0);

            UpdateDirection(_targetPosition.x - _startPosition.x, _targetPosition.y - _startPosition.y);

            _currentTime = 0;

            return true;
        }

        public void Recalculate(JumpPointParam newJParam)
        {
            _jParam = newJParam;

            // _targetWayPointIndex is the target waypoint of the current leg, so this leg is
            // searched again from the current step start to that waypoint with the new grid.
            if (StartNewPath(_startPosition, _wayPoints[_targetWayPointIndex]) == false)
            {
                // A leg the new grid cannot route ends the citizen. On success the current step
                // restarts from its start cell, because _currentTime was reset.
                Completed?.Invoke(this);
            }
        }

        public void Update()
        {
            if (_isWalking == false)
                return;

            _currentTime += Time.deltaTime;

            // Progress through the step, capped at 1. With _walkingTime 0.5 and 0.25 s elapsed,
            // val is 0.5, so a step from (3,4) with direction (1,0) sits at x 3.5 plus the origin.
            float val = _currentTime / _walkingTime;

            if (val > 1)
                val = 1;

            Vector3 newPosition = _isoObjectComponent.tilePosition;
            newPosition.x = _startPosition.x + _directionX * val + FarmService.CurrentFarm.OriginX;
            newPosition.y = _startPosition.y + _directionY * val + FarmService.CurrentFarm.OriginY;

            _isoObjectComponent.tilePosition = newPosition;

            if (val >= 1)
            {
                // Steps remain in this leg: the reached target becomes the new start.
                if (_path.Count > 0)
                {
                    _startPosition = _targetPosition;
                    _targetPosition = _path[0];
                    _path.RemoveAt(0);

                    _currentTime = 0;

                    UpdateDirection(_targetPosition.x - _startPosition.x, _targetPosition.y - _startPosition.y);
                    return;
                }

                // Next leg, from the reached waypoint to the one after it; the post-increment
                // moves the index forward first.
                if (_targetWayPointIndex + 1 < _wayPoints.Count)
                {
                    if (StartNewPath(_wayPoints[_targetWayPointIndex++], _wayPoints[_targetWayPointIndex]) == false)
                    {
                        Completed?.Invoke(this);
                    }

                    return;
                }

                _isWalking = false;

                Completed?.Invoke(this);
            }
        }

        private void UpdateDirection(int x, int y)
        {
            _directionX = x;
            _directionY = y;

            if (_isWalking == false)
                return;

            if (_directionX == 0 && _directionY < 0)
            {
                _isoObjectComponent.SetDirection(CitizenDirectionType.FrontLeft);
            }
            else if (_directionX < 0 && _directionY == 0)
            {
                _isoObjectComponent.SetDirection(CitizenDirectionType.FrontRight);
            }
            else if (_directionX > 0 && _directionY == 0)
            {
                _isoObjectComponent.SetDirection(CitizenDirectionType.BackRight);
            }
            else
            {
                // Any other offset, including (0, positive), diagonals and (0,0), faces BackLeft.
                _isoObjectComponent.SetDirection(CitizenDirectionType.BackLeft);
            }
        }
    }
}
