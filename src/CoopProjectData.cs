using UnityEngine;

namespace PELSALIA.AoK {
	/// <summary>
	/// Contains runtime data about a coop project.
	/// </summary>
	public class CoopProjectData : AEnhancedScrollerCellVO<CoopProjectData> {

		/// <summary>
		/// An identifying id of the type of this coop project.
		/// </summary>
		public int ProjectTypeId;

		/// <summary>
		/// The picture-name of the image that represents this coop project.
		/// </summary>
		public string ProjectPictureName;

		/// <summary>
		/// The currently selected difficulty.
		/// </summary>
		/// <value>The selected difficulty.</value>
		public int SelectedDifficulty;

		/// <summary>
		/// The currently reachable difficulty.
		/// </summary>
		/// <value>The reachable difficulty.</value>
		public int PossibleDifficulty;

		/// <summary>
		/// How often this project was completed on its current difficulty.
		/// </summary>
		/// <value>The completions.</value>
		public int Completions;

		/// <summary>
		/// Whether this coop project is currently being executed.
		/// </summary>
		public bool IsRunning;

		/// <summary>
		/// What the required level of the coop is to reach this project.
		/// </summary>
		/// <value>The required coop level.</value>
		public int RequiredCoopLevel;

		/// <summary>
		/// Whether this project is currently locked.
		/// </summary>
		public bool IsLocked;

		/// <summary>
		/// Whether this project is currently selected.
		/// </summary>
		public bool IsSelected;

		/// <summary>
		/// Compared in Equals and copied by Copy and ApplyOldData, so a change to it redraws the
		/// cell and survives a rebuild.
		/// </summary>
		public int BoostMultiply;

		#region Implementation of IScrollerCellViewModel<CoopProjectData>
		/// <summary>
		/// Mini debug info of this view model. Used for debugging purposes.
		/// </summary>
		/// <value>The mini debug info.</value>
		public override string MiniDebugInfo {
			get {
				return ProjectPictureName;
			}
		}

		/// <summary>
		/// Determines whether this instance is part of the same data set than the specified otherVO.
		/// Two view model object are said to be part of the same data set if they're representing the same data/object.
		/// </summary>
		/// <returns><c>true</c> if this instance is same data set than the specified otherVO; otherwise, <c>false</c>.</returns>
		/// <param name="otherVO">Other V.</param>
		public override bool IsSameDataSet(CoopProjectData otherVO) {
			// Identity comes from the project type alone; every other field is treated as
			// changeable state.
			return ProjectTypeId == otherVO.ProjectTypeId;
		}

		/// <summary>
		/// Equals the specified otherVO.
		/// </summary>
		/// <returns><c>true</c>, if equals was used, <c>false</c> otherwise.</returns>
		/// <param name="otherVO">Other V.</param>
		public override bool Equals(CoopProjectData otherVO) {
			// While WasUpdated is set, this never reports equal. That forces the scroller to
			// refresh the cell even if all fields match.
			return otherVO != null && !this.WasUpdated
				&& this.ProjectTypeId == otherVO.ProjectTypeId
				&& this.IsLocked == otherVO.IsLocked
				&& this.IsSelected == otherVO.IsSelected
				&& this.IsRunning == otherVO.IsRunning
				&& this.SelectedDifficulty == otherVO.SelectedDifficulty
				&& this.PossibleDifficulty == otherVO.PossibleDifficulty
				&& this.Completions == otherVO.Completions
				&& this.RequiredCoopLevel == otherVO.RequiredCoopLevel
				&& this.BoostMultiply == otherVO.BoostMultiply;
		}

		/// <summary>
		/// Copy the specified otherVO to updated current instance of the view model..
		/// </summary>
		/// <param name="otherVO">Other V.</param>
		public override void Copy(CoopProjectData otherVO) {
			ProjectTypeId = otherVO.ProjectTypeId;
			ProjectPictureName = otherVO.ProjectPictureName;
			SelectedDifficulty = otherVO.SelectedDifficulty;
			PossibleDifficulty = otherVO.PossibleDifficulty;
			IsRunning = otherVO.IsRunning;
			IsLocked = otherVO.IsLocked;
			IsSelected = otherVO.IsSelected;
			RequiredCoopLevel = otherVO.RequiredCoopLevel;
			Completions = otherVO.Completions;
			BoostMultiply = otherVO.BoostMultiply;
		}
		#endregion

		/// <summary>
		/// Carries over only runtime state. Type id, picture and RequiredCoopLevel stay as freshly
		/// built from balancing.
		/// </summary>
		public void ApplyOldData(CoopProjectData otherVO) {
			SelectedDifficulty = otherVO.SelectedDifficulty;
			PossibleDifficulty = otherVO.PossibleDifficulty;
			IsRunning = otherVO.IsRunning;
			IsLocked = otherVO.IsLocked;
			IsSelected = otherVO.IsSelected;
			Completions = otherVO.Completions;
			BoostMultiply = otherVO.BoostMultiply;
		}
	}
}
