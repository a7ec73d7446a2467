using PELSALIA.AoK;
using PELSALIA.AoK.Generated;
using UnityEngine;
using Xunit;
using static AoK.Tests.QuestTests;

namespace AoK.Tests
{
	/// <summary>Runs first (TestOrder): the game as a new player starts it, in the tutorial.</summary>
	public class TutorialTests
	{
		[Fact]
		public void NewPlayerPlaysTutorialFromWelcomeToFinish()
		{
			GameFixture.StartAsNewPlayer();
			Assert.Equal(TutorialType.Tutorial, TutorialModel.TutorialType);
			string welcome = Engine.Dump("UI/DialogLayer/AdvisorDialog(Clone)");   // no show-me target: no show-me button
			Assert.Contains("tutorial_welcome_desc", welcome);
			Assert.DoesNotContain("showMeButton", welcome);
			Engine.Execute("console TutorialAutoPlay");            // the welcome confirms itself
			Assert.True(Engine.RunUntil(() => TutorialModel.TutorialStep == 3, 5));
			TutorialService.AutoPlay = false;
			Click("UI/DialogLayer/BuildMenuDialog(Clone)/closeButton");
			// Quit at step 3 and start again: a fresh state machine gets the saved step and resumes there.
			Object.FindObjectOfType<TutorialController>().GetComponent<Animator>().Rebind();
			TutorialService.SetTutorialType(TutorialType.None);
			TutorialService.SetTutorialType(TutorialType.Tutorial);
			Engine.Step(0.5f);
			Assert.Equal(3, TutorialModel.TutorialStep);
			Click(Woodcutter());
			Click("UI/WorldAnchoredLayer/ContextMenuMainPanel(Clone)/ContextMenuRecipeComponent(Clone)/startButton");
			Click("UI/DialogLayer/QuestDialog(Clone)/closeButton");
			Click("UI/DialogLayer/TutorialFinishDialog(Clone)/confirmButton");
			Assert.True(TutorialModel.IsTutorialFinished);
			Assert.Equal(TutorialType.None, TutorialModel.TutorialType);
			Assert.False(UIService.IsDialogVisible(ScreenIdentifierType.TutorialFinishDialogIdentifier));
		}
	}
}
