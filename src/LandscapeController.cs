/*
 * Scatters wildflower sprites over the landscape once the asset bundle object loads, in six
 * rectangular grids that each have a start point and a column and row count. Each grid steps by
 * distanceX per column and distanceY per row, and every spawned object is drawn at sorting order
 * 5. OnDestroy destroys everything spawned.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class LandscapeController : MonoBehaviour
    {
        /// <summary>
        /// Step vectors for the isometric grid: distanceX moves one column, distanceY moves one
        /// row.
        /// </summary>
        readonly Vector3 distanceX = new Vector3(5f, -3);
        readonly Vector3 distanceY = new Vector3(3.6f, 1.8f);

        readonly Vector3 startposition = new Vector3(-32.88f, 43);
        readonly Vector3 startposition2 = new Vector3(12.97f, 56.08f);
        readonly Vector3 startposition3 = new Vector3(-5.07f, 65.95f);
        readonly Vector3 startposition4 = new Vector3(39.74f, 43.36f);
        readonly Vector3 startposition5 = new Vector3(42.68f, 11);
        readonly Vector3 startposition6 = new Vector3(-56.04f, 14);

        /// <summary>
        /// Holds every spawned sprite so OnDestroy can remove them.
        /// </summary>
        readonly List<GameObject> spawnedFields = new List<GameObject>();

        /// <summary>
        /// x is the column count and y the row count of each grid, giving 8, 4, 1, 3, 4 and 16
        /// sprites, 36 in all.
        /// </summary>
        readonly Vector2 amount = new Vector2(1, 8);
        readonly Vector2 amount2 = new Vector2(1, 4);
        readonly Vector2 amount3 = new Vector2(1, 1);
        readonly Vector2 amount4 = new Vector2(1, 3);
        readonly Vector2 amount5 = new Vector2(2, 2);
        readonly Vector2 amount6 = new Vector2(4, 4);

        private void Awake() {
            // The load runs asynchronously and OnAssetLoaded spawns the sprites when it resolves,
            // so the fields appear some time after Awake.
            AssetBundleService.Get<GameObject>("wildflowers_acre1_End").Then(OnAssetLoaded);
        }

        void OnAssetLoaded(GameObject assetGameObject)
        {

            for (int i = 0; i < amount.x; i++)
            {
                for (int j = 0; j < amount.y; j++)
                {
                    // For example, in the first grid the cell i = 0, j = 2 sits at (-32.88, 43) +
                    // 2 × (3.6, 1.8) = (-25.68, 46.6).
                    var newPosition = startposition;
                    newPosition += distanceX * i;
                    newPosition += distanceY * j;

                    GameObject go = Instantiate(assetGameObject, newPosition, Quaternion.identity);
                    // All wildflower sprites share sorting order 5, whatever grid they belong to.
                    go.GetComponent<SpriteRenderer>().sortingOrder = 5;
                    spawnedFields.Add(go);
                }
            }

            for (int i = 0; i < amount2.x; i++)
            {
                for (int j = 0; j < amount2.y; j++)
                {
                    var newPosition = startposition2;
                    newPosition += distanceX * i;
                    newPosition += distanceY * j;

                    GameObject go = Instantiate(assetGameObject, newPosition, Quaternion.identity);
                    go.GetComponent<SpriteRenderer>().sortingOrder = 5;
                    spawnedFields.Add(go);
                }
            }

            for (int i = 0; i < amount3.x; i++)
            {
                for (int j = 0; j < amount3.y; j++)
                {
                    var newPosition = startposition3;
                    newPosition += distanceX * i;
                    newPosition += distanceY * j;

                    GameObject go = Instantiate(assetGameObject, newPosition, Quaternion.identity);
                    go.GetComponent<SpriteRenderer>().sortingOrder = 5;
                    spawnedFields.Add(go);
                }
            }

            for (int i = 0; i < amount4.x; i++)
            {
                for (int j = 0; j < amount4.y; j++)
                {
                    var newPosition = startposition4;
                    newPosition += distanceX * i;
                    newPosition += distanceY * j;

                    GameObject go = Instantiate(assetGameObject, newPosition, Quaternion.identity);
                    go.GetComponent<SpriteRenderer>().sortingOrder = 5;
                    spawnedFields.Add(go);
                }
            }

            for (int i = 0; i < amount5.x; i++)
            {
                for (int j = 0; j < amount5.y; j++)
                {
                    var newPosition = startposition5;
                    newPosition += distanceX * i;
                    newPosition += distanceY * j;

                    GameObject go = Instantiate(assetGameObject, newPosition, Quaternion.identity);
                    go.GetComponent<SpriteRenderer>().sortingOrder = 5;
                    spawnedFields.Add(go);
                }
            }

            for (int i = 0; i < amount6.x; i++)
            {
                for (int j = 0; j < amount6.y; j++)
                {
                    var newPosition = startposition6;
                    newPosition += distanceX * i;
                    newPosition += distanceY * j;

                    GameObject go = Instantiate(assetGameObject, newPosition, Quaternion.identity);
                    go.GetComponent<SpriteRenderer>().sortingOrder = 5;
                    spawnedFields.Add(go);
                }
            }
        }

        /// <summary>
        /// Destroys each spawned object and empties the list so it holds no destroyed references.
        /// </summary>
        void OnDestroy()
        {
            for (int i = 0; i < spawnedFields.Count; i++)
            {
                Destroy(spawnedFields[i]);
            }

            spawnedFields.Clear();
        }
    }
}
