using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using System.Linq;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK {

	/// <summary>
	/// Model class for the coop projects.
	/// </summary>
	public static class CoopProjectsModel {

		/// <summary>
		/// Contains all coop projects.
		/// </summary>
		private static readonly Dictionary<int, CoopProjectData> ProjectsByTypeId = new Dictionary<int, CoopProjectData>(16);

		/// <summary>
		/// Cached array view of ProjectsByTypeId. Clear nulls it; otherwise it is rebuilt only when
		/// the entry count changes.
		/// </summary>
		private static CoopProjectData[] allProjects;

		/// <summary>
		/// Gets the TypeId of the currently running coop project or zero (0) if no coop project is currently running.
		/// </summary>
		/// <value>The type identifier.</value>
		public static int RunningProjectTypeId { get; private set; }

		/// <summary>
		/// Gets the UniqueID of the currently running coop project or zero (0) if no coop project is currently running.
		/// </summary>
		/// <value>The identifier.</value>
		public static int RunningProjectDataId { get; private set; }

		/// <summary>
		/// Gets the end server time stamp of the currently running coop project.
		/// </summary>
		/// <value>The end time stamp.</value>
		public static float EndTimestamp { get; private set; }

		/// <summary>
		/// Gets the difficulty of the currently running coop project.
		/// </summary>
		/// <value>The difficulty.</value>
		public static int RunningDifficulty { get; private set; }


		/// <summary>
		/// Contains the progress on the tasks of the currently running coop project.
		/// </summary>
		static readonly Dictionary<int, int> taskProgress = new Dictionary<int, int>(2);

		private static IList<int> buffedProjectTypeIds;

		public static event Action CoopProjectsUpdated;
		public static event Action CoopProjectsProgressUpdated;
		public static event Action<CoopProjectData> RunningProjectStatusChanged;

		/// <summary>
		/// Gets the specified project.
		/// </summary>
		/// <returns>The project.</returns>
		/// <param name="typeId">Project type identifier.</param>
		public static CoopProjectData GetProject(int typeId) {
			CoopProjectData coopProjectData;
			return ProjectsByTypeId.TryGetValue(typeId, out coopProjectData) ? coopProjectData : null;
		}

		/// <summary>
		/// Returns an array containing all available coop projects.
		/// The array is cached for each invocation and refreshed whenever a new project is added.
		/// </summary>
		/// <returns>The all projects.</returns>
		public static CoopProjectData[] GetAllProjects() {
			// Element order follows dictionary enumeration, not type id order.
			if (allProjects == null || allProjects.Length != ProjectsByTypeId.Count) {
				allProjects = new CoopProjectData[ProjectsByTypeId.Count];
				var i = 0;
				foreach (var project in ProjectsByTypeId)
				{
					allProjects[i] = project.Value;
					i++;
				}
			}
			return allProjects;
		}

		/// <summary>
		/// Sets the specified project.
		/// </summary>
		/// <param name="project">Project.</param>
		/// <param name="notifiyAboutUpdate">If set to <c>true</c> notifiy about update.</param>
		public static void SetProject(CoopProjectData project, bool notifiyAboutUpdate) {
			// A project with the same type id replaces the earlier entry, so there is at most one
			// per type.
			ProjectsByTypeId[project.ProjectTypeId] = project;
			if (notifiyAboutUpdate) CoopProjectsUpdated.Dispatch();
		}



		/// <summary>
		/// Clears all coop project data.
		/// </summary>
		public static void Clear() {
			allProjects = null;
			ProjectsByTypeId.Clear();
			taskProgress.Clear();
			RunningProjectTypeId = 0;
			RunningProjectDataId = 0;
			// EndTimestamp and RunningDifficulty are not reset here; listeners get null as
			// "nothing running".
			RunningProjectStatusChanged.Dispatch(null);
		}

		/// <summary>
		/// Updates the currently running coop project.
		/// </summary>
		/// <param name="projectId">The project's Unique ID.</param>
		/// <param name="typeId">The project's TypeId as defined in Balancing.</param>
		public static void SetRunningProject(int projectId, int typeId, int difficulty, int remainingTime) {
			// The end time is refreshed before the early return, so repeated updates for the same
			// project still move the deadline.
			EndTimestamp = TimeUtil.RealTimeSinceStartup + remainingTime;
			// If the project id is unchanged, the flags and event are skipped. Passing 0 when
			// nothing is running is also a no-op.
			if (RunningProjectDataId == projectId) return;
			RunningProjectDataId = projectId;
			RunningProjectTypeId = typeId;
			RunningDifficulty = difficulty;

			// This local name shadows the cached field, but it is filled through GetAllProjects,
			// so the cache is still kept up to date.
			var allProjects = GetAllProjects();
			CoopProjectData runningProject = null;
			for (var i = 0; i < allProjects.Length; i++)
			{
				var coopProjectData = allProjects[i];
				// Every project is flagged WasUpdated so its cell redraws. With type id 0 none
				// matches, and null is dispatched.
				if (coopProjectData.ProjectTypeId != RunningProjectTypeId)
				{
					coopProjectData.IsRunning = false;
					coopProjectData.WasUpdated = true;
				} else
				{
					coopProjectData.IsRunning = true;
					coopProjectData.WasUpdated = true;
					coopProjectData.SelectedDifficulty = RunningDifficulty;
					runningProject = coopProjectData;
				}
			}

			RunningProjectStatusChanged.Dispatch(runningProject);
		}

		/// <summary>
		/// Sets the amount of a specific Loyalty Resource that has been spent on the current coop project.
		/// </summary>
		/// <param name="resource">The Resource type ID.</param>
		/// <param name="amount">The total amount that was spent so far.</param>
		public static void SetTaskProgress(int resource, int amount, bool notifiyAboutUpdate) {
			// Amounts are running totals from the server and overwrite the stored value instead of
			// adding to it.
			taskProgress[resource] = amount;
			if (notifiyAboutUpdate) CoopProjectsProgressUpdated.Dispatch();
		}

		/// <summary>
		/// Clears all data regarding progress on the coop project tasks.
		/// </summary>
		public static void ClearTaskProgress() {
			taskProgress.Clear();
		}

		/// <summary>
		/// Gets the current progress on a specific task of the running coop project.
		/// </summary>
		/// <returns>The task progress.</returns>
		/// <param name="resourceId">Resource identifier.</param>
		public static int GetTaskProgress(int resourceId) {
			int amount;
			return taskProgress.TryGetValue(resourceId, out amount) ? amount : 0;
		}

		public static List<CoopProjectContributionRecord> ContributionRecords { get; } = new List<CoopProjectContributionRecord>();
	}
}
