/*
 * Wraps CoopProjectsModel and re-raises the model's events so listeners can subscribe here.
 * Initialize rebuilds the project list from balancing data and carries each project's progress
 * over from the previous list. It also keeps two up-to-date flags, which resume from background
 * and any update to the player's own coop reset. SetRunningProject arms a timer that asks the
 * server about the project when it expires. FinishRunningProject raises the reachable difficulty,
 * and UpdateContributionList ranks contributions and assigns their rewards.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using System.Linq;
using UnityEngine;

namespace PELSALIA.AoK {
	public static class CoopProjectsService {

		public static bool ProjectTypesUpToDate;
		public static bool ContributionUpToDate;


		/// <summary>
		/// Timer controlling when the currently running project expires.
		/// </summary>
		private static readonly DefaultTimer projectExpirationTimer;

		/// <summary>
		/// Runs once before the class is first used, so the model events are forwarded and the
		/// timer exists before any public method is called.
		/// </summary>
		static CoopProjectsService() {
			CoopProjectsModel.CoopProjectsUpdated += () => CoopProjectsUpdated.Dispatch();
			CoopProjectsModel.CoopProjectsProgressUpdated += () => CoopProjectsProgressUpdated.Dispatch();
			CoopProjectsModel.RunningProjectStatusChanged += (data) => RunningProjectStatusChanged.Dispatch(data);

			CoopModel.MyCoopUpdated += OnMyCoopUpdated;
			UnityEventHook.Resumed += OnResumedFromBackground;

			projectExpirationTimer = new DefaultTimer("ProjectExpirationTimer");
			projectExpirationTimer.UpdateCallback(OnProjectExpired);
		}

		/// <summary>
		/// Server requested coop projects to be refreshed.
		/// </summary>
		public static event Action CoopProjectsUpdated;

		/// <summary>
		/// Server requested coop project progress to be refreshed.
		/// </summary>
		public static event Action CoopProjectsProgressUpdated;
		public static event Action<CoopProjectData> RunningProjectStatusChanged;
		public static event Action CoopProjectsContributionUpdated;
		public static event Action<string, string> ProjectFinishInformation;

		static void OnProjectExpired() {
			// The HasRunningProject check skips the request after FinishRunningProject or Clear
			// has reset the running type id to zero.
			if (HasRunningProject) CoopProjectInfoServerAction.Send(RunningProjectDataId, null, null);
		}

		static void OnResumedFromBackground(float f) {
			ProjectTypesUpToDate = false;
			ContributionUpToDate = false;
		}

		static void OnMyCoopUpdated(CoopData coopData) {
			ProjectTypesUpToDate = false;
			ContributionUpToDate = false;
		}

		public static void Initialize() {
			// The old array must be read before Clear, because Clear drops the cached array and
			// empties the dictionary. The reference held here still keeps the old entries, so a
			// rebuilt project whose type id matches gets their difficulty, completions and running
			// or selected state. Projects with no match keep the factory's values.
			var oldData = CoopProjectsModel.GetAllProjects();
			CoopProjectsModel.Clear();
			ProjectTypesUpToDate = false;
			ContributionUpToDate = false;
			var newData = CoopProjectsFactory.BuildRawBalancingProjects();
			for (int i = 0; i < newData.Length; i++) {
				// Passing false avoids one update event per project.
				CoopProjectsModel.SetProject(newData[i], false);
				for (int j = 0; j < oldData.Length; j++) {
					if (oldData[j].ProjectTypeId == newData[i].ProjectTypeId) {
						newData[i].ApplyOldData(oldData[j]);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Gets all balancing coop projects.
		/// </summary>
		/// <returns>All projects.</returns>
		public static CoopProjectData[] GetAllProjects() {
			return CoopProjectsModel.GetAllProjects();
		}

		/// <summary>
		/// Gets the balancing project with the specified coop project type identifier.
		/// </summary>
		/// <param name="typeId">Coop project type identifier.</param>
		/// <returns>The project.</returns>
		public static CoopProjectData GetProject(int typeId) {
			return CoopProjectsModel.GetProject(typeId);
		}

		public static void UpdateCoopProjects()
		{
			ProjectTypesUpToDate = true;
			CoopProjectsUpdated.Dispatch();
		}

		/// <summary>
		/// Sets the specified running project.
		/// </summary>
		/// <param name="projectParam">The paramater describing the running project</param>
		public static void SetRunningProject(CoopProjectParam projectParam) {
			// The ids are compared before the model is updated, because the model overwrites
			// RunningProjectDataId. A different id means the stored task progress belongs to
			// another project.
			if (RunningProjectDataId != projectParam.ProjectId) ClearTaskProgress();
			CoopProjectsModel.SetRunningProject(projectParam.ProjectId, projectParam.TypeId, projectParam.Difficulty, projectParam.RemainingTime);
			// EndTimestamp is already updated by the model as the current real time plus the
			// remaining time. The timer is moved only when time is left.
			if (projectParam.RemainingTime > 0) projectExpirationTimer.UpdateEndTimeStamp(EndTimestamp);
			for (var i = 0; i < projectParam.Task.Count; i++) {
				var t = projectParam.Task[i];
				// Only the last task raises the progress event, so each call raises it at most
				// once. With no tasks, none is raised.
				SetTaskProgress(t.ItemId, t.Amount, i == projectParam.Task.Count - 1);
			}
		}

		/// <summary>
		/// Finishs the currently running coop project.
		/// </summary>
		/// <param name="successful">If set to <c>true</c> successful.</param>
		public static void FinishRunningProject(bool successful) {
			if (successful) {
				//Increase difficulty level if completed on highest available difficulty.
				var runningProject = CoopProjectsModel.GetProject(RunningProjectTypeId);
				if (runningProject == null) {
					ProjectTypesUpToDate = false;
					return;
				}
				
				var runningProjectBalancing = BalancingDataService.GetBalancingData<coopProjectType>(runningProject.ProjectTypeId);
				// Completions are counted only on the highest reachable difficulty. For example,
				// with RunningDifficulty 2, PossibleDifficulty 2 and requAccompsPrevLvl 3 at index
				// 2, the third completion makes PossibleDifficulty 3 and resets Completions to 0.
				// The length check stops growth past the last balancing entry.
				if (runningProject.PossibleDifficulty == RunningDifficulty) {
					runningProject.Completions++;
					if (RunningDifficulty < runningProjectBalancing.difficultyLevel.Length && runningProject.Completions >= runningProjectBalancing.difficultyLevel[RunningDifficulty].requAccompsPrevLvl) {
						runningProject.PossibleDifficulty++;
						runningProject.Completions = 0;
					}
				}

				// Difficulties are 1-based here, hence SelectedDifficulty - 1. SetRunningProject
				// has set this value to the running difficulty. The buffed XP is formatted with no
				// decimals.
				ProjectFinishInformation.Dispatch(Core.Localization.Localize.Text("congratulations"), Core.Localization.Localize.Text("coopProject_successful", Core.Localization.Localize.Text(runningProjectBalancing.locakey), Core.Localization.Localize.Number(BuffProvider.GetProjectXP(runningProjectBalancing.difficultyLevel[runningProject.SelectedDifficulty - 1].coopXpReward, runningProjectBalancing.id) ,0)));
			}
			
			//Either way we are done.
			CoopProjectsModel.SetRunningProject(0, 0, 0, 0);
		}

		#region Access methods for model getters
		public static int RunningProjectDataId {
			get {
				return CoopProjectsModel.RunningProjectDataId;
			}
		}

		public static int RunningProjectTypeId {
			get {
				return CoopProjectsModel.RunningProjectTypeId;
			}
		}

		public static float EndTimestamp {
			get {
				return CoopProjectsModel.EndTimestamp;
			}
		}

		public static int RunningDifficulty {
			get {
				return CoopProjectsModel.RunningDifficulty;
			}
		}

		/// <summary>
		/// A type id of zero means no project, which is the value FinishRunningProject and Clear
		/// set.
		/// </summary>
		public static bool HasRunningProject {
			get {
				return CoopProjectsModel.RunningProjectTypeId != 0;
			}
		}
		#endregion


		#region Access methods for model setters
		static void SetTaskProgress(int resource, int amount, bool notifiyAboutUpdate = false) {
			CoopProjectsModel.SetTaskProgress(resource, amount, notifiyAboutUpdate);
		}

		static void ClearTaskProgress() {
			CoopProjectsModel.ClearTaskProgress();
		}

		public static int GetTaskProgress(int resourceId) {
			return CoopProjectsModel.GetTaskProgress(resourceId);
		}
		#endregion


		public static List<CoopProjectContributionRecord> ContributionRecords {
			get {
				return CoopProjectsModel.ContributionRecords;
			}
		}

		/// <summary>
		/// Updates the contribution list.
		/// </summary>
		/// <param name="coopMemberPoints">The information that will be used to update the contribution list.</param>
		public static void UpdateContributionList(IList<CoopMemberPointsParam> coopMemberPoints) {
			// The model's single list is cleared and refilled in place, so every holder of
			// ContributionRecords sees the new ranking.
			var contributionList = ContributionRecords;
			contributionList.Clear();
			if (coopMemberPoints != null && coopMemberPoints.Count > 0) {
				for (int i = 0; i < coopMemberPoints.Count; i++) {
					var coopMemberPointsParam = coopMemberPoints[i];
					var record = CoopProjectsFactory.BuildContribution(coopMemberPointsParam, i);
					contributionList.Add(record);
				}
				contributionList.Sort();
				// Rewards come from the running difficulty's entry, again 1-based.
				var rankingRewards = BalancingDataService.GetBalancingData<coopProjectType>(RunningProjectTypeId).difficultyLevel[RunningDifficulty - 1].rankingRewards;

				// Only the top ranks get a reward. For example, with 3 rewards and 5 records,
				// indices 0 to 2 are set and the last two are not touched.
				var maxIndex = Mathf.Min(rankingRewards.Length, contributionList.Count);
				for (int i = 0; i < maxIndex; i++) {
					contributionList[i].Reward = Convert.ToInt32(BuffProvider.GetProjectLoyaltyPointBonus(rankingRewards[i].lpAmount));
				}
			}
			
			// This is raised even when the input was null or empty and the list stayed empty.
			CoopProjectsContributionUpdated.Dispatch();
		}
	}
}
