/*
 * Tracks buildings on a rectangular tile grid that is split into equal expansion blocks, and only
 * unlocked blocks accept buildings. Each tile maps to the BuildingData on it, or null. Buildings
 * are also indexed by unique id, by XmlId and by shop category, and Add, Remove and Move keep
 * these four indexes in step. Every placement check goes through IsSpaceFree, which requires the
 * rectangle to be inside the grid with its four corners in unlocked expansions, and then requires
 * each covered tile to be empty or held by the given building. Expansion indices are row-major: y
 * * expansionsX + x.
 */
namespace PELSALIA.AoK
{
    using System.Collections.Generic;
    using PELSALIA.AoK.Generated.Balancing;

    /// <summary>
    /// Thread-unsafe. Use it from the main thread only.
    /// </summary>
    public sealed class BuildingGridDataStructure
    {
        /// <summary>
        /// Indices of expansions that accept buildings. It starts empty, so nothing can be placed
        /// until UnlockExpansion is called, and ResetGrid leaves it unchanged.
        /// </summary>
        private readonly HashSet<int> unlockedExpansions;
        /// <summary>
        /// ResetGrid gives every in-range tile a key, with null meaning empty. IsSpaceFree reads
        /// tiles with the indexer, so it checks bounds first to read only keys that exist.
        /// </summary>
        private readonly Dictionary<IntVector2, BuildingData> grid;
        private readonly Dictionary<int, BuildingData> buildingIds;
        /// <summary>
        /// Keyed by XmlId. A list stays here after Remove empties it, so GetBuildings can then
        /// return an empty list instead of null.
        /// </summary>
        private readonly Dictionary<int, List<BuildingData>> buildingTypes;
        /// <summary>
        /// InitShopCategory fills this once with one list per shopCategoryType except none.
        /// ResetGrid clears the lists but keeps the keys.
        /// </summary>
        private readonly Dictionary<shopCategoryType, List<BuildingData>> shopcatToBuildings;
        /// <summary>
        /// Number of expansion blocks per axis; expansionsSizeX and expansionsSizeY are the tile
        /// size of one block.
        /// </summary>
        private readonly int expansionsX;
        private readonly int expansionsY;
        private readonly int expansionsSizeX;
        private readonly int expansionsSizeY;
        private readonly int maxExpansions;
        /// <summary>
        /// The grid covers tiles from origin to origin + size - 1 on each axis.
        /// </summary>
        private readonly int sizeX;
        private readonly int sizeY;
        private readonly int originX;
        private readonly int originY;

        public BuildingGridDataStructure(BuildingGroundSetupParams setup)
        {
            expansionsX = setup.ExpansionsX;
            expansionsY = setup.ExpansionsY;
            expansionsSizeX = setup.ExpansionsSizeX;
            expansionsSizeY = setup.ExpansionsSizeY;
            maxExpansions = setup.ExpansionsX * setup.ExpansionsY;
            sizeX = setup.SizeX;
            sizeY = setup.SizeY;
            originX = setup.OriginX;
            originY = setup.OriginY;

            // The capacity equals the tile count, because ResetGrid adds a key for every tile.
            this.grid = new Dictionary<IntVector2, BuildingData>(sizeY * sizeX);

            this.buildingIds = new Dictionary<int, BuildingData>();
            this.buildingTypes = new Dictionary<int, List<BuildingData>>();
            this.shopcatToBuildings = new Dictionary<shopCategoryType, List<BuildingData>>();
            this.unlockedExpansions = new HashSet<int>();

            // At this point shopcatToBuildings has no lists yet, so only the grid fill and the id
            // and type clears have any effect here.
            this.ResetGrid();

            InitShopCategory();
        }

        public void ResetGrid()
        {
            // Writing null over the full extent empties the grid and also creates every in-range
            // key that IsSpaceFree reads.
            this.ApplyDataToGrid(null, new IntVector2(originX, originY), new IntVector2(sizeX, sizeY));
            this.buildingIds.Clear();
            this.buildingTypes.Clear();
            foreach (List<BuildingData> buildingsByShopCat in this.shopcatToBuildings.Values)
            {
                buildingsByShopCat.Clear();
            }

        }

        private void InitShopCategory()
        {
            // Every enum value except none gets a list, which is why Add, Remove and
            // GetListForShopcategory can use the indexer for any other category.
            foreach (var scType in (shopCategoryType[])System.Enum.GetValues(typeof(shopCategoryType)))
            {
                if (scType == shopCategoryType.none)
                {
                    continue;    
                }
                
                shopcatToBuildings[scType] = new List<BuildingData>();
            }
        }

        /// <summary>
        /// Writes data into each tile from position to position + size - 1. A size of zero or less
        /// writes nothing. It does no bounds check of its own and relies on callers having already
        /// validated the rectangle.
        /// </summary>
        private void ApplyDataToGrid(BuildingData data, IntVector2 position, IntVector2 size)
        {
            for (int i = 0; i < size.x; ++i)
            {
                IntVector2 v;
                v.x = i + position.x;
                for (int j = 0; j < size.y; ++j)
                {
                    v.y = j + position.y;
                    this.grid[v] = data;
                }
            }
        }

        /// <summary>
        /// Returns false for a duplicate id or for a position that is not free, and it checks
        /// before changing any index, so a rejected building leaves no partial state. A building
        /// without a position goes only into the indexes, not onto the grid.
        /// </summary>
        public bool Add(BuildingData data)
        {
            if (buildingIds.ContainsKey(data.BuildingId))
            {
                return false;
            }

            if (data.HasPosition)
            {
                if (!IsSpaceFree(data.GridPosition, data.CurrentDimension))
                {
                    return false;
                }

                this.ApplyDataToGrid(data, data.GridPosition, data.CurrentDimension);
            }

            buildingIds[data.BuildingId] = data;
            List<BuildingData> buildingsWithSameId;
            // The first building of an XmlId creates its list, with capacity 1.
            if (!this.buildingTypes.TryGetValue(data.XmlId, out buildingsWithSameId))
            {
                buildingsWithSameId = new List<BuildingData>(1);
                this.buildingTypes.Add(data.XmlId, buildingsWithSameId);
            }
            buildingsWithSameId.Add(data);
            if (data.ShopCategory != shopCategoryType.none)
            {
                this.shopcatToBuildings[data.ShopCategory].Add(data);
            }

            return true;
        }

        /// <summary>
        /// Clears the building's tiles using its current GridPosition and CurrentDimension, which
        /// Move keeps in step with the grid, and then drops it from all three indexes. Returns
        /// false if the id is unknown.
        /// </summary>
        public bool Remove(int buildingId)
        {
            BuildingData data;
            if (!this.buildingIds.TryGetValue(buildingId, out data))
            {
                return false;
            }

            if (data.HasPosition)
            {
                this.ApplyDataToGrid(null, data.GridPosition, data.CurrentDimension);
            }

            // The list exists because Add created it for this XmlId.
            this.buildingTypes[data.XmlId].Remove(data);
            this.buildingIds.Remove(buildingId);
            if (data.ShopCategory != shopCategoryType.none)
            {
                this.shopcatToBuildings[data.ShopCategory].Remove(data);
            }

            return true;
        }

        /// <summary>
        /// The out parameters give the caller the previous rotation and position. On failure
        /// modifiedBuildingData is null. IsSpaceFree gets buildingId, so the building's own tiles
        /// count as free and it can shift onto a rectangle that overlaps its current one.
        /// </summary>
        public bool Move(int buildingId, bool isRotated, IntVector2 position, out BuildingData modifiedBuildingData, out bool oldIsRotated, out IntVector2 oldPosition)
        {
            BuildingData data;
            if (!buildingIds.TryGetValue(buildingId, out data))
            {
                modifiedBuildingData = null;
                oldIsRotated = false;
                oldPosition = default(IntVector2);
                return false;
            }
            oldIsRotated = data.IsRotated;
            oldPosition = data.GridPosition;

            // Rotation swaps the extents: XExtent 2 and YExtent 3 are checked as a 3x2 rectangle.
            if (!IsSpaceFree(position, isRotated ? new IntVector2(data.YExtent, data.XExtent) : new IntVector2(data.XExtent, data.YExtent), buildingId))
            {
                GGLog.LogWarning($"Building with id {buildingId} can not be set to new position, position is not free", LogMessageType.GamePlay);
                modifiedBuildingData = null;
                return false;
            }

            if (!this.CheckBoundsWithGrid(data))
            {
                GGLog.LogError($"Building with id {buildingId} is not in range of a building ground, position: {position}, isRotated: {isRotated}", LogMessageType.GamePlay);
                modifiedBuildingData = null;
                return false;
            }

            // The old tiles must be cleared before the new ones are written. If the two rectangles
            // overlap, clearing afterwards would erase part of the new footprint.
            this.ApplyDataToGrid(null, data.GridPosition, data.CurrentDimension);
            data.IsRotated = isRotated;
            data.GridPosition = position;
            // CurrentDimension is read again after IsRotated and GridPosition have been updated.
            this.ApplyDataToGrid(data, data.GridPosition, data.CurrentDimension);
            modifiedBuildingData = data;
            return true;
        }

        /// <summary>
        /// Returns a snapshot array in the dictionary's enumeration order, so later adds or removes
        /// do not change it.
        /// </summary>
        public BuildingData[] GetAllBuildings()
        {
            BuildingData[] allBuildings = new BuildingData[this.buildingIds.Count];
            int i = 0;

            foreach (var buildingData in this.buildingIds.Values)
            {
                allBuildings[i++] = buildingData;
            }
            return allBuildings;
        }

        /// <summary>
        /// Appends to the caller's list without clearing it first.
        /// </summary>
        public void GetAllBuildings(IList<BuildingData> outBuildingDataList)
        {
            foreach (var buildingData in this.buildingIds.Values)
            {
                outBuildingDataList.Add(buildingData);
            }
        }

        public BuildingData GetBuilding(int uniqueBuildingId)
        {
            BuildingData data;
            return this.buildingIds.TryGetValue(uniqueBuildingId, out data) ? data : null;
        }

        /// <summary>
        /// Returns the internal list itself, not a copy, or null if no building of this XmlId was
        /// ever added.
        /// </summary>
        public List<BuildingData> GetBuildings(int buildingTypeId)
        {
            List<BuildingData> data;
            return this.buildingTypes.TryGetValue(buildingTypeId, out data) ? data : null;
        }

        public int GetBuildingAmount(int buildingTypeId)
        {
            List<BuildingData> data;
            return this.buildingTypes.TryGetValue(buildingTypeId, out data) ? data.Count : 0;
        }

        /// <summary>
        /// Searches rings running from the far corner (max x, max y) toward the origin. At each
        /// candidate it first tests a square of the shorter edge, then the full dimension, then the
        /// swapped dimension. It returns the first fit, with rotated set to true if only the
        /// swapped dimension fits. Position is (-1,-1) if nothing fits.
        /// </summary>
        public bool GetFreeSpace(IntVector2 dimension, out IntVector2 position, out bool rotated)
        {
            // maxX and maxY are the size relative to the origin, which is added back to the
            // position, so with origin (0,0) and size 40x40 the first candidate for edge 2 is
            // (38,38).
            int maxX = this.sizeX;
            int maxY = this.sizeY;

            // For a 2x5 building, edge is 2 and minSize is 2x2. If that square does not fit at a
            // candidate, neither orientation can fit there, so the square test is a cheap filter.
            int edge = dimension.x < dimension.y ? dimension.x : dimension.y;
            int offsetMax = maxX > maxY ? maxX : maxY;
            IntVector2 minSize = new IntVector2(edge, edge);
            // On a 40x30 grid with edge 2, offsetMax is 38, so offsets 0 through 38 are tried.
            offsetMax -= edge;
            for (int offset = 0; offset <= offsetMax; offset++)
            {
                // At offset k the ring corner is (maxX - k - edge, maxY - k - edge) plus the
                // origin. With a 40x40 grid and edge 2, offset 2 gives a corner of (36,36). The i
                // loop then tests (36,38), (38,36), (36,37), (37,36) and finally (36,36).
                position.x = maxX - offset - edge + this.originX;
                position.y = maxY - offset - edge + this.originY;

                // 011
                // 111
                // 111
                //Start from top-edge - all edges loop through top and right-edge, all down loop through top and left edge
                for (int i = offset; i >= 0; i--)
                {
                    //shortcut for the top edge
                    if (i == 0)
                    {
                        // When i is 0 the candidate is the ring corner itself, and it is tested
                        // once rather than once per edge.
                        if (this.IsSpaceFree(position, minSize))
                        {
                            // found availalbe place in regular orientation
                            if (this.IsSpaceFree(position, dimension))
                            {
                                rotated = false;
                                return true;
                            }

                            // found place in rotated format
                            int temp = dimension.x;
                            // dimension is a by-value parameter, so this swap is local to the
                            // method. It is swapped back below so the next candidate starts from
                            // the unrotated orientation again.
                            dimension.x = dimension.y;
                            dimension.y = temp;
                            if (this.IsSpaceFree(position, new IntVector2(dimension)))
                            {
                                rotated = true;
                                return true;
                            }
                            // leave dimension unchanged
                            temp = dimension.x;
                            dimension.x = dimension.y;
                            dimension.y = temp;
                        }
                        continue;
                    }

                    // Moves i tiles up the ring's left column.
                    position.y += i;
                    if (this.IsSpaceFree(position, minSize))
                    {
                        // found availalbe place in regular orientation
                        if (this.IsSpaceFree(position, dimension))
                        {
                            rotated = false;
                            return true;
                        }

                        // found place in rotated format
                        int temp = dimension.x;
                        dimension.x = dimension.y;
                        dimension.y = temp;
                        if (this.IsSpaceFree(position, new IntVector2(dimension)))
                        {
                            rotated = true;
                            return true;
                        }
                        // leave dimension unchanged
                        temp = dimension.x;
                        dimension.x = dimension.y;
                        dimension.y = temp;
                    }

                    // Undoes the vertical step and moves i tiles along the ring's bottom row.
                    position.y -= i;
                    position.x += i;
                    if (this.IsSpaceFree(position, minSize))
                    {
                        // found availalbe place in regular orientation
                        if (this.IsSpaceFree(position, dimension))
                        {
                            rotated = false;
                            return true;
                        }

                        // found place in rotated format
                        int temp = dimension.x;
                        dimension.x = dimension.y;
                        dimension.y = temp;
                        if (this.IsSpaceFree(position, new IntVector2(dimension)))
                        {
                            rotated = true;
                            return true;
                        }
                        // leave dimension unchanged
                        temp = dimension.x;
                        dimension.x = dimension.y;
                        dimension.y = temp;
                    }

                    // Restores x so the next, smaller i starts from the ring corner again.
                    position.x -= i;
                }
            }

            position.x = position.y = -1;
            rotated = false;
            return false;
        }

        /// <summary>
        /// The default buildingId of -1 means any occupant blocks the space. Passing a building's
        /// id lets that building's own tiles count as free, which Move relies on.
        /// </summary>
        public bool IsSpaceFree(IntVector2 position, IntVector2 size, int buildingId = -1)
        {
            if (!this.CheckBoundsWithGrid(position, size))
            {
                return false;
            }

            for (int i = 0; i < size.x; ++i)
            {
                IntVector2 pos;
                pos.x = position.x + i;
                for (int j = 0; j < size.y; ++j)
                {
                    pos.y = position.y + j;
                    // The bounds check above keeps pos inside the range that ResetGrid populated.
                    BuildingData referancedData = this.grid[pos];
                    if (referancedData != null && buildingId != referancedData.BuildingId)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the live internal list. For none the indexer throws, because InitShopCategory
        /// creates no list for it.
        /// </summary>
        public IEnumerable<BuildingData> GetListForShopcategory(shopCategoryType category)
        {
            return shopcatToBuildings[category];
        }

        /// <summary>
        /// Rejects sizes below 1 and rectangles that leave the grid. Otherwise it needs the
        /// expansions at all four corners to be unlocked. With 10x10 expansions and origin (0,0), a
        /// 4x2 rectangle at (8,3) has corners in expansions 0 and 1, and both must be unlocked.
        /// </summary>
        private bool CheckBoundsWithGrid(IntVector2 postion, IntVector2 size)
        {
            if (postion.x < originX || postion.y < originY || size.x < 1 || size.y < 1 || postion.x + size.x > originX + sizeX || postion.y + size.y > originY + sizeY)
            {
                return false;
            }
            return unlockedExpansions.Contains(GetExpansionIndex(postion.x, postion.y))
                && unlockedExpansions.Contains(GetExpansionIndex(postion.x + size.x - 1, postion.y))
                && unlockedExpansions.Contains(GetExpansionIndex(postion.x, postion.y + size.y - 1))
                && unlockedExpansions.Contains(GetExpansionIndex(postion.x + size.x - 1, postion.y + size.y - 1));
        }

        /// <summary>
        /// A building without a position counts as in bounds. Otherwise its extents are swapped
        /// when it is rotated.
        /// </summary>
        private bool CheckBoundsWithGrid(BuildingData data)
        {
            if (!data.HasPosition)
            {
                return true;
            }

            var size = data.IsRotated ? new IntVector2(data.YExtent, data.XExtent) : new IntVector2(data.XExtent, data.YExtent);
            return this.CheckBoundsWithGrid(data.GridPosition, size);
        }

        private static bool IsXmlDataValid(BuildingData data)
        {
            // Requires a positive BuildingId.
            return data.BuildingId > 0;
        }

        /// <summary>
        /// Removes every unlock but leaves placed buildings on the grid.
        /// </summary>
        public void LockAllExpansions()
        {
            this.unlockedExpansions.Clear();
        }

        /// <summary>
        /// Converts a tile to its row-major expansion index, or -1 outside the expansion area. With
        /// origin (0,0), 10x10 blocks and expansionsX 4, tile (25,13) is in block (2,1), which is
        /// index 1*4+2 = 6.
        /// </summary>
        private int GetExpansionIndex(int positionX, int positionY)
        {
            if (positionX < originX || positionY < originY
                || expansionsX * expansionsSizeX <= (positionX - originX)
                || expansionsY * expansionsSizeY <= (positionY - originY))
            {
                return -1;
            }

            int expansionPositionX = (positionX - originX) / expansionsSizeX;
            int expansionPositionY = (positionY - originY) / expansionsSizeY;

            return expansionPositionY * expansionsX + expansionPositionX;
        }

        /// <summary>
        /// Returns -1 when the block position is off the expansion grid. Neighbour lookups use
        /// this, so a block at x = 0 has no left neighbour instead of wrapping to the previous row.
        /// </summary>
        public int GetExpansionIndexFromIndexPosition(int indexX, int indexY)
        {
            if (indexX < 0 || indexY < 0 || expansionsX <= indexX || expansionsY <= indexY)
            {
                return -1;
            }
            return indexY * expansionsX + indexX;
        }

        /// <summary>
        /// The inverse of the row-major index, with no range check.
        /// </summary>
        private IntVector2 GetExpansionIndexPosition(int expansionIndex)
        {
            int indexX = expansionIndex % expansionsX;
            int indexY = expansionIndex / expansionsX;
            return new IntVector2(indexX, indexY);
        }

        /// <summary>
        /// Returns the tile of the block's lower corner. With the values above, expansion 6 maps to
        /// (20,10).
        /// </summary>
        public IntVector2 GetExpansionGridPosition(int expansionIndex)
        {
            int indexX = expansionIndex % expansionsX;
            int indexY = expansionIndex / expansionsX;
            return new IntVector2(indexX * expansionsSizeX + originX, indexY * expansionsSizeY + originY);
        }

        /// <summary>
        /// Returns true even if the index was already unlocked. It does no range or adjacency
        /// check; IsExpansionUnlockable is a separate query.
        /// </summary>
        public bool UnlockExpansion(int index)
        {
            this.unlockedExpansions.Add(index);
            return true;
        }

        /// <summary>
        /// Returns true whether or not the index was unlocked.
        /// </summary>
        public bool LockExpansion(int index)
        {
            this.unlockedExpansions.Remove(index);
            return true;
        }

        public bool IsExpansionUnlocked(int index)
        {
            return unlockedExpansions.Contains(index);
        }

        /// <summary>
        /// Uses the same four-corner test as CheckBoundsWithGrid, without the grid-bounds or size
        /// check.
        /// </summary>
        private bool IsAreaUnlocked(int tileX, int tileY, int extentX, int extentY)
        {
            bool firstNeighbour = unlockedExpansions.Contains(GetExpansionIndex(tileX, tileY));
            bool secondNeighbour = unlockedExpansions.Contains(GetExpansionIndex(tileX + extentX - 1, tileY));
            bool thirdNeighbour = unlockedExpansions.Contains(GetExpansionIndex(tileX, tileY + extentY - 1));
            bool fourthNeighbour = unlockedExpansions.Contains(GetExpansionIndex(tileX + extentX - 1, tileY + extentY - 1));

            return firstNeighbour && secondNeighbour && thirdNeighbour && fourthNeighbour;
        }

        /// <summary>
        /// Returns the input if its area is already unlocked. Otherwise it scans square rings of
        /// radius 1 up to max(sizeX, sizeY) - 1 around the tile. In the first ring that has any
        /// hit, it returns the offset with the smallest squared distance, added to the tile. If
        /// nothing is found it returns the input unchanged.
        /// </summary>
        public IntVector2 GetClosestPointInUnlockedExpansion(int tileX, int tileY, int extentX, int extentY)
        {
            if (IsAreaUnlocked(tileX, tileY, extentX, extentY))
            {
                return new IntVector2(tileX, tileY);
            }

            int startSearch = 1;
            int maxSearch = (this.sizeX > this.sizeY ? this.sizeX : this.sizeY);
            IntVector2 closestVector = new IntVector2();
            for (; startSearch < maxSearch; ++startSearch)
            {
                // Rows run from the top to the bottom of the ring, and columns run from left to
                // right.
                for (int curY = startSearch; curY >= -startSearch; --curY)
                {
                    for (int curX = -startSearch; curX <= startSearch; ++curX)
                    {
                        if (IsAreaUnlocked(tileX + curX, tileY + curY, extentX, extentY))
                        {
                            // An offset of (0,0) means nothing has been found yet. It never occurs
                            // on a ring of radius 1 or more, so it cannot clash with a real hit.
                            if (closestVector.x == 0 && closestVector.y == 0)
                            {
                                closestVector.x = curX;
                                closestVector.y = curY;
                            }
                            else if (closestVector.x * closestVector.x + closestVector.y * closestVector.y >
                                     curX * curX + curY * curY)
                            {
                                closestVector.x = curX;
                                closestVector.y = curY;
                            }
                        }

                        // Middle rows test only the left and right columns. With radius 2 on row
                        // 1, curX goes from -2 to -2 + 3 = 1, then the loop step makes it 2.
                        if (curY != startSearch && curY != -startSearch)
                        {
                            curX += startSearch + startSearch - 1;
                        }
                    }
                }

                if (closestVector.x != 0 || closestVector.y != 0)
                {
                    closestVector.x += tileX;
                    closestVector.y += tileY;
                    return closestVector;
                }
            }

            return new IntVector2(tileX, tileY);
        }

        /// <summary>
        /// An expansion is unlockable if any of its four orthogonal neighbours is unlocked.
        /// Neighbours off the expansion grid map to -1. It does not check whether the index itself
        /// is already unlocked.
        /// </summary>
        public bool IsExpansionUnlockable(int index)
        {
            IntVector2 expansionPosition = GetExpansionIndexPosition(index);
            int left = GetExpansionIndexFromIndexPosition(expansionPosition.x - 1, expansionPosition.y);
            if (unlockedExpansions.Contains(left))
            {
                return true;
            }

            int top = GetExpansionIndexFromIndexPosition(expansionPosition.x, expansionPosition.y + 1);
            if (unlockedExpansions.Contains(top))
            {
                return true;
            }

            int bot = GetExpansionIndexFromIndexPosition(expansionPosition.x, expansionPosition.y - 1);
            if (unlockedExpansions.Contains(bot))
            {
                return true;
            }

            int right = GetExpansionIndexFromIndexPosition(expansionPosition.x + 1, expansionPosition.y);
            return unlockedExpansions.Contains(right);
        }

        public int UnlockedExpansionsCount()
        {
            return unlockedExpansions.Count;
        }

        /// <summary>
        /// Returns up to four neighbour indices in the order right, left, top, bottom, skipping
        /// those off the expansion grid. A corner block in a grid of at least 2x2 gets two.
        /// </summary>
        public int[] GetExpansionNeighbours(int expansionId)
        {
            IntVector2 expansionPosition = GetExpansionIndexPosition(expansionId);
            int right = GetExpansionIndexFromIndexPosition(expansionPosition.x + 1, expansionPosition.y);
            int left = GetExpansionIndexFromIndexPosition(expansionPosition.x - 1, expansionPosition.y);
            int top = GetExpansionIndexFromIndexPosition(expansionPosition.x, expansionPosition.y + 1);
            int bot = GetExpansionIndexFromIndexPosition(expansionPosition.x, expansionPosition.y - 1);
            int n = 0;
            if (right > -1)
            {
                n++;
            }
            if (left > -1)
            {
                n++;
            }
            if (top > -1)
            {
                n++;
            }
            if (bot > -1)
            {
                n++;
            }
            var ret = new int[n];
            int i = 0;
            if (right > -1)
            {
                ret[i++] = right;
            }
            if (left > -1)
            {
                ret[i++] = left;
            }
            if (top > -1)
            {
                ret[i++] = top;
            }
            if (bot > -1)
            {
                // This is the last possible slot, so the counter is not advanced.
                ret[i] = bot;
            }

            return ret;
        }

        /// <summary>
        /// Compares the number of indices in the unlocked set with the total number of blocks.
        /// </summary>
        public bool HasUnlockableExpansions()
        {
            return UnlockedExpansionsCount() < maxExpansions;
        }

        public int GetMaxExpansionsCount()
        {
            return maxExpansions;
        }
    }
}
