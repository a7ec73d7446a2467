using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Base tutorial/teaching tutorial team coding system behavior
    /// </summary>
    public abstract class ATutorialStep : StateMachineBehaviour 
    {
        [SerializeField, Tooltip("The tutorial Step identifier should be defined in the wiki")]
        private int id = 0;

        protected Animator Tutorial { get; private set; }

        protected int ID => id;

        /// <summary>
        /// Runs on every state entry of a tutorial or teaching controller.
        /// </summary>
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);
            // Sets the None trigger each time a state is entered, before the step runs.
            animator.SetTrigger(TutorialConstant.None);
            // Set before Execute so subclasses can use Tutorial inside Execute.
            Tutorial = animator;
            Execute();
        }

         /// <summary>
         /// When a statemachine finished set the asset or any other stuff for the tutorial or teaching
         /// </summary>
         protected abstract void Execute();
    }

    /// <summary>
    /// Saves the state's id as the current step, unless this state is the target of a pending skip.
    /// </summary>
    public class TutorialStep : ATutorialStep
    {

        protected override void Execute()
        {
            int skipToStep = Tutorial.GetInteger(TutorialConstant.Step);
            // A positive Step equal to this id means the animator was sent here from a saved step.
            // The value is reset to 0 and not saved again. Because saving dispatches StepChanged,
            // which writes Step, Step equals the id after a normal save.
            if (skipToStep > 0 && base.ID == skipToStep)
            {
                Tutorial.SetInteger(TutorialConstant.Step, 0);
                return;
            }

            // We want to archive the tutorial if it not running
            // Normal no tutorial or teach is running the animator is disabled
            TutorialService.SetTutorialStep(base.ID);
        }
    }
}
