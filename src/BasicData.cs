/*
 * Abstract base that fixes, at construction, whether data belongs to the local player and which
 * farm type it uses.
 */
namespace PELSALIA.AoK {
    using Generated.Balancing;

    public abstract class BasicData {
        protected BasicData(bool isMyPlayer, FarmsType farmType) {
            IsMyPlayer = isMyPlayer;
            FarmType = farmType;
        }

        public bool IsMyPlayer { get; }

        public FarmsType FarmType { get; }
    }
}
