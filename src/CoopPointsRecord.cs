/*
 * Holds one row of coop point data, a player's id, name, points, row type and list position, as a
 * scroller cell view model. IsSameDataSet pairs rows by type and player, while Equals also
 * compares the mutable fields that Copy transfers.
 */
namespace PELSALIA.AoK {
	public class CoopPointsRecord : AEnhancedScrollerCellVO<CoopPointsRecord>{
		public long PlayerId;
		public long Lp;
		public string Name;
		public CustomPointsType CustomType;
		public int ListIndex;


		public enum CustomPointsType {
			None,
			Projects
		}


		public override string MiniDebugInfo {
			get {
				return $"CoopPointsRecord: playerId = {PlayerId}, lp = {Lp}, name = {Name}";
			}
		}

		/// <summary>
		/// Only the row type and the player id form the identity, so a player whose points or
		/// position changed still counts as the same row, and Equals then reports that its content
		/// differs.
		/// </summary>
		public override bool IsSameDataSet(CoopPointsRecord otherVO) {
			return CustomType == otherVO.CustomType && PlayerId == otherVO.PlayerId;
		}
		public override bool Equals(CoopPointsRecord otherVO) {
			return this.ListIndex == otherVO.ListIndex && this.CustomType == otherVO.CustomType 
				&& this.PlayerId == otherVO.PlayerId && this.Name == otherVO.Name && this.Lp == otherVO.Lp;
		}
		public override void Copy(CoopPointsRecord otherVO) {
			PlayerId = otherVO.PlayerId;
			Name = otherVO.Name;
			Lp = otherVO.Lp;
			CustomType = otherVO.CustomType;
			ListIndex = otherVO.ListIndex;
		}
	}

}
