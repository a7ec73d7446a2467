/*
 * Holds one farm's layout, workers and happiness as built by FarmBuilder and stored in FarmModel;
 * owner and farm type go to the base class.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class FarmData : BasicData
    {
        public string Name;
        public int UsedExpansionGroupId;
        public int ExpansionX;
        public int ExpansionY;
        public int ExpansionSizeX;
        public int ExpansionSizeY;
        public int SizeX;
        public int SizeY;
        public int OriginX;
        public int OriginY;
        public int Happiness;
        public int TotalWorkers;
        public int UsedWorkers;
        public int FreeWorkers;
        /// <summary>
        /// Maps improvement id to its level.
        /// </summary>
        public readonly Dictionary<int, int> activeFarmImprovements = new();

        public FarmData(bool isMyPlayer, FarmsType farmType) : base(isMyPlayer, farmType)
        {
        }
    }
}
