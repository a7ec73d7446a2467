// Stand-in for IsoTools (isometric world for Unity; IsoTools, IsoTools.Internal): the isometric
// world's iso <-> screen conversion, and iso objects with an iso position and size that place their
// transform in the world.
using System.Collections.Generic;
using UnityEngine;

namespace IsoTools.Internal
{
    public static class IsoUtils
    {
        public static Vector3 Vec3FromXY(float x, float y) => new Vector3(x, y, 0);
        public static Vector3 Vec3ChangeZ(Vector3 v, float z) => new Vector3(v.x, v.y, z);
        public static Vector3 Vec3Round(Vector3 v) => new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
    }
}

namespace IsoTools
{
    using IsoTools.Internal;

    /// <summary>
    /// The isometric world: iso (x, y) is rotated by 90 - tileAngle degrees and squashed by tileRatio
    /// onto the screen plane, in units of tileSize; iso z lifts by tileHeight.
    /// </summary>
    public class IsoWorld : MonoBehaviour
    {
        private static readonly List<IsoWorld> worlds = new List<IsoWorld>();

        public float tileSize = 32;
        public float tileRatio = 0.5f;
        public float tileAngle = 45;
        public float tileHeight = 32;
        public float stepDepth = 0.1f;
        public float startDepth = 1;

        /// <summary>The active world (the last one enabled).</summary>
        public static IsoWorld Instance => worlds.Count > 0 ? worlds[worlds.Count - 1] : null;

        protected virtual void OnEnable() { worlds.Remove(this); worlds.Add(this); }
        protected virtual void OnDisable() => worlds.Remove(this);

        private float Angle => (90 - tileAngle) * Mathf.Deg2Rad;

        public Vector2 IsoToScreen(Vector3 isoPnt)
        {
            float c = Mathf.Cos(Angle), s = Mathf.Sin(Angle);
            float x = isoPnt.x * c - isoPnt.y * s;
            float y = (isoPnt.x * s + isoPnt.y * c) * tileRatio;
            return new Vector2(x * tileSize, y * tileSize + isoPnt.z * tileHeight);
        }

        public Vector3 ScreenToIso(Vector2 pos) => ScreenToIso(pos, 0);

        public Vector3 ScreenToIso(Vector2 pos, float isoZ)
        {
            float x = pos.x / tileSize;
            float y = (pos.y - isoZ * tileHeight) / tileSize / tileRatio;
            float c = Mathf.Cos(Angle), s = Mathf.Sin(Angle);
            return new Vector3(x * c + y * s, -x * s + y * c, isoZ);
        }

        /// <summary>The iso point under the touch (or the pointer when there is no such touch) through the main camera.</summary>
        public Vector3 TouchIsoPosition(int fingerId, float isoZ = 0)
        {
            Vector3 screen = Input.touchCount > fingerId ? (Vector3)Input.GetTouch(fingerId).position : Input.mousePosition;
            Camera cam = Camera.main;
            return ScreenToIso(cam != null ? cam.ScreenToWorldPoint(screen) : screen, isoZ);
        }

        public Vector3 TouchIsoTilePosition(int fingerId, float isoZ = 0) => IsoUtils.Vec3Round(TouchIsoPosition(fingerId, isoZ));

        public Vector3 MouseIsoPosition(float isoZ = 0)
        {
            Camera cam = Camera.main;
            return ScreenToIso(cam != null ? cam.ScreenToWorldPoint(Input.mousePosition) : Input.mousePosition, isoZ);
        }
    }

    /// <summary>An object of the iso world: setting its iso position or size places its transform.</summary>
    public class IsoObject : MonoBehaviour
    {
        [SerializeField] private Vector3 _size = Vector3.one;
        [SerializeField] private Vector3 _position = Vector3.zero;

        public IsoWorld isoWorld => IsoWorld.Instance;

        public Vector3 size { get => _size; set { _size = new Vector3(Mathf.Max(0, value.x), Mathf.Max(0, value.y), Mathf.Max(0, value.z)); FixTransform(); } }
        public float sizeX { get => _size.x; set => size = new Vector3(value, _size.y, _size.z); }
        public float sizeY { get => _size.y; set => size = new Vector3(_size.x, value, _size.z); }
        public float sizeZ { get => _size.z; set => size = new Vector3(_size.x, _size.y, value); }
        public Vector2 sizeXY { get => new Vector2(_size.x, _size.y); set => size = new Vector3(value.x, value.y, _size.z); }

        public Vector3 position { get => _position; set { _position = value; FixTransform(); } }
        public float positionX { get => _position.x; set => position = new Vector3(value, _position.y, _position.z); }
        public float positionY { get => _position.y; set => position = new Vector3(_position.x, value, _position.z); }
        public float positionZ { get => _position.z; set => position = new Vector3(_position.x, _position.y, value); }

        public Vector3 tilePosition { get => IsoUtils.Vec3Round(_position); set => position = IsoUtils.Vec3Round(value); }
        public float tilePositionX { get => tilePosition.x; set => positionX = Mathf.Round(value); }
        public float tilePositionY { get => tilePosition.y; set => positionY = Mathf.Round(value); }
        public float tilePositionZ { get => tilePosition.z; set => positionZ = Mathf.Round(value); }

        /// <summary>Moves the transform to the screen point of the iso position, keeping its z.</summary>
        public void FixTransform()
        {
            IsoWorld world = isoWorld;
            if (world == null || this == null) return;
            Vector2 screen = world.IsoToScreen(_position);
            transform.position = IsoUtils.Vec3ChangeZ(screen, transform.position.z);
        }

        protected virtual void Awake() => FixTransform();
        protected virtual void OnEnable() => FixTransform();
        protected virtual void OnDisable() { }
    }
}
