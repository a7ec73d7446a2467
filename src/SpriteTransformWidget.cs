/*
 * Serializable sprite with Inspector-set position, euler rotation and scale; position is
 * read-write, scale read-only, and rotation is written as euler angles through RotationEuler and
 * read as a Quaternion.
 */
using System;
using Core;
using UnityEngine;

namespace PELSALIA.AoK
{
  [Serializable]
  public class SpriteTransformWidget
  {
    [SerializeField]
    [Tooltip("The visible sprite to change the transform")]
    private Sprite sprite;

    [SerializeField]
    [Tooltip("The anchor position of the sprite")]
    private Vector3 position;

    [SerializeField]
    [Tooltip("The rotation of the sprite in euler angles")]
    private Vector3 rotation;

    [SerializeField]
    [Tooltip("The scale of the sprite 1,1,1 is the normal size")]
    private Vector3 scale = Vector3.one;

    public Sprite Sprite => sprite;

    public Vector3 Position
    {
      get => position;
      set => position = value;
    }

    public Vector3 Scale => scale;

    /// <summary>
    /// Converted on every read, so a RotationEuler write shows on the next read.
    /// </summary>
    public Quaternion Rotation => Quaternion.Euler(rotation);

    public Vector3 RotationEuler
    {
      set => rotation = value;
    }
  }
}
