/*
 * Entry point for haptic feedback. The static constructor sets up the generators on first use, and
 * Trigger prepares and then fires the generator whose id is the feedback type's integer value.
 * Every generator hook here has an empty body.
 */
using UnityEngine;

namespace PELSALIA.AoK {
	public static class HapticFeedbackService {
		static HapticFeedbackService() {
			InstantiateGenerators();
		}

		#region Feedback generators

		private static void _instantiateFeedbackGenerators() {
			// intentionally empty
		}

		private static void _releaseFeedbackGenerators() {
			// intentionally empty
		}

		private static void _prepareFeedbackGenerator(int id) {
			// intentionally empty
		}

		private static void _triggerFeedbackGenerator(int id) {
			// intentionally empty
		}

		#endregion


		private static void InstantiateGenerators() {
			_instantiateFeedbackGenerators();
		}

		private static void ReleaseGenerators() {
			_releaseFeedbackGenerators();
		}

		public static void Trigger(HapticFeedbackType feedbackType) {
			// Prepare runs before trigger, with the same id for both.
			_prepareFeedbackGenerator((int) feedbackType);
			_triggerFeedbackGenerator((int) feedbackType);
		}
	}
}
